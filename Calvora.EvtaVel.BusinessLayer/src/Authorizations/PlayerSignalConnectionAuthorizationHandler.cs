/*
 * Authorizes a PlayerSignalConnection by delegating the decision to the Identity object held on
 * the requirement, passing the context and requirement along with the connection.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerSignalConnectionAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerSignalConnection>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerSignalConnection resource)
        {
            try
            {
                await requirement.Identity
                    .HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException raised while delegating, for example from a null
                // requirement or Identity, is caught and converted into a failed authorization
                // context.
                context.Fail();
            }
        }
    }
}
