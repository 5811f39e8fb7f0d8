/*
 * Reads schedule entries and maps each one to a DirectoryScheduleEntry when it is linked to a
 * directory row, or to a plain ScheduleEntry otherwise. The static GetQuery and ParseScheduleEntry
 * are shared with the schedule's related-entries repository, so both load the same navigations and
 * make the same type choice. The parent lookup reports the owning schedule.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Threading;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ScheduleEntryRepository(IxraNix context, IAuthorizationService authorizationService,
    Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider, AutoMapper.IMapper mapper, IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorNumericalRepository<Calvora.EvtaVel.Data.Schedule.ScheduleEntry, DAL.Entities.ScheduleEntry>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    public override async Task<Calvora.Common.IBaseEntity?> GetAsync(object identifier, CancellationToken cancellationToken = default)
    {
        // A missing entry returns null rather than throwing.
        var scheduleEntry = await _GetDatabaseEntityAsync(identifier).ConfigureAwait(false);

        if (scheduleEntry != null)
            return ParseScheduleEntry(scheduleEntry, _mapper);

        return null;
    }

    public override async Task<IEnumerable<Calvora.Common.IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
    {
        var result = new List<Calvora.EvtaVel.Data.Schedule.ScheduleEntry>();

        // Null results from ParseScheduleEntry are dropped, so the list can be shorter than the
        // identifiers.
        foreach (var scheduleEntry in await _GetDatabaseEntitiesAsync(identifiers).ConfigureAwait(false))
        {
            var parsedEntry = ParseScheduleEntry(scheduleEntry, _mapper);

            if (parsedEntry != null)
                result.Add(parsedEntry);
        }

        return result;
    }

    /// <summary>
    /// Delegates to the static builder so that this repository and its static callers share one set
    /// of includes.
    /// </summary>
    protected override IQueryable<ScheduleEntry> GetQuery()
    {
        return GetQuery(_context);
    }

    #endregion Abstract Methods Implementation

    #region Public/Internal Methods

    public static IQueryable<ScheduleEntry> GetQuery(IxraNix context)
    {
        // ParseScheduleEntry reads DirectoryScheduleEntry, so it depends on this Include to see
        // the directory link.
        var query = context.ScheduleEntries
                            .Include(s => s.DirectoryScheduleEntry)
                            .Include(e => e.Subjects)
                            .Include(e => e.Categories)
                            .Include(s => s.ScheduleEntriesOccurenceStatuses);

        return query;
    }

    public static EvtaVel.Data.Schedule.ScheduleEntry? ParseScheduleEntry(ScheduleEntry scheduleEntry, AutoMapper.IMapper mapper)
    {
        if (scheduleEntry == null)
            return null;

        EvtaVel.Data.Schedule.ScheduleEntry? result = null;

        // The directory type takes precedence: an entry with a linked directory row is mapped as
        // DirectoryScheduleEntry and held through its ScheduleEntry type.
        if (scheduleEntry.DirectoryScheduleEntry != null)
        {
            result = mapper.Map<DAL.Entities.ScheduleEntry, EvtaVel.Data.Schedule.DirectoryScheduleEntry>(scheduleEntry);
        }
        else
            result = mapper.Map<DAL.Entities.ScheduleEntry, Calvora.EvtaVel.Data.Schedule.ScheduleEntry>(scheduleEntry);


        return result;
    }

    #endregion Public/Internal Methods

    public override async Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var type = typeof(Calvora.EvtaVel.Data.Schedule.Schedule);

        // Gives one TypeWithIdentifier per row with the given Id, naming Schedule and that row's
        // ScheduleId, and an empty list for an unknown Id; the identifier must be a boxed long.
        var query = _context.ScheduleEntries
                .Where(c => c.Id == (long)identifier)
                .Select(p => new Calvora.Common.DataHandler.TypeWithIdentifier
                {
                    EntityType = type,
                    Identifier = p.ScheduleId
                });

        return await query.ToListAsync().ConfigureAwait(false);
    }
}
