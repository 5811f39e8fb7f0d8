/*
 * Checks a player identity's access to its own health records. Creation compares the PlayerId on
 * the submitted entity, while read and update share _ValidateAsync, which looks up the stored
 * row's owner by Id. The constructor clears ForcedReadOnly on the requirement.
 */
using Calvora.EvtaVel.Products.Player;
using Microsoft.EntityFrameworkCore;

using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;

internal class PlayerHealthHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerHealthHandler
{
    public PlayerHealthHandler(PlayerHealth entity,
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
        var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;

        return Task.FromResult(Entity.PlayerId == playerIdentity.Id);
    }

    protected override Task<bool> ValidateUpdateAsync()
    {
        return _ValidateAsync();
    }

    protected override Task<bool> ValidateReadAsync()
    {
        return _ValidateAsync();
    }

    /// <summary>
    /// Reading the owner from the database keeps an existing record bound to its stored player even
    /// if the submitted PlayerId differs. No row, or a row with a null PlayerId, yields null, which
    /// matches only a null identity Id.
    /// </summary>
    private async Task<bool> _ValidateAsync()
    {
        long? playerId = await DbContext.Playerhealth
                                 .Where(p => p.Id == Entity.Id)
                                 .Select(p => p.PlayerId)
                                 .FirstOrDefaultAsync()
                                 .ConfigureAwait(false);

        var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;

        return playerId == playerIdentity.Id;
    }
}
