/*
 * Resolves the schedule that a schedule entry belongs to, so the entry is authorized through that
 * schedule. The stored entry can be read to get its ScheduleId, or the ScheduleId on the passed
 * entity can be used. Both routes feed one builder that describes a Schedule parent.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Schedule;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Authorization handler for the <see cref="ScheduleEntry"/> class 
    /// </summary>
    internal sealed class ScheduleEntryHandler : BaseAuthorizationHandler<ScheduleEntry, long>
    {
        /// <summary>
        /// Create a new instance of the <see cref="ScheduleEntryHandler"/> class.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="requirement"></param>
        /// <param name="context"></param>
        /// <param name="identity"></param>
        /// <param name="operation"></param>
        public ScheduleEntryHandler(ScheduleEntry entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and ScheduleId of the stored entry matching Entity.Id are projected.
            var schedule = await DbContext.ScheduleEntries.Where(d => d.Id == Entity.Id).Select(d => new ScheduleEntry
            {
                Id = d.Id,
                ScheduleId = d.ScheduleId
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // With no stored entry there is no schedule to point to, so null is returned.
            if (schedule == null)
            {
                return null;
            }

            return _GetParentDefinition(schedule);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // The entity's own ScheduleId is used with no database call.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(ScheduleEntry entry)
        {
            // The identifier and the stub's Id both come from ScheduleId, and the type is
            // Schedule. For example, ScheduleId 3 gives identifier 3 and a Schedule stub with Id
            // 3.
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = entry.ScheduleId,
                ParentType = typeof(EvtaVel.Data.Schedule.Schedule),
                Parent = new EvtaVel.Data.Schedule.Schedule
                {
                    Id = entry.ScheduleId
                }
            };
            return parentDefinition;
        }
    }
}
