/*
 * Authorizes an EvvavioUserObjectSpecialPermission by forwarding the context, requirement and
 * permission to requirement.Identity, leaving the decision to that object.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class EvvavioUserObjectSpecialPermissionAuthorizationHandler : EvvavioBaseAuthorizationHandler<EvvavioUserObjectSpecialPermission>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUserObjectSpecialPermission resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A null requirement, Identity or null dereference inside the delegated check is
                // turned into a failure instead of propagating.
                context.Fail();
            }
        }
    }
}
