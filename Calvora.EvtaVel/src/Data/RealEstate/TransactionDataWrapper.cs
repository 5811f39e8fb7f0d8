/*
 * Carries a group's transactions together with totals, optional top agents for the year and the
 * month, and year-to-date totals. Members marked IgnoreDataMember are left out of data-contract
 * serialization.
 */
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Transactions;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.RealEstate
{
    public class TransactionDataWrapper
    {
        public List<FlatTransaction> Transactions { get; set; }

        [IgnoreDataMember]
        public IDictionary<string, List<MemberTotalSales>> TotalSalesByAgentRaw { get; set; }

        [IgnoreDataMember]
        public bool CalculateTransactionTotals { get; set; }

        public int TotalTransactions { get; set; }
        public decimal TotalSides { get; set; }
        public decimal TotalVolume { get; set; }

        public PeriodSalesView TopAgentYear { get; set; } = null;
        public PeriodSalesView TopAgentMonth { get; set; } = null;
        public TransactionTotals YTDTotals { get; set; }

        public long GroupId { get; set; }

        public TransactionDataWrapper()
        {
            // YTDTotals starts as an all-zero TransactionTotals, so it is not null after
            // construction. The top-agent views start as null.
            this.YTDTotals = new TransactionTotals();
        }

    }
    public class TransactionTotals
    {
        public int ListingUnits { get; set; }
        public decimal ListingVolume { get; set; }
        public int SalesUnits { get; set; }
        public decimal SalesVolume { get; set; }
        public int LeaseUnits { get; set; }
    }
}
