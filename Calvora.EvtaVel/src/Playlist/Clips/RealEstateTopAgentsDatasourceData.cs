/*
 * Builds a top-agents datasource: once the base constructor has filled Data from the transactions,
 * each TopAgents entry is matched to a member of clip.Data.Members. Entries without a member, or
 * whose totals are all zero for the TopType, are skipped. Matched entries receive email, picture
 * and office name, and are collected and passed to ReorderTopAgentList.
 */
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.Transactions;

namespace Calvora.EvtaVel.Playlist.Clips;

public class RealEstateTopAgentsDatasourceData : RealEstateTopDatasourceData
{
    public RealEstateTopAgentsDatasourceData(RealEstateClip clip, IEnumerable<Transaction> transactions) : base(clip, transactions)
    {
        PrepareTopAgentListByAgent(Data);
    }

    private void PrepareTopAgentListByAgent(TopAgentList topAgentData)
    {
        var agents = clip.Data.Members;
        var topAgentsToRemove = new List<TotalAgentSalesView>();

        foreach (var topData in topAgentData.TopAgents)
        {
            // A member matches on ThirdPartyID, or on Code only when its ThirdPartyID is null or
            // empty.
            var agent = agents.FirstOrDefault(a => (string.IsNullOrEmpty(a.ThirdPartyID) && a.Code == topData.AgentId) || a.ThirdPartyID == topData.AgentId);
            if (agent == null)
            {
                continue;
            }

            // scenario where agent has no sales or offers
            if (!AgentHasNonZeroTotals(topAgentData.TopType, topData))
            {
                continue;
            }

            // Falls back to looking up the office by OfficeId when the member carries no Office
            // object.
            var office = agent.Office ?? clip.Data.Offices.FirstOrDefault(o => o.Code == agent.OfficeId);

            topData.Email = agent.Email;
            topData.FullPicturePath = agent.FullPicturePath;
            topData.OfficeName = office?.Name;
            topAgentsToRemove.Add(topData);
        }

        ReorderTopAgentList(topAgentsToRemove, topAgentData);
    }

}
