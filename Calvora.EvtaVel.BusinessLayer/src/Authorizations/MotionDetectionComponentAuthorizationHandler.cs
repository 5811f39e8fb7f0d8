/*
 * Passes checks on MotionDetectionComponent resources to the identity on the requirement, which
 * records the decision for the requested operation.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.MotionDetection;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class MotionDetectionComponentAuthorizationHandler : EvvavioBaseAuthorizationHandler<MotionDetectionComponent>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MotionDetectionComponent resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException fails the whole evaluation, even if another handler
                // succeeded; other exceptions are not caught.
                context.Fail();
            }
        }
    }
}
