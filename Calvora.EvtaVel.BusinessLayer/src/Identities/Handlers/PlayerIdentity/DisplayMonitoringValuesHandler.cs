/*
 * Lets a player identity create display monitoring values only for a display that the player owns,
 * found by looking up the display in the database. Updates are always refused, and the constructor
 * clears ForcedReadOnly on the requirement.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;
using Calvora.EvtaVel.Display;
using Microsoft.EntityFrameworkCore;

using System.Threading.Tasks;

internal class DisplayMonitoringValuesHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.DisplayMonitoringValuesHandler
{
    public DisplayMonitoringValuesHandler(
        DisplayMonitoringValues entity,
        JalbeNorAuthorizationRequirement requirement,
        Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
        IdentityWithHandlers identity,
        Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
    {
        requirement.ForcedReadOnly = false;
    }

    protected override async Task<bool> ValidateCreationAsync()
    {
        // The owner comes from the stored PlayerDisplay row, not from the submitted entity. A
        // missing display, or one with no player, gives null, which matches only a null identity
        // Id.
        long? tmpPlayerId = await DbContext.PlayerDisplay
                                 .Where(c => c.Id == Entity.DisplayId)
                                 .Select(c => c.PlayerId)
                                 .FirstOrDefaultAsync()
                                 .ConfigureAwait(false);
			
			var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;

        return playerIdentity.Id == tmpPlayerId;
    }

    protected override Task<bool> ValidateUpdateAsync()
    {
        return Task.FromResult(false);
    }
}
