/*
 * Reads schedules with their type-specific parts and turns each row into the matching schedule
 * subclass. Single reads and list reads both load rows through the shared include query and pass
 * them to ParseSchedule, which picks the AutoMapper target from the row's EntityType. Parent
 * lookup gathers the clips, directory components, account group and players that refer to a
 * schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Microsoft.AspNetCore.Authorization;
using AutoMapper;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System.Threading;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class ScheduleRepository : BaseJalbeNorNumericalRepository<EvtaVel.Data.Schedule.Schedule, DAL.Entities.Schedule>
	{
        public ScheduleRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        public override async Task<IBaseEntity> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            var element = await _GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
            // Returns null when the base lookup gives no row; otherwise it returns the mapped
            // subclass, typed as IBaseEntity.
            if (element != null)
            {
                return ParseSchedule(element, _mapper);
            }
            return null;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
        {
            List<EvtaVel.Data.Schedule.Schedule> schedules = new List<EvtaVel.Data.Schedule.Schedule>();
            var elements = await _GetDatabaseEntitiesAsync(identifiers).ConfigureAwait(false);
            foreach (var element in elements)
            {
                var schedule = ParseSchedule(element, _mapper);
                // Rows whose mapping gives null are left out, so the result can be shorter than
                // the identifier list.
                if (schedule != null)
                {
                    schedules.Add(schedule);
                }
            }
            return schedules;
        }

        protected override IQueryable<DAL.Entities.Schedule> GetQuery()
        {
            return GetQuery(_context);
        }

        /// <summary>
        /// Static so other code can load schedules with the same includes: the on/off display,
        /// player upgrade and directory parts, plus the directory schedule's resource and subject
        /// types.
        /// </summary>
        public static IQueryable<DAL.Entities.Schedule> GetQuery(IxraNix context)
        {
            return context.Schedules
                    .Include(s => s.PlayerDisplayOnOffSchedule)
                    .Include(s => s.PlayerUpgradeSchedule)
                    .Include(s => s.DirectorySchedule)
                    .Include(s => s.DirectorySchedule.ResourceTypes)
                    .Include(s => s.DirectorySchedule.SubjectTypes);
        }

        public static EvtaVel.Data.Schedule.Schedule ParseSchedule(DAL.Entities.Schedule schedule, IMapper mapper)
        {
            if (schedule == null)
            {
                return null;
            }
            EvtaVel.Data.Schedule.Schedule mappingGroup = null;
            // EntityType is converted to int and cast to ScheduleTypes, and a number with no named
            // member falls to the default branch. For example, a row typed Directory maps to
            // DirectorySchedule, while Unknown or an unnamed value maps to the base Schedule.
            ScheduleTypes entityType = (ScheduleTypes)Convert.ToInt32(schedule.EntityType);
            // RECAP ce switch permet de cast d'un type un objet pour qu'il soit convertit en bonne classe
            switch (entityType)
            {
                case ScheduleTypes.Directory:
                    mappingGroup = mapper.Map<DAL.Entities.Schedule, EvtaVel.Data.Schedule.DirectorySchedule>(schedule);
                    break;
                case ScheduleTypes.PlayerDisplayOnOff:
                    mappingGroup = mapper.Map<DAL.Entities.Schedule, EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule>(schedule);
                    break;
                case ScheduleTypes.PlayerUpgrade:
                    mappingGroup = mapper.Map<DAL.Entities.Schedule, EvtaVel.Data.Schedule.PlayerUpgradeSchedule>(schedule);
                    break;
                case ScheduleTypes.Unknown:
                default:
                    mappingGroup = mapper.Map<DAL.Entities.Schedule, EvtaVel.Data.Schedule.Schedule>(schedule);
                    break;
            }
            return mappingGroup;
        }

		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
			// Each query below is handed to the base helper along with this shared list, which is
			// returned at the end. The identifier must be a boxed long for the casts to succeed.
			var parents = new List<TypeWithIdentifier>();   

			// Clips are found through the ScheduleClips link table by their playlist element id.
			var clipQuery = _context.ScheduleClips.Where(p => p.ScheduleId == (long)identifier).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(clipQuery, parents).ConfigureAwait(false);

            var componentQuery = _context.DirectoryComponentConfig.Where(p => p.ScheduleId == (long)identifier).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, DirectoryComponent>(componentQuery, parents).ConfigureAwait(false);

            // Only rows with a non-null GroupAccountId are selected, so a schedule without an
            // account group contributes no group parent.
            var groupQuery = _context.Schedules.Where(p => p.Id == (long)identifier && p.GroupAccountId != null).Select(p => p.GroupAccountId.Value);
            await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(groupQuery, parents, true).ConfigureAwait(false);

            // Player upgrade links and display on/off links both yield player ids under
            // PlayerDefinition, so one player can be reached through either query.
            var playerUpgradeQuery = _context.PlayerUpgradeSchedules.Where(p => p.ScheduleId == (long)identifier).Select(p => p.PlayerId);
            await _GetParentsTypeWithIdentifierAsync<long, PlayerDefinition>(playerUpgradeQuery, parents, true).ConfigureAwait(false);

            var playerDisplayOnOffQuery = _context.PlayerDisplayOnOffSchedules.Where(p => p.ScheduleId == (long)identifier).Select(p => p.PlayerId);
            await _GetParentsTypeWithIdentifierAsync<long, PlayerDefinition>(playerDisplayOnOffQuery, parents, true).ConfigureAwait(false);

            return parents;
        }
    }
}
