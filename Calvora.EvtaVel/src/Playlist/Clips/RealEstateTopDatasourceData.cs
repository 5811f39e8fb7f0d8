/*
 * Builds an agent leaderboard from real-estate transactions for a playlist clip. The constructor
 * reads the clip's period, metric and length filters. It then walks each qualifying transaction's
 * tiers and member commissions, adding per-agent listing and sales counts and volumes, plus
 * overall totals, into Data. Data is left unsorted and untrimmed; derived classes reshape it and
 * finish with ReorderTopAgentList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Transactions;

namespace Calvora.EvtaVel.Playlist.Clips
{
    public abstract class RealEstateTopDatasourceData : BaseRealEstateTransactionsDatasourceData
    {
        public const int DEFAULT_NUMBER_OF_ITEMS_TO_SHOW = 10;
        public TopAgentList Data { get; set; }

    
        /// <summary>
        /// Runs after the base constructor has set the clip field that ParseTransactions reads.
        /// </summary>
        public RealEstateTopDatasourceData(RealEstateClip clip, IEnumerable<Transaction> transactions)
        :base(clip)
        {
            Data = ParseTransactions(transactions);
        }

        private TopAgentList ParseTransactions(IEnumerable<Transaction> transactions)
        {
            var periodTypeFilter = clip.Filters.FirstOrDefault(f=>f.ObjectType == ImmoFilterObjectType.TOP_AGENTS_PERIOD_TYPE);
            // No period filter, or any value other than YTD, selects the current month; a
            // non-numeric filter value makes Convert.ToInt16 throw.
            var isTypeYTD = periodTypeFilter != null && (Convert.ToInt16(periodTypeFilter.FilterValue) == (int)CalculationsPeriodType.YTD);

            var typeFilter = clip.Filters.FirstOrDefault(f=>f.ObjectType == ImmoFilterObjectType.TOP_AGENTS_LIST_TYPE);
            // Without a list-type filter the ranking metric defaults to listing units.
            var type = typeFilter == null ? TopAgentListType.ListingUnits : (TopAgentListType) Convert.ToInt16(typeFilter.FilterValue);

            var numberItemsFilter = clip.Filters.FirstOrDefault(f=>f.ObjectType == ImmoFilterObjectType.TOP_AGENTS_NUMBER_ITEMS );
            var numberElements = numberItemsFilter != null ? Convert.ToInt32(numberItemsFilter.FilterValue) : DEFAULT_NUMBER_OF_ITEMS_TO_SHOW;

            var topAgentDetails = new TopAgentList
            {
                TopType = type,
                PeriodDate = DateTime.Now,
                NumberOfElements = numberElements,
                TopAgents = new List<TotalAgentSalesView>()
            };

            // The cutoff is midnight on the first day of the current year or month; run in March,
            // YTD starts at 1 January and the monthly period at 1 March.
            DateTime lastTimeStampDT;
            if (isTypeYTD)
            {
                lastTimeStampDT = new DateTime(DateTime.Now.Year, 1, 1);
                topAgentDetails.PeriodType = CalculationsPeriodType.YTD;
            }
            else
            {
                lastTimeStampDT = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                topAgentDetails.PeriodType = CalculationsPeriodType.CurrentMonth;
            }

            foreach (var t  in transactions.Where(t=>t.CreatedTimestamp >= lastTimeStampDT))
            {
                if ((t.TransactionStatus != TransactionStatusEnum.Archived) && (t.TransactionStatus != TransactionStatusEnum.Deleted))
                {
                    var creators = new List<string>();
                    foreach (var tier in t.Tiers)
                    {
                        foreach (var mc in tier.MemberCommissions)
                        {
                            // There is one row per AgentId across all transactions; the first
                            // commission seen for an agent fixes its FullName.
                            var topData = topAgentDetails.TopAgents.FirstOrDefault(a => a.AgentId == mc.AgentId);
                            if (topData == null)
                            {
                                topData = new TotalAgentSalesView
                                {
                                    AgentId = mc.AgentId,
                                    FullName = $"{mc.Member.FirstName} {mc.Member.LastName}",
                                };
                                topAgentDetails.TopAgents.Add(topData);
                            }                            

                            // A sell price of 400000 with an end count of 2 adds 800000. Both
                            // nullable values are read with .Value, so a missing one throws even
                            // for end codes other than "l" or "s".
                            var unitValue = t.SellPrice.Value * mc.EndCount.Value;

                            // Listing ends count for any status left after the filter above, while
                            // sales ends count only on firm-written transactions.
                            if (mc.EndCode.ToLower() == "l")
                            {
                                if (mc.EndCount.Value > 0)
                                {
                                    // Units rise by one per commission whatever the end count,
                                    // while volume scales with it.
                                    topData.ListingUnits += 1;
                                    topData.ListingVolumeNum += unitValue;
                                    topAgentDetails.TotalListingUnits += 1;
                                    topAgentDetails.TotalListingVolumeNum += unitValue;
                                }
                            }

                            if (mc.EndCode.ToLower() == "s" && t.TransactionStatus == TransactionStatusEnum.FirmWritten)
                            {
                                if (mc.EndCount.Value > 0)
                                {
                                    topData.SalesUnits += 1;
                                    topData.SalesVolumeNum += unitValue;
                                    topAgentDetails.TotalSalesUnits += 1;
                                    topAgentDetails.TotalSalesVolumeNum += unitValue;
                                }
                            }                            


                            creators.Add(mc.AgentId);
                        }
                    }
                }
            }

            return topAgentDetails;

        }

        /// <summary>
        /// Sorts highest first by the TopType metric; an unknown type keeps the input order, and so
        /// do ties. Positions start at 1 over the whole list before it is trimmed to
        /// NumberOfElements, so ranks stay absolute. Stores the trimmed list in
        /// topAgentData.TopAgents and returns that same object.
        /// </summary>
        protected TopAgentList ReorderTopAgentList(List<TotalAgentSalesView> displayAgentList, TopAgentList topAgentData)
        {
            switch (topAgentData.TopType)
            {
                case TopAgentListType.ListingUnits:
                    displayAgentList = displayAgentList.OrderByDescending(a=>a.ListingUnits).ToList();

                    break;
                case TopAgentListType.ListingVolume:
                    displayAgentList = displayAgentList.OrderByDescending(a=>a.ListingVolumeNum).ToList();
                    break;
                case TopAgentListType.SalesUnits:
                    displayAgentList = displayAgentList.OrderByDescending(a=>a.SalesUnits).ToList();
                    break;
                case TopAgentListType.SalesVolume:
                    displayAgentList = displayAgentList.OrderByDescending(a=> a.SalesVolumeNum).ToList();
                    break;
            }
            
            var position = 1;
            foreach (var agent in displayAgentList)
            {
                agent.TopPosition = position;
                position ++;
            }

            displayAgentList = displayAgentList.Take(topAgentData.NumberOfElements).ToList();

            topAgentData.TopAgents = displayAgentList;
            return topAgentData;

        }

        /// <summary>
        /// Checks only the ranked metric, so a row with sales but no listings survives a sales
        /// ranking but not a listing one; unknown types keep every row.
        /// </summary>
        protected bool AgentHasNonZeroTotals(TopAgentListType listType, TotalAgentSalesView agentTrxData)
        {
            switch (listType)
            {
                case TopAgentListType.ListingUnits: return agentTrxData.ListingUnits > 0;
                case TopAgentListType.ListingVolume: return agentTrxData.ListingVolumeNum > 0;
                case TopAgentListType.SalesUnits: return agentTrxData.SalesUnits > 0;
                case TopAgentListType.SalesVolume: return agentTrxData.SalesVolumeNum > 0;
                default: return true;

            }
        }
    }
}
