/*
 * Authorizes a ParkingUser by delegating to requirement.Identity with the same context and
 * requirement, and awaiting its decision without resuming on the captured context.
 */
using Calvora.EvtaVel.Data.Parkings;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class ParkingUserAuthorizationHandler : EvvavioBaseAuthorizationHandler<ParkingUser>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ParkingUser resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A null dereference anywhere in the delegated check, for example a null Identity,
                // fails the context.
                context.Fail();
            }
        }
    }
}
