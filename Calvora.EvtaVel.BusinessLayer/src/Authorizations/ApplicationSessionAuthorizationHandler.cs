/*
 * Authorizes an ApplicationSession by passing the context, requirement and resource to the
 * requirement's Identity handler; if that raises a NullReferenceException the context is failed
 * rather than the exception escaping.
 */
using Calvora.Common.Logging;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class ApplicationSessionAuthorizationHandler : EvvavioBaseAuthorizationHandler<ApplicationSession>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ApplicationSession resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // An explicit Fail means a null Identity or resource path denies access outright
                // instead of leaving the requirement merely unmet.
                context.Fail();
            }
        }
    }
}
