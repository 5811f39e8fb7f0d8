/*
 * Authorizes a PlayerDefinition by delegating the decision to requirement.Identity, supplying the
 * context, requirement and player definition unchanged.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerDefinition>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDefinition resource)
        {
            try
            {
                await requirement.Identity
                    .HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A null dereference in the delegated check, for example when Identity is null, is
                // caught and recorded as a failed context.
                context.Fail();
            }
        }
    }
}
