// Stands in for the central server's SignalR hub at {ApiUrl}/iclienthub: players join with their
// bearer token; saved entities reach them as UpdateEntityV2 and info requests as PlayerInfoRequest.
// The back office's signals to its users are only logged.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace CentralServer
{
    public class ClientHub(ILogger<ClientHub> logger) : Hub
    {
        public static string PlayerGroup(long playerId) => "player-" + playerId;

        public override async Task OnConnectedAsync()
        {
            // Only a player token may join; each player's connections share one group.
            var sub = Context.User?.FindFirst("sub")?.Value;
            if (!long.TryParse(sub, out var playerId))
            {
                Context.Abort();
                return;
            }
            await Groups.AddToGroupAsync(Context.ConnectionId, PlayerGroup(playerId)).ConfigureAwait(false);
            await base.OnConnectedAsync().ConfigureAwait(false);
        }

        public void PlayerInfoRequestAck()
        {
            logger.LogInformation("Player {Player} acknowledged the info request", Context.User?.FindFirst("sub")?.Value);
        }
    }

    /// <summary>
    /// The business layer's signal sender: what its update notifier records for a player goes to
    /// that player's connections.
    /// </summary>
    public class HubSignalNotifier(IHubContext<ClientHub> hub) : IUpdateSignalNotifierService
    {
        public async Task SendSignalAsync(IEnumerable<long> listOfIds, string entityName, object entityIdentifier, string parentName = null, object parentIdentifier = null, DateTimeOffset? lastUpdateTicks = null, List<TypeNameWithIdentifier> related = null)
        {
            var update = new SimpleEntityUpdate
            {
                Name = entityName,
                Identifier = entityIdentifier,
                ParentName = parentName,
                ParentIdentifier = parentIdentifier,
                LastUpdateTicksSince2020 = EntityUpdate.ConvertToTicksSince2020((lastUpdateTicks ?? DateTimeOffset.Now).UtcTicks),
                Related = related ?? new(),
            };
            foreach (var playerId in listOfIds)
                await hub.Clients.Group(ClientHub.PlayerGroup(playerId)).SendAsync("UpdateEntityV2", update).ConfigureAwait(false);
        }

        public Task SendMaintenanceSignalAsync(TimeSpan duration) => hub.Clients.All.SendAsync("Maintenance", duration.TotalSeconds);

        public Task SendPlayerInfoRequest(long playerId, bool requestFullResolutionScreenshot = false) =>
            hub.Clients.Group(ClientHub.PlayerGroup(playerId)).SendAsync("PlayerInfoRequest", requestFullResolutionScreenshot);
    }

    /// <summary>
    /// The back office's signals to its signed-in users (new alerts, logout): the stand-in has no
    /// back office, so it only logs them.
    /// </summary>
    public class UserSignalLog(ILogger<UserSignalLog> logger) : IUserSignalNotifierService
    {
        public Task SendSignalAsync(long topLevelGroup, object payload)
        {
            logger.LogInformation("Signal to the users of account group {Group}: {Payload}", topLevelGroup, Newtonsoft.Json.JsonConvert.SerializeObject(payload));
            return Task.CompletedTask;
        }

        public Task SendSignalToSuperAdminsAsync(object payload)
        {
            logger.LogInformation("Signal to the super administrators: {Payload}", Newtonsoft.Json.JsonConvert.SerializeObject(payload));
            return Task.CompletedTask;
        }

        public Task SendSignalToUserToLogout(Calvora.DAL.Entities.Iuser user)
        {
            logger.LogInformation("Logout signal to user {User}", user.Id);
            return Task.CompletedTask;
        }
    }
}
