/*
 * Authorizes a ParkingEntry by forwarding it, along with the context and requirement, to the
 * requirement's Identity object.
 */
using Calvora.EvtaVel.Data.Parkings;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class ParkingEntryAuthorizationHandler : EvvavioBaseAuthorizationHandler<ParkingEntry>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ParkingEntry resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Any NullReferenceException thrown while delegating is converted into a failed
                // authorization context.
                context.Fail();
            }
        }
    }
}
