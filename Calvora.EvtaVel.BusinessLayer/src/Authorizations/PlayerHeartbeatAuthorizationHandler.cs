/*
 * Authorizes a PlayerHeartbeat, a type from the BusinessLayer.Players namespace, by forwarding the
 * context, requirement and heartbeat to requirement.Identity for the decision.
 */
using Calvora.EvtaVel.BusinessLayer.Players;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerHeartbeatAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlayerHeartbeat>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            JalbeNorAuthorizationRequirement requirement,
            PlayerHeartbeat resource)
        {
            try
            {
                await requirement.Identity
                    .HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // If anything in the delegated check is null and throws NullReferenceException,
                // the handler fails the context instead of letting the exception propagate to the
                // caller.
                context.Fail();
            }
        }
    }
}
