/*
 * Authorizes an EvvavioUserLoginProviderAccount by passing it, with the context and requirement,
 * to the Identity object held on the requirement, which makes the decision.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class EvvavioUserLoginProviderAccountAuthorizationHandler : EvvavioBaseAuthorizationHandler<EvvavioUserLoginProviderAccount>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUserLoginProviderAccount resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // If Identity or anything it touches is null, the resulting NullReferenceException
                // becomes a failed authorization.
                context.Fail();
            }
        }
    }
}
