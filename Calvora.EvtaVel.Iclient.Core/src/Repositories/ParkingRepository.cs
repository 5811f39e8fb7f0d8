/*
 * Reads and saves single Parking entities: Fetch asks the parkings API, Get asks the local
 * parkings services, and Persist saves through those services. A fetched parking has its alert
 * email list emptied and its AccountGroupId set to 0 before it is returned. The constructor
 * attaches a new GodIdentity to the parkings services. Unlike the sibling repositories, the logger
 * parameter has no default and must be passed.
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
    public class ParkingRepository : BaseIClientRepository<Parking>
    {
        private readonly IParkingsClient parkingsClient;
        private readonly ParkingsServices parkingsServices;

        public ParkingRepository(IParkingsClient parkingsClient, ParkingsServices parkingsServices, ICalvoraLogger logger) : base(logger)
        {
            this.parkingsClient = parkingsClient;
            this.parkingsServices = parkingsServices;

            parkingsServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var parking = await parkingsClient.GetParkingByIdAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            parking.ParkingAlertEmails.Clear(); //Empty the alert list to avoid leaks
            parking.AccountGroupId = 0; //Empty the groupId to avoid leaks
            return parking;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The local read passes true as its second argument, while the API fetch takes only
            // the id and the token.
            return await parkingsServices.GetParkingByIdAsync(Convert.ToInt64(identifier), true).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast requires a Parking; any other entity throws InvalidCastException before the
            // save.
            return await parkingsServices.SaveParkingAsync((Parking)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
