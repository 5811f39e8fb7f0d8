/*
 * Lists the members that belong to a group. FetchAsync asks the remote real estate API and
 * GetAsync asks local RealEstateServices; neither override consults a cache.
 */
using Calvora.RealEstate.Members;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public class GroupMembersRepository(IRealEstateClient realEstateClient,
                                        RealEstateServices realEstateServices,
                                        ICalvoraLogger? logger = null)
        : BaseRealEstateRelatedRepository<Group, List<Member>, Member>(realEstateClient, realEstateServices, logger)
    {
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // The identifier is converted with Convert.ToInt64, so a long or a numeric string such
            // as "7" works, while other text throws.
            return await _realEstateClient.GetGroupMembersAsync(Convert.ToInt64(identifier), cancellationToken);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _realEstateServices.GetGroupMembersAsync(Convert.ToInt64(identifier));
        }
    }
}
