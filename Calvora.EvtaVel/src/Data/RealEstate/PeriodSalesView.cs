/*
 * Agent sales totals for one period, with the period's title in English and in French.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.RealEstate
{
    public class PeriodSalesView
    {
        public string PeriodTitleEN { get; set; }
        public string PeriodTitleFR { get; set; }
        public List<TotalAgentSalesView> Agents { get; set; }
    }
}
