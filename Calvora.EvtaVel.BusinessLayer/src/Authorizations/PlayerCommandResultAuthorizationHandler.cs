/*
 * Authorizes a PlayerCommandResult by handing the context, requirement and result to the
 * requirement's Identity object, which makes the decision.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerCommandResultAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerCommandResult>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommandResult resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException anywhere in the delegated check is converted into a
                // failed authorization rather than escaping to callers.
                context.Fail();
            }
        }
    }
}
