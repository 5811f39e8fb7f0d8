/*
 * Adds only the parent lookup to the inherited repository for single occurrence statuses,
 * reporting as parent the schedule entry that the status row points to.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ScheduleEntriesOccurrencesStatusRepository(IxraNix context, IAuthorizationService authorizationService,
    Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider, AutoMapper.IMapper mapper, IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorRepository<Calvora.EvtaVel.Data.Schedule.ScheduleEntriesOccurrencesStatus, DAL.Entities.ScheduleEntriesOccurrencesStatus>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    public override async Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        // The parent type is the same for every row, and only the identifier comes from the
        // database.
        var type = typeof(Calvora.EvtaVel.Data.Schedule.ScheduleEntry);

        // Yields one TypeWithIdentifier per row with the given Id, so status 42 with
        // ScheduleEntryId 7 gives (ScheduleEntry, 7), and an unknown Id gives an empty list; the
        // identifier must be a boxed long.
        var query = _context.ScheduleEntriesOccurrencesStatuses
                                .Where(c => c.Id == (long)identifier)
                                .Select(p => new Calvora.Common.DataHandler.TypeWithIdentifier
                                {
                                    EntityType = type,
                                    Identifier = p.ScheduleEntryId
                                });

        return await query.ToListAsync().ConfigureAwait(false);
    }
    #endregion Abstract Methods Implementation
}
