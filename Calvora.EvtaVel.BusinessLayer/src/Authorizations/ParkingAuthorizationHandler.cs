/*
 * Authorizes a Parking resource by handing it, with context and requirement, to
 * requirement.Identity for the decision.
 */
using Calvora.EvtaVel.Data.Parkings;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class ParkingAuthorizationHandler : EvvavioBaseAuthorizationHandler<Parking>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Parking resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A null reference during the delegated check, such as a null Identity, fails the
                // context.
                context.Fail();
            }
        }
    }
}
