/*
 * Authorizes a PlayerActivationPin by delegating the check to the requirement's Identity, passing
 * the context, the requirement and the pin resource.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerActivationPinAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerActivationPin>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationPin resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException from the delegated call is caught and turned into a
                // failed authorization instead of an error.
                context.Fail();
            }
        }
    }
}
