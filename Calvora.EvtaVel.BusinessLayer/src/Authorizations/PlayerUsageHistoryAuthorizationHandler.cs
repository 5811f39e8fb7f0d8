/*
 * Authorizes a PlayerUsageHistory resource by handing it, together with the context and
 * requirement, to requirement.Identity, which performs the actual check.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerUsageHistoryAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerUsageHistory>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerUsageHistory resource)
        {
            try
            {
                await requirement.Identity
                    .HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Any null dereference during the delegated check, including one from a null
                // Identity, is caught here and recorded as a failed context rather than rethrown.
                context.Fail();
            }
        }
    }
}
