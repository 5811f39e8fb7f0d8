/*
 * Lists the firms that belong to a group. FetchAsync asks the remote real estate API and GetAsync
 * asks local RealEstateServices; neither override consults a cache.
 */
using Calvora.RealEstate.Firms;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;

using Group = Calvora.EvtaVel.Data.RealEstate.Group;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public class GroupFirmsRepository(IRealEstateClient realEstateClient,
                                       RealEstateServices realEstateServices,
                                       ICalvoraLogger? logger = null)
        : BaseRealEstateRelatedRepository<Group, List<Firm>, Firm>(realEstateClient, realEstateServices, logger)
    {
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // Convert.ToInt64 turns a numeric string such as "42" into 42 and throws on text that
            // is not a number.
            return await _realEstateClient.GetGroupFirmsAsync(Convert.ToInt64(identifier), cancellationToken);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _realEstateServices.GetGroupFirmsAsync(Convert.ToInt64(identifier));
        }
    }
}
