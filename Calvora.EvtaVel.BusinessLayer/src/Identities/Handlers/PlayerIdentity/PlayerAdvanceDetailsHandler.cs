/*
 * Lets a player identity read, create or update only the advance details whose Id equals its own
 * Id. Any other operation fails the whole authorization context, and the constructor clears
 * ForcedReadOnly on the requirement.
 */
using Calvora.EvtaVel.Products.Player;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;

internal class PlayerAdvanceDetailsHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerAdvanceDetailsHandler
{
    public PlayerAdvanceDetailsHandler(PlayerAdvanceDetails entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
        requirement.ForcedReadOnly = false;
    }

    public override Task<bool> ValidateAsync()
    {
        switch (Operation)
        {
            case Operations.Read:
            case Operations.Create:
            case Operations.Update:
            case Operations.CreateOrUpdate:
			{
				var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;
				// Details are matched by their own Id, so a player with Id 5 may touch only the
				// details row with Id 5.
				return Task.FromResult(Entity.Id == playerIdentity.Id);
			}
            default:
                // Fail() makes the authorization fail even if other handlers succeed; the
                // null-conditional skips it when there is no context.
                Context?.Fail();
                return Task.FromResult(false);
		}
    }
}
