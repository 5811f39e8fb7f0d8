/*
 * Lists the parking entries for a parking id, from the parkings API (Fetch) or from the local
 * parkings services (Get). Unlike the other repositories here, it attaches no identity to the
 * services and takes no logger.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Data.Parkings;
using Calvora.EvtaVel.Data.Parkings;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class ParkingEntriesRepository : BaseRepositoryRelated<Parking, List<ParkingEntry>, ParkingEntry>
    {
        private readonly IParkingsClient parkingsClient;
        private readonly ParkingsServices parkingsServices;

        public ParkingEntriesRepository(IParkingsClient parkingsClient, ParkingsServices parkingsServices)
        {
            this.parkingsClient = parkingsClient;
            this.parkingsServices = parkingsServices;
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // Fetch returns the API list for the parking as given, with no filtering or state
            // change.
            return await parkingsClient.GetParkingEntriesByParkingIdAsync(Convert.ToInt64(identifier), cancellationToken: cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The local read passes the fixed arguments 1 and true along with the parking id, so
            // the local list need not match what Fetch returns for the same id. The cancellation
            // token is not passed on.
            return await parkingsServices.GetLastParkingEntriesByParkingIdAsync(Convert.ToInt64(identifier), 1, true).ConfigureAwait(false);
        }
    }
}
