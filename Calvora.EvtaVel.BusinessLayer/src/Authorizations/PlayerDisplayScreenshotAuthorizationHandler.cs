/*
 * Authorizes a PlayerDisplayScreenshot by delegating to requirement.Identity with the same context
 * and requirement, and awaiting its result without resuming on the captured context.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerDisplayScreenshotAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerDisplayScreenshot>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayScreenshot resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A null requirement, Identity or null dereference inside the check causes a
                // NullReferenceException, which this block turns into a failed context.
                context.Fail();
            }
        }
    }
}
