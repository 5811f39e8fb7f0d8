/*
 * Identity whose default requirement handler marks every JalbeNorAuthorizationRequirement it is
 * given as succeeded on the context, without checking anything. Its UniqueIdentifier is always the
 * same fixed string.
 */
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;

namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    public class GodIdentity : BaseIdentity
    {
        public override string UniqueIdentifier =>  "GodIdentity";

        private void Succeed(AuthorizationHandlerContext context,
                             JalbeNorAuthorizationRequirement requirement)
        {
            context.Succeed(requirement);
        }

        public override Task DefaultHandleRequirementAsync(AuthorizationHandlerContext context,
                                         JalbeNorAuthorizationRequirement requirement)
        {
            Succeed(context,requirement);
            // Succeeding the requirement happens synchronously, so an already completed task is
            // returned.
            return Task.CompletedTask;
        }
    }
}
