/*
 * Authorizes a MessageItem by delegating to requirement.Identity, which receives the context,
 * requirement and item and decides the outcome.
 */
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class MessageItemAuthorizationHandler : EvvavioBaseAuthorizationHandler<MessageItem>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageItem resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // If anything in that call is null and throws, the context is failed instead of
                // rethrowing.
                context.Fail();
            }
        }
    }
}
