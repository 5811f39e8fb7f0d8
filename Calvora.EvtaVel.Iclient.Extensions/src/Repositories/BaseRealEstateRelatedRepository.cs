/*
 * Abstract base for repositories that load the list of entities related to a base entity. It only
 * stores the real estate client, the local services and an optional logger for subclasses to use.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public abstract class BaseRealEstateRelatedRepository<Base, RelatedList, Related>(IRealEstateClient realEstateClient,
                                                                                      RealEstateServices realEstateServices,
                                                                                      ICalvoraLogger? logger = null)
        : BaseRepositoryRelated<Base, RelatedList, Related>
        where Related : IBaseEntity
    {
        protected IRealEstateClient _realEstateClient = realEstateClient;
        protected RealEstateServices _realEstateServices = realEstateServices;
        protected ICalvoraLogger? _logger = logger;
    }
}
