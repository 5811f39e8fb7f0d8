/*
 * Refuses every creation of player commands by a player identity. An update is allowed only when
 * the stored command already belongs to that player, and the constructor clears ForcedReadOnly on
 * the requirement.
 */
using Calvora.EvtaVel.Products.Player;
using Microsoft.EntityFrameworkCore;

using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;

internal class PlayerCommandHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerCommandHandler
{
    public PlayerCommandHandler(PlayerCommand entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
        requirement.ForcedReadOnly = false;
    }

    protected override Task<bool> ValidateCreationAsync()
    {
        return Task.FromResult(false);
    }

    protected override async Task<bool> ValidateUpdateAsync()
    {
        // Ownership comes from the database row found by Entity.Id, not from the submitted
        // PlayerId, so changing PlayerId in the request does not change the outcome. With no
        // matching row, FirstOrDefaultAsync yields 0.
        long playerId = await DbContext.PlayerCommands
                                 .Where(c => c.Id == Entity.Id)
                                 .Select(c => c.PlayerId!.Value)
                                 .FirstOrDefaultAsync()
                                 .ConfigureAwait(false);

        var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;

        return playerIdentity.Id == playerId;
    }
}
