/*
 * Authorizes a LandingPage from Calvora.Common.LandingPage by forwarding it with the context and
 * requirement to requirement.Identity; the name is fully qualified in the type arguments.
 */
using Calvora.Common.LandingPage;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class LandingPageAuthorizationHandler : EvvavioBaseAuthorizationHandler<Calvora.Common.LandingPage.LandingPage>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.LandingPage.LandingPage resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Any null dereference during delegation fails the context rather than escaping to
                // the caller.
                context.Fail();
            }
        }
    }
}
