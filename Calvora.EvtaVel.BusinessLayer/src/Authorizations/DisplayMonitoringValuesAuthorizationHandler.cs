/*
 * Authorizes DisplayMonitoringValues resources through the identity on the requirement, awaiting
 * it without resuming on the captured synchronization context.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.Display;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class DisplayMonitoringValuesAuthorizationHandler : EvvavioBaseAuthorizationHandler<DisplayMonitoringValues>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayMonitoringValues resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Fail marks the evaluation failed, so no success recorded by another handler can
                // grant access.
                context.Fail();
            }
        }
    }
}
