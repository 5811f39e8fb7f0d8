/*
 * Gives a player identity read-only access to its own player definition. IsReadOnly is fixed to
 * true, and a read passes only when the definition's Id equals the player's Id.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;

using Calvora.EvtaVel.Products.Player;
using System.Threading.Tasks;

internal class PlayerDefinitionHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerDefinitionHandler
{
    /// <summary>
    /// Unlike the other player handlers, this one leaves ForcedReadOnly untouched and reports
    /// itself read-only.
    /// </summary>
    protected override bool? IsReadOnly => true;

    public PlayerDefinitionHandler(PlayerDefinition entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
    }

    protected override Task<bool> ValidateReadAsync()
    {
        var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;
		return Task.FromResult(Entity.Id == playerIdentity.Id);
	}
}
