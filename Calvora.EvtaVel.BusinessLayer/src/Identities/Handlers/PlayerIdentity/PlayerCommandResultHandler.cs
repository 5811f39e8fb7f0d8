/*
 * Lets a player identity create a command result only for a command that player owns, and refuses
 * all updates. The owner is found through the result's PlayerCommandId, and the constructor clears
 * ForcedReadOnly on the requirement.
 */
using Calvora.EvtaVel.Products.Player;
using Microsoft.EntityFrameworkCore;

using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;

internal class PlayerCommandResultHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerCommandResultHandler
{
    public PlayerCommandResultHandler(PlayerCommandResult entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
        requirement.ForcedReadOnly = false;
    }

    protected override async Task<bool> ValidateCreationAsync()
    {
        // The owner is taken from the parent command's stored PlayerId. For example, a result
        // pointing at command 30, owned by player 4, passes only for identity 4, and a missing
        // command yields 0.
        long playerId = await DbContext.PlayerCommands
                                 .Where(c => c.Id == Entity.PlayerCommandId)
                                 .Select(c => c.PlayerId!.Value)
                                 .FirstOrDefaultAsync()
                                 .ConfigureAwait(false);

        var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;


        return playerIdentity.Id == playerId;
    }

    protected override Task<bool> ValidateUpdateAsync()
    {
        return Task.FromResult(false);
    }

}
