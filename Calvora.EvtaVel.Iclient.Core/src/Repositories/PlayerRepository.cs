/*
 * Reads and saves single PlayerDefinition entities: Fetch asks the players API, Get asks the local
 * players services, and Persist saves through those services. A fetched player is returned with
 * its site link, thresholds configuration, maintenance list and IwatchPlayerConfig cleared, while
 * a player read locally is returned as stored. The constructor attaches a new GodIdentity to the
 * players services.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class PlayerRepository : BaseIClientRepository<PlayerDefinition>
    {
        private IPlayersClient _playersClient;
        private PlayersServices _playersServices;

        public PlayerRepository(IPlayersClient playersClient, PlayersServices playersServices, ICalvoraLogger logger = null) :
            base(logger)
        {
            _playersClient = playersClient;
            _playersServices = playersServices;

            _playersServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var player = await _playersClient.GetPlayerAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // A null result skips the clearing and is returned as null. Otherwise SiteId is set to
            // 0 and the reference fields to null, so the returned player carries none of these
            // values from the API.
            if (player != null)
            {
                player.SiteId = 0;
                player.ThresholdsConfigurationId = null;
                player.PlayerStatusMaintenances.Clear();
                player.IwatchPlayerConfig = null;
            }

            return player;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The five false flags are passed unchanged to the local lookup, but the cancellation
            // token is not.
            return await _playersServices.GetPlayerAsync(Convert.ToInt64(identifier), false, false, false, false, false).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast requires a PlayerDefinition; any other entity throws InvalidCastException
            // before the save.
            return await _playersServices.SavePlayerAsync((PlayerDefinition)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
