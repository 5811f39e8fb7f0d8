/*
 * Authorizes an EvvavioUser resource by delegating to requirement.Identity, which receives the
 * same context and requirement along with the user.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class EvvavioUserAuthorizationHandler : EvvavioBaseAuthorizationHandler<EvvavioUser>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUser resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException anywhere in the delegated call ends in a failed
                // context, not a thrown error.
                context.Fail();
            }
        }
    }
}
