/*
 * Passes the check for an UrgentMessageField to the requirement's Identity, which records its
 * decision in the shared authorization context.
 */
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class UrgentMessageFieldAuthorizationHandler : EvvavioBaseAuthorizationHandler<UrgentMessageField>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageField resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (System.NullReferenceException)
            {
                // A NullReferenceException is turned into context.Fail(). HasFailed then stays
                // true, SimpleAuthorizationService skips the default handler, and the evaluator
                // returns failure.
                context.Fail();
            }
        }
    }
}
