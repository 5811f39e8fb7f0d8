/*
 * Authorizes a PlayerHealth resource by passing it, along with the context and requirement, to
 * requirement.Identity, which decides the outcome.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerHealthAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerHealth>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHealth resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // NullReferenceException from the delegated call, such as one caused by a null
                // Identity, is caught and marks the context failed.
                context.Fail();
            }
        }
    }
}
