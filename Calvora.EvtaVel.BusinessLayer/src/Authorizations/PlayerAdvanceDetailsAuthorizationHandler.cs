/*
 * Authorizes a PlayerAdvanceDetails resource by passing it, together with the context and
 * requirement, to the Identity object held on the requirement for the decision.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerAdvanceDetailsAuthorizationHandler :
        EvvavioBaseAuthorizationHandler<PlayerAdvanceDetails>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            JalbeNorAuthorizationRequirement requirement,
            PlayerAdvanceDetails resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Any NullReferenceException during delegation, including one from a null
                // requirement or Identity, is caught here and fails the context.
                context.Fail();
            }
        }
    }
}
