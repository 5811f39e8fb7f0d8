/*
 * Regroups the per-agent leaderboard built by the base constructor into one row per office, then
 * ranks those rows. Each office row sums the listing and sales counts and volumes of its matched
 * agents. It shows the name, email and picture of the agent with the highest individual value for
 * the ranking metric. Offices that are zero on that metric are dropped, and ReorderTopAgentList
 * replaces Data.TopAgents with the ranked office rows, so Data then holds offices rather than
 * agents.
 */
using System.Collections.Generic;
using System.Linq;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Transactions;

namespace Calvora.EvtaVel.Playlist.Clips
{
    public class RealEstateTopOfficesDatasourceData : RealEstateTopDatasourceData
    {
        public RealEstateTopOfficesDatasourceData(RealEstateClip clip, IEnumerable<Transaction> transactions)
        :base(clip, transactions)
        {
            // Runs after the base constructor has filled Data, and rewrites Data.TopAgents in
            // place.
            PrepareTopAgentListByOffice(Data);
        }

        private void PrepareTopAgentListByOffice(TopAgentList topAgentData)
        {
            var agents = clip.Data.Members;
            var perOfficeTransactions = new Dictionary<string, TotalAgentSalesView>();
            
            foreach (var topData in topAgentData.TopAgents)
            {
                // An agent id matches a member's ThirdPartyID, or its Code when the member has no
                // ThirdPartyID; the first match wins. Unmatched ids are skipped, so their figures
                // reach no office.
                var agent = agents.FirstOrDefault(a => (string.IsNullOrEmpty(a.ThirdPartyID) && a.Code == topData.AgentId) || a.ThirdPartyID == topData.AgentId);
                
                if (agent == null)
                {
                    continue;
                }

                // OfficeId is the grouping key and must be non-null for the dictionary lookups.
                if (perOfficeTransactions.ContainsKey(agent.OfficeId))
                {
                    var item = perOfficeTransactions[agent.OfficeId];
                    item.SalesUnits += topData.SalesUnits;
                    item.SalesVolumeNum += topData.SalesVolumeNum;
                    item.ListingUnits += topData.ListingUnits;
                    item.ListingVolumeNum += topData.ListingVolumeNum;
                    
                    // Compares the newcomer's own total with the current representative's own
                    // total from the per-agent list, not with the summed office row. For listing
                    // units, a representative with 3 and a newcomer with 5 makes the newcomer the
                    // representative while the office total becomes 8; a tie keeps the earlier
                    // agent.
                    var agentTotal = TopAgentListGetCompareValueByType(topAgentData.TopAgents.First(a => a.AgentId == item.AgentId), topAgentData.TopType);
                    var update = false;
                    switch (topAgentData.TopType)
                    {
                        case TopAgentListType.ListingUnits:
                            if (topData.ListingUnits > agentTotal)
                            {
                                update = true;
                            }
                            break;
                        case TopAgentListType.ListingVolume:
                            if (topData.ListingVolumeNum > agentTotal)
                            {
                                update = true;
                            }
                            break;
                        case TopAgentListType.SalesUnits:
                            if (topData.SalesUnits > agentTotal)
                            {
                                update = true;
                            }
                            break;
                        case TopAgentListType.SalesVolume:
                            if (topData.SalesVolumeNum > agentTotal)
                            {
                                update = true;
                            }
                            break;
                    }

                    if (update)
                    {
                        // Only identity fields change; OfficeName and OfficeId stay as set by the
                        // office's first agent.
                        item.AgentId = topData.AgentId;
                        item.FullName = topData.FullName;  
                        item.Email =agent.Email;  
                        item.FullPicturePath = agent.FullPicturePath;  
                    }


                }
                else
                {
                    // Falls back to the clip's office list by Code when the member carries no
                    // Office; if neither gives one, OfficeName stays null.
                    var office = agent.Office ?? clip.Data.Offices.FirstOrDefault(o=>o.Code == agent.OfficeId);
                    perOfficeTransactions[agent.OfficeId] = new TotalAgentSalesView
                    {
                        AgentId = topData.AgentId,
                        FullName = topData.FullName,
                        Email = agent.Email,
                        FullPicturePath = agent.FullPicturePath,
                        OfficeName = office?.Name,
                        OfficeId = agent.OfficeId,
                        ListingUnits = topData.ListingUnits,
                        ListingVolumeNum = topData.ListingVolumeNum,
                        SalesUnits = topData.SalesUnits,
                        SalesVolumeNum = topData.SalesVolumeNum
                    };
                }
            }

            // update the ordering
            var displayAgentList = perOfficeTransactions.Values.ToList();
            displayAgentList = displayAgentList.Where(a=>AgentHasNonZeroTotals(topAgentData.TopType, a)).ToList();
            
            // The return value is not needed because the method assigns the ranked rows to
            // topAgentData.TopAgents.
            ReorderTopAgentList(displayAgentList, topAgentData);
        }

        /// <summary>
        /// Unit counts widen to decimal so one comparison serves all four metrics; unknown types
        /// fall back to listing units.
        /// </summary>
        private decimal TopAgentListGetCompareValueByType(TotalAgentSalesView topData, TopAgentListType topType){
            switch (topType)
            {
                case TopAgentListType.ListingUnits:
                    return topData.ListingUnits;
                case TopAgentListType.ListingVolume:
                    return topData.ListingVolumeNum;
                case TopAgentListType.SalesUnits:
                    return topData.SalesUnits;
                case TopAgentListType.SalesVolume:
                    return topData.SalesVolumeNum;
                default:
                    return topData.ListingUnits;
            }

        }               
    }
}
