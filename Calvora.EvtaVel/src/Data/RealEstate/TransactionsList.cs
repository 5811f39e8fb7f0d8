/*
 * Accumulates transactions, year-to-date totals and per-agent sales lists. Merge folds another
 * TransactionsList into this one.
 */
using Calvora.RealEstate;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Transactions;
using System.Collections.Generic;
using System.Linq;
using static Calvora.EvtaVel.Data.RealEstate.TransactionDataWrapper;

namespace Calvora.EvtaVel.Data.RealEstate
{
    public class TransactionsList
    {
        public TransactionTotals YTDTotals { get; set; } = new TransactionTotals();

        private List<Transaction> transactions = new List<Transaction>();
        public ICollection<Transaction> Transactions
        {
            get => transactions;
            // Copies the assigned sequence into a new list, so later Merge calls extend this copy.
            // Assigning null throws.
            set => transactions = value.ToList();
        }
        
        public IDictionary<string, List<MemberTotalSales>> TotalSalesByAgentRaw { get; set; } = new Dictionary<string, List<MemberTotalSales>>();
        
        /// <summary>
        /// Appends the other list's transactions, adds its five totals to this list's totals, and
        /// joins the per-agent lists by key. For example, merging {A:[x]} with {A:[y], B:[z]} gives
        /// {A:[x,y], B:[z]}. The list under B is the same instance as in the other list, so later
        /// additions under B appear in both.
        /// </summary>
        public void Merge(TransactionsList transactions)
        {
            this.transactions.AddRange(transactions.Transactions);

            this.YTDTotals.LeaseUnits += transactions.YTDTotals.LeaseUnits;
            this.YTDTotals.ListingUnits += transactions.YTDTotals.ListingUnits;
            this.YTDTotals.ListingVolume += transactions.YTDTotals.ListingVolume;
            this.YTDTotals.SalesUnits += transactions.YTDTotals.SalesUnits;
            this.YTDTotals.SalesVolume += transactions.YTDTotals.SalesVolume;

            foreach (var item in transactions.TotalSalesByAgentRaw)
            {
                if (TotalSalesByAgentRaw.ContainsKey(item.Key))
                {
                    TotalSalesByAgentRaw[item.Key].AddRange(item.Value);
                }
                else
                {
                    TotalSalesByAgentRaw.Add(item.Key, item.Value);
                }

            }
        }

    }
}
