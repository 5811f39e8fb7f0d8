/*
 * Provides the business operations for schedules, their entries and the status records of entry
 * occurrences. Each public method awaits an access check from the base class before it reaches a
 * repository, which the repository provider looks up by entity type. Deleting a schedule or an
 * entry first loads it through the matching Get method and hands that instance to the repository,
 * so a Read check runs after the Delete check. GetScheduleEntriesAsync also reads the schedule's
 * Timezone straight from the context, then optionally narrows the related entries with the static
 * RemoveExpired and FilterEntries helpers on Schedule, giving both that time zone.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Schedule;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ScheduleEntriesOccurrencesStatus = Calvora.EvtaVel.Data.Schedule.ScheduleEntriesOccurrencesStatus;
using ScheduleEntry = Calvora.EvtaVel.Data.Schedule.ScheduleEntry;

namespace Calvora.EvtaVel.BusinessLayer.Schedule
{
    public class ScheduleServices : EvvavioBaseServices
    {

        /// <summary>
        /// hierarchyServices is optional and passed to the base as given, so it may be null.
        /// </summary>
        public ScheduleServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, HierarchyServices hierarchyServices = null) : base(context, authorizationService, mapper, hierarchyServices, null, repositoryProvider)
        {
        }



        /// <summary>
        /// The id is checked as an AccountGroup, and validateAccess false skips that check. The as
        /// cast yields null if the related repository returns anything other than a schedule
        /// sequence.
        /// </summary>
        public async Task<IEnumerable<EvtaVel.Data.Schedule.Schedule>> GetSchedulesByAccountGroupAsync(long accountId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new AccountGroup() { Id = accountId }, Operations.Read);
            }
            var result = (await _repositoryProvider.GetRepositoryRelated(typeof(Calvora.Common.AccountGroup), typeof(List<EvtaVel.Data.Schedule.Schedule>)).
                GetAsync(accountId).
                ConfigureAwait(false))
                as IEnumerable<EvtaVel.Data.Schedule.Schedule>;

            return result;
        }



        public async Task<EvtaVel.Data.Schedule.Schedule> GetScheduleAsync(long scheduleId)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Schedule.Schedule() { Id = scheduleId }, Operations.Read);

            // The as cast applies to the awaited result, giving null when the repository returns
            // no Schedule.
            return await
                _repositoryProvider.
                GetRepository(typeof(EvtaVel.Data.Schedule.Schedule)).GetAsync(scheduleId)
                as EvtaVel.Data.Schedule.Schedule;
        }



        public async Task<DeleteResult> DeleteScheduleAsync(long scheduleId)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Schedule.Schedule() { Id = scheduleId }, Operations.Delete);

            // The entity is loaded before deletion, which also runs GetScheduleAsync's Read check,
            // so a caller needs both Delete and Read access.
            var res = await GetScheduleAsync(scheduleId);

            return await _repositoryProvider.
                GetRepository(typeof(EvtaVel.Data.Schedule.Schedule)).
                DeleteAsync(res).
                ConfigureAwait(false);
        }



        public async Task<ScheduleEntry> GetScheduleEntryAsync(long scheduleEntryId)
        {
            await CheckAccessToEntityAsync(new ScheduleEntry() { Id = scheduleEntryId }, Operations.Read);

            return await
                _repositoryProvider.
                GetRepository(typeof(ScheduleEntry)).GetAsync(scheduleEntryId)
                as ScheduleEntry;
        }



        public async Task<DeleteResult> DeleteScheduleEntryAsync(long scheduleEntryId)
        {
            await CheckAccessToEntityAsync(new ScheduleEntry() { Id = scheduleEntryId }, Operations.Delete);

            // This is the same load-then-delete sequence as for schedules, so both the Delete and
            // the Read check on the entry must pass.
            var res = await GetScheduleEntryAsync(scheduleEntryId);

            return await _repositoryProvider.
                GetRepository(typeof(ScheduleEntry)).
                DeleteAsync(res).
                ConfigureAwait(false);
        }



        public async Task<SaveResult> SaveScheduleAsync(EvtaVel.Data.Schedule.Schedule schedule, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(schedule, Operations.CreateOrUpdate);
            // Here the third argument is true, whereas the entry and scenario saves pass false.
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, true);

            return await _repositoryProvider.
                GetRepository(typeof(EvtaVel.Data.Schedule.Schedule)).PersistAsync(schedule, resourcesToDelete).
                ConfigureAwait(false);
        }



        public async Task<SaveResult> SaveScheduleEntryAsync(ScheduleEntry scheduleEntry, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(scheduleEntry, Operations.CreateOrUpdate);
            // resourcesToDelete may be null; each resource in it is checked for Delete before the
            // entry is persisted.
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false);

            return await _repositoryProvider.
                GetRepository(typeof(ScheduleEntry)).PersistAsync(scheduleEntry, resourcesToDelete).
                ConfigureAwait(false);
        }



        /// <summary>
        /// The entries are read through the repository related to Schedule, and the time zone comes
        /// from a separate query. Expired entries are removed first, so the date filter only sees
        /// the entries that remain.
        /// </summary>
        public async Task<IEnumerable<ScheduleEntry>> GetScheduleEntriesAsync(long scheduleId,
                                                                               bool filterExpired = false,
                                                                               DateTime? starDate = null,
                                                                               DateTime? endDate = null)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Schedule.Schedule() { Id = scheduleId }, Operations.Read);

            // FirstOrDefaultAsync gives the type's default when no schedule has this id, and that
            // value is still passed on to the filter helpers.
            var timezone = await _context
                .Schedules.Where(s => s.Id == scheduleId)
                .Select(s => s.Timezone)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            var res =
                (await _repositoryProvider.GetRepositoryRelated(typeof(EvtaVel.Data.Schedule.Schedule), typeof(List<ScheduleEntry>)).GetAsync(scheduleId)
                .ConfigureAwait(false))
                as IEnumerable<ScheduleEntry>;

            if (filterExpired)
            {
                res = EvtaVel.Data.Schedule.Schedule.RemoveExpired(res, timezone);
            }

            // The date range applies only when both bounds are given. For example, a starDate with
            // a null endDate returns the entries unfiltered by date.
            if (starDate.HasValue && endDate.HasValue)
            {
                res = EvtaVel.Data.Schedule.Schedule.FilterEntries(res, starDate.Value, endDate.Value, timezone);
            }

            return res;
        }



        public async Task<SaveResult> SaveEventStatusAsync(ScheduleEntriesOccurrencesStatus status)
        {
            // Access is checked as Update on the owning entry, identified by
            // status.ScheduleEntryId, rather than on the status record itself. The status is then
            // persisted with no resources to delete.
            await CheckAccessToEntityAsync(new ScheduleEntry() { Id = status.ScheduleEntryId }, Operations.Update);

            return await _repositoryProvider.
                GetRepository(typeof(ScheduleEntriesOccurrencesStatus)).
                PersistAsync(status).
                ConfigureAwait(false);
        }

    }
}
