/*
 * Authorizes a PlayerActivationLink, a type from the BusinessLayer.Players namespace, by handing
 * it with the context and requirement to requirement.Identity, which makes the decision.
 */
using Calvora.EvtaVel.BusinessLayer.Players;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlayerActivationLinkAuthorizationHandler :
        EvvavioBaseAuthorizationHandler<PlayerActivationLink>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            JalbeNorAuthorizationRequirement requirement,
            PlayerActivationLink resource)
        {
            try
            {
                await requirement.Identity
                    .HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // If requirement, Identity or something used inside the delegated call is null,
                // the thrown NullReferenceException becomes a failed context.
                context.Fail();
            }
        }
    }
}
