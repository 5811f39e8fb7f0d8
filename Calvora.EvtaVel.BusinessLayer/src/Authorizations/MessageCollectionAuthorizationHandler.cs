/*
 * Authorizes a MessageCollection by passing it, along with the context and requirement, to
 * requirement.Identity for the actual decision.
 */
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class MessageCollectionAuthorizationHandler : EvvavioBaseAuthorizationHandler<MessageCollection>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageCollection resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Null requirement, Identity or a null dereference inside the check all end here
                // as a failed context.
                context.Fail();
            }
        }
    }
}
