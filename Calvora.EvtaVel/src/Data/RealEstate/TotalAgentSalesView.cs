using System;
using System.Globalization;

namespace Calvora.EvtaVel.Data.RealEstate
{
    public class TotalAgentSalesView :  IComparable<TotalAgentSalesView> 
    {
        public string AgentId { get; set; }
        public int TopPosition { get; set; }
        public string FullName { get; set; }
        public decimal SalesVolumeNum { get; set; }
        /// <summary>
        /// Derived from SalesVolumeNum in en-US currency with two decimals. Assigned values are
        /// dropped.
        /// </summary>
        public string SalesVolume {
            get => SalesVolumeNum.ToString("C2", CultureInfo.GetCultureInfo("en-US"));
            set { } 
        }

        public string WebSite { get; set; }
        public string Twitter { get; set; }
        public string Email { get; set; }


        public string FullPicturePath { get; set; }
        /// <summary>
        /// Total de mise en vente en Units pour une période donnée (mois, an, date fin période)
        /// </summary>
        public int ListingUnits { get; set; }

        /// <summary>
        /// Total de ventes en Units pour une période donnée (mois, an, date fin période)
        /// </summary>
        public int SalesUnits { get; set; }


        /// <summary>
        /// Total Volume des propriétés vendues ou a vendre pour une période donnée (mois, an, date fin période)
        /// </summary>
        public decimal ListingVolumeNum { get; set; }
        /// <summary>
        /// Same rule as SalesVolume, applied to ListingVolumeNum.
        /// </summary>
        public string ListingVolume {
            get => ListingVolumeNum.ToString("C2", CultureInfo.GetCultureInfo("en-US"));
            set { } 
        }
        public string OfficeName { get; set; }
        public string OfficeId { get; set; }
        public decimal PreviousCompareValue { get; set; }

        /// <summary>
        /// The argument is compared against this, so sorting puts the highest SalesVolumeNum first.
        /// For example, 500 sorts before 300. A null argument throws.
        /// </summary>
        public int CompareTo(TotalAgentSalesView s)
        {
            return s.SalesVolumeNum.CompareTo(this.SalesVolumeNum);
        }
    }
}
