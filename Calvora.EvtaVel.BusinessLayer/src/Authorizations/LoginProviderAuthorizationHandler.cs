/*
 * Authorizes a Calvora.Common.LoginProvider resource by delegating the decision to the
 * requirement's Identity together with the context and requirement.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class LoginProviderAuthorizationHandler : EvvavioBaseAuthorizationHandler<Calvora.Common.LoginProvider>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.LoginProvider resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // When the delegated call hits a null reference, the context is failed instead of
                // the exception propagating.
                context.Fail();
            }
        }
    }
}
