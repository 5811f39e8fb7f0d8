/*
 * Serves data providers without storing any of its own. Every read returns a new, empty
 * DataProvider, and a save only reports the resource as updated. A remote fetch first refreshes
 * the extension's shared data when a group is set.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.Iclient.Extensions.Repositories;
using Calvora.RealEstate.DataProviders;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate.Repositories
{
    public class RealEstateDataProviderRepository : BaseRealEstateRepository<DataProvider>
    {
        public RealEstateDataProviderRepository(RealEstateServices realEstateServices, IRealEstateClient realEstateClient, ICalvoraLogger logger = null) : base(realEstateServices, realEstateClient, null, null, null, null, logger)
        {
        }
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // With no group the fetch skips the refresh and just returns the empty provider.
            if(RealEstateExtension.Group is not null)
            {
                await RealEstateExtension.UpdateDataAsync(_logger);
            }
            return new DataProvider();
        }
        protected override Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return Task.FromResult<IBaseEntity>(new DataProvider());
        }
        protected override Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The identifier is read from the passed resource, so a null resource throws here.
            return Task.FromResult(new SaveResult { Identifier = resource.GetIdentifier(), Result = SaveResultTypes.Updated });
        }
    }
}
