/*
 * Authorizes a ScheduleEntry by passing it, with the context and requirement, straight to
 * requirement.Identity, with no type lookup of the kind the schedule handler performs.
 */
using Calvora.EvtaVel.Data.Schedule;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class ScheduleEntryAuthorizationHandler : EvvavioBaseAuthorizationHandler<ScheduleEntry>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
            JalbeNorAuthorizationRequirement requirement, ScheduleEntry resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException during that call, such as one from a null Identity,
                // fails the context.
                context.Fail();
            }
        }
    }
}
