/*
 * For any resource that implements IBaseEntity, applies the identity's default rule, which
 * receives no resource, but only while no other handler has yet recorded a result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    /// <summary>
    /// Default authorization handler.
    /// </summary>
    public class DefaultAuthorizationHandler : EvvavioBaseAuthorizationHandler<IBaseEntity>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IBaseEntity resource)
        {
            // A context already marked failed or succeeded is returned untouched, so a recorded
            // decision is not overridden by the default rule.
            if (!context.HasFailed && !context.HasSucceeded)
            {
                return requirement.Identity.DefaultHandleRequirementAsync(context, requirement);
            }
            
            return Task.CompletedTask;
        }
    }
}
