/*
 * Authorizes access to an EvvavioRole by handing the context, requirement and role to the
 * requirement's Identity object, which decides the outcome.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class EvvavioRoleAuthorizationHandler : EvvavioBaseAuthorizationHandler<EvvavioRole>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioRole resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Any null reference raised during that check, such as a null Identity, fails the
                // context.
                context.Fail();
            }
        }
    }
}
