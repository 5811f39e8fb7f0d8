/*
 * Top-agent list for one period, holding totals, the list and period kinds, and the ranked agents.
 * The string and int members are read-only views of the numeric and enum members, and their
 * setters discard any assigned value.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using static Calvora.EvtaVel.Data.RealEstate.TransactionDataWrapper;

namespace Calvora.EvtaVel.Data.RealEstate
{
    /// <summary>
    /// Liste de top agents pour une période donnée
    /// </summary>
    [Serializable]
    public class TopAgentList
    {
        public string ListOfficeName { get; set; }
        public decimal TotalSalesVolumeNum { get; set; }
        public string TotalSalesVolume {
            // Formatted as US dollars with two decimals whatever the current culture is; for
            // example, 1234.5 gives $1,234.50.
            get => TotalSalesVolumeNum.ToString("C2", CultureInfo.GetCultureInfo("en-US"));
            set { } }
        public decimal TotalListingVolumeNum { get; set; }
        public string TotalListingVolume {
            get => TotalListingVolumeNum.ToString("C2", CultureInfo.GetCultureInfo("en-US"));
            set { }
        }
        public int TotalListingUnits { get; set; }
        public int TotalSalesUnits { get; set; }


        public TopAgentListType TopType { get; set; }
        public int TopTypeInt { get => (int)TopType; set { } }

        public CalculationsPeriodType PeriodType { get; set; }
        public int PeriodTypeInt { get => (int)PeriodType; set { } }
        public DateTime PeriodDate { get; set; }
        public List<TotalAgentSalesView> TopAgents { get; set; }
        public int NumberOfElements { get; set; }

        public TopAgentList()
        {
            // Defaults to 10 elements unless the caller changes it.
            NumberOfElements = 10;
        }

    }
}
