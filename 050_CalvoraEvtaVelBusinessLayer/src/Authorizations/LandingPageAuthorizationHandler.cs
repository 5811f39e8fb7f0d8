using Calvora.Common.LandingPage;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    /// <summary>
    /// Landing pages are checked by the caller's identity; any NullReferenceException raised on the
    /// way counts as a denial.
    /// </summary>
    public class LandingPageAuthorizationHandler : EvvavioBaseAuthorizationHandler<LandingPage>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, LandingPage resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                context.Fail();
            }
        }
    }
}
