/*
 * Lists the offices that belong to a group. FetchAsync asks the remote real estate API and
 * GetAsync asks local RealEstateServices; neither override consults a cache.
 */
using Calvora.RealEstate.Offices;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public class GroupOfficesRepository(IRealEstateClient realEstateClient,
                                          RealEstateServices realEstateServices,
                                          ICalvoraLogger? logger = null)
        : BaseRealEstateRelatedRepository<Group, List<Office>, Office>(realEstateClient, realEstateServices, logger)
    {
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // Convert.ToInt64 accepts a long or a numeric string such as "15" and throws on text
            // that is not a number.
            return await _realEstateClient.GetGroupOfficesAsync(Convert.ToInt64(identifier), cancellationToken);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _realEstateServices.GetGroupOfficesAsync(Convert.ToInt64(identifier));
        }
    }
}
