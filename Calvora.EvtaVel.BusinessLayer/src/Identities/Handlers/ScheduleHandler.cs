/*
 * Resolves the owner of a schedule, and the owner depends on the schedule's kind. Directory
 * schedules belong to an account group, while display on/off and upgrade schedules belong to a
 * player. The database route first reads the stored EntityType, then queries the table for that
 * kind and projects just the owner id. The in-memory route instead chooses by the entity's runtime
 * type. Three private overloads build the parent, and the one that runs is fixed at compile time
 * by the argument's static type, so the derived schedules are cast before each call.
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
    /// Authorization handler for <see cref="Calvora.EvtaVel.Data.Schedule.Schedule"/> child classes
    /// </summary>
    internal sealed class ScheduleHandler : BaseAuthorizationHandler<Calvora.EvtaVel.Data.Schedule.Schedule, long>
    {
        /// <summary>
        /// Create a new instance of the <see cref="ScheduleHandler"/> class.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="requirement"></param>
        /// <param name="context"></param>
        /// <param name="identity"></param>
        /// <param name="operation"></param>
        public ScheduleHandler(Calvora.EvtaVel.Data.Schedule.Schedule entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            EvtaVel.Data.Schedule.Schedule schedule = null;
            // Reads only the EntityType column and casts it to ScheduleTypes. That stored kind,
            // not the runtime type of Entity, chooses which lookup below runs.
            ScheduleTypes type = (ScheduleTypes)await DbContext.Schedules.Where(d => d.Id == Entity.Id).Select(s => s.EntityType).FirstOrDefaultAsync().ConfigureAwait(false);

            switch (type)
            {
                // Directory schedules are owned by their account group. Rows with
                // no GroupAccountId are filtered out and yield null.
                case ScheduleTypes.Directory:
                    // GroupAccountId from the schedule row is copied into AccountGroupId, because
                    // that is the field the Schedule overload reads.
                    schedule = await DbContext.Schedules.Where(d => d.Id == Entity.Id && d.GroupAccountId != null).Select(d => new Calvora.EvtaVel.Data.Schedule.Schedule
                    {
                        Id = d.Id,
                        AccountGroupId = d.GroupAccountId.Value
                    }).FirstOrDefaultAsync().ConfigureAwait(false);

                    return schedule == null ? null : _GetParentDefinition(schedule);
                case ScheduleTypes.PlayerDisplayOnOff:
                    // Player display on/off schedules keep their player link in a separate table.
                    // That table is matched on its ScheduleId column, which is copied into Id.
                    schedule = await DbContext.PlayerDisplayOnOffSchedules.Where(d => d.ScheduleId == Entity.Id).Select(d => new PlayerDisplayOnOffSchedule
                    {
                        Id = d.ScheduleId,
                        PlayerId = d.PlayerId
                    }).FirstOrDefaultAsync().ConfigureAwait(false);

                    // The variable is typed as the base Schedule. Without the as cast, overload
                    // resolution would pick the account-group builder and read AccountGroupId. The
                    // cast routes it to the player builder, and it succeeds because the projection
                    // created a PlayerDisplayOnOffSchedule.
                    return schedule == null ? null : _GetParentDefinition(schedule as PlayerDisplayOnOffSchedule);
                case ScheduleTypes.PlayerUpgrade:
                    // Upgrade schedules follow the same pattern, using their own table keyed by
                    // ScheduleId.
                    schedule = await DbContext.PlayerUpgradeSchedules.Where(d => d.ScheduleId == Entity.Id).Select(d => new PlayerUpgradeSchedule
                    {
                        Id = d.ScheduleId,
                        PlayerId = d.PlayerId
                    }).FirstOrDefaultAsync().ConfigureAwait(false);

                    // The cast to PlayerUpgradeSchedule selects the player overload for the same
                    // reason as the display on/off case.
                    return schedule == null ? null : _GetParentDefinition(schedule as PlayerUpgradeSchedule);
                default:
                    // Any stored kind other than the three handled values gives no owner.
                    return null;
            }
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // Each derived type is checked and cast so that the player overload is chosen. An
            // entity of neither derived type falls through to the account-group builder.
            if (Entity is PlayerDisplayOnOffSchedule)
            {
                return Task.FromResult(_GetParentDefinition(Entity as PlayerDisplayOnOffSchedule));
            }
            if (Entity is PlayerUpgradeSchedule)
            {
                return Task.FromResult(_GetParentDefinition(Entity as PlayerUpgradeSchedule));
            }

            // Directory schedules, and any other Schedule that is not one of the two player kinds,
            // reach this line and are owned by their AccountGroupId.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// For AccountGroupId 5 the result has identifier 5, type AccountGroup, and an AccountGroup
        /// stub with Id 5.
        /// </summary>
        private ParentDefinition _GetParentDefinition(EvtaVel.Data.Schedule.Schedule schedule)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = schedule.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup
                {
                    Id = schedule.AccountGroupId
                }
            };
            return parentDefinition;
        }

        /// <summary>
        /// Takes the player from PlayerId. For PlayerId 12 it gives identifier 12, type
        /// PlayerDefinition, and a stub with Id 12.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlayerDisplayOnOffSchedule schedule)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = schedule.PlayerId,
                ParentType = typeof(EvtaVel.Products.Player.PlayerDefinition),
                Parent = new EvtaVel.Products.Player.PlayerDefinition
                {
                    Id = schedule.PlayerId
                }
            };
            return parentDefinition;
        }

        /// <summary>
        /// Produces the same shape of player parent as the display on/off overload, but takes an
        /// upgrade schedule so the casts above can select it.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlayerUpgradeSchedule schedule)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = schedule.PlayerId,
                ParentType = typeof(EvtaVel.Products.Player.PlayerDefinition),
                Parent = new EvtaVel.Products.Player.PlayerDefinition
                {
                    Id = schedule.PlayerId
                }
            };
            return parentDefinition;
        }
    }
}
