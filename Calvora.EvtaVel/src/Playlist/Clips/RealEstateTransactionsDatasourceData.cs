/*
 * Builds the data that a real-estate transactions clip displays. The constructor copies per-agent
 * sales and year-to-date totals from the TransactionsList and keeps only the transactions whose
 * status the clip's filters enable. ParseTransactions then turns these into numbered
 * FlatTransaction rows, sums their sides and volume, and builds yearly and monthly top-agent views
 * from the per-agent sales. All results go into Data, which is created with the instance; clip
 * comes from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Transactions;

namespace Calvora.EvtaVel.Playlist.Clips
{
    public class RealEstateTransactionsDatasourceData : BaseRealEstateTransactionsDatasourceData
    {
        /// <summary>
        /// A deferred LINQ query returned by FilterTransactions. ParseTransactions enumerates it,
        /// and each further enumeration runs the filter again over the source.
        /// </summary>
        protected IEnumerable<Transaction> transactions;

        public TransactionDataWrapper Data { get; set; } = new TransactionDataWrapper();

        /// <summary>
        /// Order matters: TotalSalesByAgentRaw must be on Data before ParseTransactions runs,
        /// because GetPeriodSalesView reads it from there.
        /// </summary>
        public RealEstateTransactionsDatasourceData(RealEstateClip clip, TransactionsList transactions) : base(clip)
        {
            Data.TotalSalesByAgentRaw = transactions.TotalSalesByAgentRaw;
            Data.YTDTotals = transactions.YTDTotals;
            this.transactions = FilterTransactions(transactions.Transactions);
            ParseTransactions();
        }

        /// <summary>
        /// Each status flag is true when at least one clip filter of that type has a FilterValue
        /// that Convert.ToBoolean reads as true. Null reads as false, and text other than true or
        /// false throws FormatException. A transaction passes when its status flag is on and, if it
        /// has unapproved conditions, the conditional flag is on too. Example: with only the closed
        /// and conditional filters on, a closed transaction with unapproved conditions passes and
        /// every open one is dropped. With no filters set, nothing passes.
        /// </summary>
        protected IEnumerable<Transaction> FilterTransactions(IEnumerable<Transaction> transactions)
        {
            var openTransactions = clip.Filters.Exists(f => f.ObjectType == ImmoFilterObjectType.TRANSACTIONS_STATUS_OPEN && Convert.ToBoolean(f.FilterValue));
            var closedTransactions = clip.Filters.Exists(f => f.ObjectType == ImmoFilterObjectType.TRANSACTIONS_STATUS_CLOSED && Convert.ToBoolean(f.FilterValue));
            var partiallyClosedTransactions = clip.Filters.Exists(f => f.ObjectType == ImmoFilterObjectType.TRANSACTIONS_STATUS_PARTIALLYCLOSED && Convert.ToBoolean(f.FilterValue));
            // Fallen-through transactions, for a condition or not, are shown when the canceled filter is on.
            var canceledTransactions = clip.Filters.Exists(f => f.ObjectType == ImmoFilterObjectType.TRANSACTIONS_STATUS_CANCELED && Convert.ToBoolean(f.FilterValue));
            var conditionalTransactions = clip.Filters.Exists(f => f.ObjectType == ImmoFilterObjectType.TRANSACTIONS_STATUS_CONDITIONAL && Convert.ToBoolean(f.FilterValue));

            return transactions.Where(t => ((t.TransactionStatus == TransactionStatusEnum.Open && openTransactions) ||
                                            (t.TransactionStatus == TransactionStatusEnum.Closed && closedTransactions) ||
                                            ((t.TransactionStatus == TransactionStatusEnum.FallenThrough ||
                                              t.TransactionStatus == TransactionStatusEnum.FallenThroughBecauseOfCondition) && canceledTransactions) ||
                                            (t.TransactionStatus == TransactionStatusEnum.PartiallyClosed && partiallyClosedTransactions)) &&
                                           ((t.HasUnapprovedConditions && conditionalTransactions) || !t.HasUnapprovedConditions));
        }

        /// <summary>
        /// Walks the filtered transactions once, numbering them from 1 in order while summing sides
        /// and volume. It then stores the rows, the totals and two top-agent views on Data.
        /// </summary>
        void ParseTransactions()
        {
            var allImmoAgents = clip.Data.Members;
            var immoTransactions = new List<FlatTransaction>();
            var numTransactions = 0;
            decimal totalSides = 0;
            decimal totalVolume = 0;
            foreach (var transaction in transactions)
            {
                numTransactions++;
                totalSides += transaction.Sides;
                // A missing sell price counts as 0, both in the total volume and in the row's
                // Price.
                totalVolume += transaction.SellPrice ?? 0;
                var transactionRecord = new FlatTransaction();
                transactionRecord.TransactionNumber = transaction.Number;
                transactionRecord.TransactionSides = (int)transaction.Sides;
                transactionRecord.StatusCode = transaction.StatusCode;
                transactionRecord.Num = numTransactions;
                // Address form: StreetNumber and StreetName joined by a space, then " Unit", ",
                // City", ", CountryCode" and ", PostalCode", each only when non-empty. Number and
                // name are always written, even when empty.
                var addressBuilder = new System.Text.StringBuilder();
                addressBuilder.Append(transaction.StreetNumber);
                addressBuilder.Append(" " + transaction.StreetName);

                if (!string.IsNullOrEmpty(transaction.Unit))
                    addressBuilder.Append(" " + transaction.Unit);

                if (!string.IsNullOrEmpty(transaction.City))
                    addressBuilder.Append(", " + transaction.City);

                if (!string.IsNullOrEmpty(transaction.CountryCode))
                    addressBuilder.Append(", " + transaction.CountryCode);

                if (!string.IsNullOrEmpty(transaction.PostalCode))
                    addressBuilder.Append(", " + transaction.PostalCode);

                transactionRecord.Address = addressBuilder.ToString();
                transactionRecord.OfferDate = transaction.OfferDate;
                transactionRecord.CloseDate = transaction.CloseDate;
                transactionRecord.Price = transaction.SellPrice ?? 0;
                transactionRecord.Classification = transaction.Classification;
                // Each agent slot gets that agent's FullName only when the agent is set; otherwise
                // the row field stays null.
                if (transaction.SellingAgent != null)
                    transactionRecord.SellingAgent = transaction.SellingAgent.FullName;

                if (transaction.SellingAgent2 != null)
                    transactionRecord.SellingAgent2 = transaction.SellingAgent2.FullName;

                if (transaction.ListingAgent != null)
                    transactionRecord.ListingAgent = transaction.ListingAgent.FullName;

                if (transaction.ListingAgent2 != null)
                    transactionRecord.ListingAgent2 = transaction.ListingAgent2.FullName;

                if (transaction.SaleReferenceAgent != null)
                    transactionRecord.SaleReferenceAgent = transaction.SaleReferenceAgent.FullName;

                if (transaction.SaleReferenceAgent2 != null)
                    transactionRecord.SaleReferenceAgent2 = transaction.SaleReferenceAgent2.FullName;

                if (transaction.MortgageReferenceAgent != null)
                    transactionRecord.MortgageReferenceAgent = transaction.MortgageReferenceAgent.FullName;

                if (transaction.MortgageReferenceAgent2 != null)
                    transactionRecord.MortgageReferenceAgent2 = transaction.MortgageReferenceAgent2.FullName;

                if (transaction.ClientContacts != null)
                {
                    // Buyer comes from the first contact with type code "B", written as "First
                    // Last". Without such a contact, Buyer stays null.
                    var immoClient = transaction.ClientContacts.Find(c => c.ContactTypeCode == "B");

                    if (immoClient != null)
                        transactionRecord.Buyer = string.Format("{0} {1}", immoClient.FirstName, immoClient.LastName);
                }

                immoTransactions.Add(transactionRecord);
            }

            Data.TotalSides = totalSides;
            Data.TotalVolume = totalVolume;
            Data.TotalTransactions = immoTransactions.Count;
            Data.Transactions = immoTransactions;
            Data.TopAgentYear = new PeriodSalesView();
            Data.TopAgentYear.PeriodTitleEN = DateTime.Now.ToString("yyyy", System.Globalization.CultureInfo.GetCultureInfo("en-CA"));
            Data.TopAgentYear.PeriodTitleFR = DateTime.Now.ToString("yyyy", System.Globalization.CultureInfo.GetCultureInfo("fr-CA"));
            // The year view counts every period of the current year, and the month view below
            // counts only the current month. Data.CalculateTransactionTotals chooses between
            // summing all matching entries and taking only the first one.
            Data.TopAgentYear.Agents = GetPeriodSalesView(allImmoAgents, false, Data.CalculateTransactionTotals);
            Data.TopAgentMonth = new PeriodSalesView();
            // "MMMM yyyy" writes the month name in each culture's language, so the English and
            // French titles differ only in that word.
            Data.TopAgentMonth.PeriodTitleEN = DateTime.Now.ToString("MMMM yyyy", System.Globalization.CultureInfo.GetCultureInfo("en-CA"));
            Data.TopAgentMonth.PeriodTitleFR = DateTime.Now.ToString("MMMM yyyy", System.Globalization.CultureInfo.GetCultureInfo("fr-CA"));
            Data.TopAgentMonth.Agents = GetPeriodSalesView(allImmoAgents, true, Data.CalculateTransactionTotals);
        }

        /// <summary>
        /// Builds one TotalAgentSalesView for each Data.TotalSalesByAgentRaw entry whose key maps
        /// to a member, holding that agent's volume for the current year, or for the current month
        /// when onlyCurrentMonth is set.
        /// </summary>
        private List<TotalAgentSalesView> GetPeriodSalesView(IEnumerable<Member> allImmoAgents, bool onlyCurrentMonth, bool calculateTotals = true)
        {
            var agents = new List<TotalAgentSalesView>();

            var currentMonth = DateTime.Now.Month;
            var currentYear = DateTime.Now.Year;

            foreach (var totalSalesEntry in Data.TotalSalesByAgentRaw)
            {
                //El Primero O Null
                var agent = allImmoAgents.FirstOrDefault(a => ((string.IsNullOrEmpty(a.ThirdPartyID) &&
                                                                a.Code == totalSalesEntry.Key) ||
                                                               a.ThirdPartyID == totalSalesEntry.Key));
                // An entry whose key matches no member is skipped. A member matches on
                // ThirdPartyID, or on Code when its ThirdPartyID is empty.
                if (agent != null)
                {
                    decimal volume;

                    // Summing mode adds the PeriodTotal of every matching entry, so an agent with
                    // no match still appears with volume 0. Example: current-year entries of 100
                    // and 50 give a yearly volume of 150.
                    if (calculateTotals)
                    {
                        List<MemberTotalSales> salesForCurrentMonth = null;
                        volume = 0;

                        if (onlyCurrentMonth)
                        {
                            salesForCurrentMonth = totalSalesEntry.Value.FindAll(s => s.Year == currentYear && s.Month == currentMonth);
                        }
                        else
                        {
                            salesForCurrentMonth = totalSalesEntry.Value.FindAll(s => s.Year == currentYear);
                        }

                        salesForCurrentMonth.ForEach(s => { volume += s.PeriodTotal; });
                    }
                    else
                    {
                        // First-match mode takes the PeriodTotal of the first matching entry only.
                        // With the same 100 and 50 entries, the yearly volume is whichever comes
                        // first in the list. An agent with no matching entry is left out entirely.
                        MemberTotalSales monthTotal = null;
                        if (onlyCurrentMonth)
                        {
                            monthTotal = totalSalesEntry.Value.FirstOrDefault(m => m.Year == currentYear && m.Month == currentMonth);
                        }
                        else
                        {
                            monthTotal = totalSalesEntry.Value.FirstOrDefault(m => m.Year == currentYear);
                        }

                        if (monthTotal == null)
                            continue;

                        volume = monthTotal.PeriodTotal;
                    }

                    var agentTotal = new TotalAgentSalesView();
                    agentTotal.FullName = agent.FullName;
                    agentTotal.SalesVolumeNum = volume;
                    agentTotal.Email = agent.Email;
                    agentTotal.FullPicturePath = agent.FullPicturePath;
                    agents.Add(agentTotal);
                }
            }
            // List.Sort with no comparer uses TotalAgentSalesView's default comparison, so that
            // type sets the ranking order.
            agents.Sort();
            return agents;
        }
    }
}
