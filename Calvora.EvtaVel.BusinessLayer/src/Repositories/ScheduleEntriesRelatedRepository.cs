/*
 * Returns all schedule entries of one schedule as data-layer ScheduleEntry objects, so a
 * schedule's entries can be read as a related collection. _GetDatabaseEntitiesAsync starts from
 * ScheduleEntryRepository.GetQuery and filters on ScheduleId. GetAsync then converts each entity
 * with ScheduleEntryRepository.ParseScheduleEntry, which chooses between the directory type and
 * the plain entry type.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Threading;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ScheduleEntriesRelatedRepository(IxraNix context, IAuthorizationService authorizationService, AutoMapper.IMapper mapper, IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorRelatedRepository<EvtaVel.Data.Schedule.Schedule, List<EvtaVel.Data.Schedule.ScheduleEntry>, EvtaVel.Data.Schedule.ScheduleEntry, DAL.Entities.ScheduleEntry>(context, authorizationService, mapper, updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    public async override Task<IEnumerable<Calvora.Common.IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default)
    {
        // A schedule with no entries gives an empty list.
        var scheduleEntries = await _GetDatabaseEntitiesAsync(identifier).ConfigureAwait(false);
        var result = new List<EvtaVel.Data.Schedule.ScheduleEntry>();

        foreach (var scheduleEntry in scheduleEntries)
            result.Add(ScheduleEntryRepository.ParseScheduleEntry(scheduleEntry, _mapper));

        return result;
    }

    protected override async Task<IEnumerable<ScheduleEntry>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // GetQuery already loads the directory link, subjects, categories and occurrence statuses,
        // and ParseScheduleEntry needs the directory link loaded to pick the type; the identifier
        // must be a boxed long.
        var query = ScheduleEntryRepository.GetQuery(_context)
                                            .Where(f => f.ScheduleId == (long)identifier);

        return await query.Include(e => e.DirectoryScheduleEntry)
                            .Include(e => e.Subjects)
                            .Include(e => e.Categories)
                            .ToListAsync();
    }

    #endregion Abstract Methods Implementation
}
