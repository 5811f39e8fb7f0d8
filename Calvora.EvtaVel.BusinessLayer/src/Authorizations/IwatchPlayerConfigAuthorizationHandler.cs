/*
 * Authorizes an IwatchPlayerConfig resource by delegating the check, with context and requirement,
 * to the Identity carried by the requirement.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class IwatchPlayerConfigAuthorizationHandler : EvvavioBaseAuthorizationHandler<IwatchPlayerConfig>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IwatchPlayerConfig resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // NullReferenceException from the delegated check, for example when Identity is
                // null, marks the context failed.
                context.Fail();
            }
        }
    }
}
