/*
 * Reads and saves single ParkingEntry entities: Fetch asks the parkings API by entry id, Get asks
 * the local parkings services, and Persist saves through those services. Entries pass through
 * unchanged on every path. The constructor attaches a new GodIdentity to the parkings services
 * before any call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.Parkings;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Parkings;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class ParkingEntryRepository : BaseIClientRepository<ParkingEntry>
    {
        private readonly IParkingsClient parkingsClient;
        private readonly ParkingsServices parkingsServices;

        public ParkingEntryRepository(IParkingsClient parkingsClient, ParkingsServices parkingsServices, ICalvoraLogger logger = null) :
            base(logger)
        {
            this.parkingsClient = parkingsClient;
            this.parkingsServices = parkingsServices;

            parkingsServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // The id goes through Convert.ToInt64, so null becomes 0 and a non-numeric string
            // throws FormatException.
            return await parkingsClient.GetParkingEntryByIdAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await parkingsServices.GetParkingEntryAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The resource must be a ParkingEntry; any other entity throws InvalidCastException at
            // the cast.
            return await parkingsServices.SaveParkingEntryAsync((ParkingEntry)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
