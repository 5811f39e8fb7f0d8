/*
 * Authorizes a schedule by first settling its type, then delegating to requirement.Identity with
 * an object whose runtime type matches that type. For a saved schedule the type is read from the
 * Schedules set of requirement.Context, so the stored row decides the branch and a value set on
 * the incoming object does not. Player display on/off and player upgrade schedules are rebuilt as
 * their subtypes. All other types pass the original resource through.
 */
using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.Data.Schedule;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class ScheduleAuthorizationHandler : EvvavioBaseAuthorizationHandler<Calvora.EvtaVel.Data.Schedule.Schedule>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
            JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Schedule.Schedule resource)
        {
            try
            {
                var scheduleType = resource.EntityType;
                // Id 0 means the type on the incoming object is used as is. Otherwise the stored
                // EntityType is loaded; if no row has that Id, FirstOrDefaultAsync returns the
                // column type's default, which is then cast and matched like any other value.
                if (resource.Id != 0)
                {
                    scheduleType = (ScheduleTypes)await requirement.Context.Schedules
                        .Where(s => s.Id == resource.Id)
                        .Select(s => s.EntityType)
                        .FirstOrDefaultAsync().ConfigureAwait(false);
                }
                switch (scheduleType)
                {
                    case ScheduleTypes.PlayerDisplayOnOff:
                        // Builds a fresh PlayerDisplayOnOffSchedule carrying only Id and PlayerId.
                        // PlayerId is copied only if the resource already is that subtype,
                        // otherwise it is 0; for example, a base Schedule with Id 5 becomes Id 5,
                        // PlayerId 0.
                        await requirement.Identity.HandleRequirementAsync(context, requirement,
                            new PlayerDisplayOnOffSchedule
                            {
                                Id = resource.Id,
                                PlayerId = (resource as PlayerDisplayOnOffSchedule)?.PlayerId ?? 0
                            }).ConfigureAwait(false);
                        break;
                    case ScheduleTypes.PlayerUpgrade:
                        // Same rebuild for upgrade schedules: Id is kept, and PlayerId comes from
                        // the resource only when it is a PlayerUpgradeSchedule, else 0.
                        await requirement.Identity.HandleRequirementAsync(context, requirement,
                            new PlayerUpgradeSchedule
                            {
                                Id = resource.Id,
                                PlayerId = (resource as PlayerUpgradeSchedule)?.PlayerId ?? 0
                            }).ConfigureAwait(false);
                        break;
                    default:
                        // Unmatched types are checked against the resource exactly as received.
                        await requirement.Identity
                            .HandleRequirementAsync(context, requirement, resource)
                            .ConfigureAwait(false);
                        break;
                }
            }
            catch (NullReferenceException)
            {
                // A null resource fails at its first property access. A null requirement, Identity
                // or Context also throws here and fails the context.
                context.Fail();
            }
        }
    }
}
