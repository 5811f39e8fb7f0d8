/*
 * Authorizes a Log resource by handing it, with the context and requirement, to
 * requirement.Identity, which decides the result.
 */
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class LogAuthorizationHandler : EvvavioBaseAuthorizationHandler<Log>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Log resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException, such as one from a null Identity, fails the context.
                context.Fail();
            }
        }
    }
}
