/*
 * Authorizes a PlayerActivationSerial resource by forwarding the context, requirement and serial
 * to requirement.Identity, which decides whether the requirement is met.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerActivationSerialAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerActivationSerial>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationSerial resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Null references raised during the delegated check, such as a null Identity, end
                // as a failed context rather than a thrown exception.
                context.Fail();
            }
        }
    }
}
