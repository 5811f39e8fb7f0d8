/*
 * Authorizes a PlayerCommand by forwarding it with the context and requirement to
 * requirement.Identity, which carries out the actual check.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerCommandAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerCommand>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommand resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // If the delegated call throws NullReferenceException, for instance from a null
                // Identity, the context is failed instead of rethrowing.
                context.Fail();
            }
        }
    }
}
