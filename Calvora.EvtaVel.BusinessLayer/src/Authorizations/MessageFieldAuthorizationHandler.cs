/*
 * Authorizes a MessageField by forwarding the context, requirement and field to the Identity
 * object stored on the requirement.
 */
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class MessageFieldAuthorizationHandler : EvvavioBaseAuthorizationHandler<MessageField>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageField resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException from the delegated check is caught and recorded as an
                // authorization failure.
                context.Fail();
            }
        }
    }
}
