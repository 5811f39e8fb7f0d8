/*
 * Office repository built on BaseRealEstateRepository. Fetches read an office from the remote real
 * estate API and gets read it through local RealEstateServices, both keyed by the identifier's
 * string form. Saving does nothing.
 */
using Calvora.RealEstate.Offices;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public class OfficeRepository(RealEstateServices realEstateServices,
                                       IRealEstateClient realEstateClient,
                                       ICalvoraLogger? logger = null)
        : BaseRealEstateRepository<Office>(realEstateServices: realEstateServices, realEstateClient: realEstateClient, logger: logger)
    {
        protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _realEstateClient.GetOfficeAsync(identifier.ToString(), cancellationToken);
        }

        protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _realEstateServices.GetOfficeAsync(identifier.ToString());
        }

        /// <summary>
        /// No data is written. The result carries the resource's identifier with Skipped, so
        /// PersistAsync in the base class returns it as a normal result.
        /// </summary>
        protected override Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
        {
            return Task.FromResult(new SaveResult()
            {
                Identifier = resource.GetIdentifier(),
                Result = SaveResultTypes.Skipped
            });
        }
    }
}
