/*
 * Returns the occurrence-status rows that belong to one schedule entry, exposed as that entry's
 * related collection. Only the database fetch is defined here, and GetAsync and the mapping to the
 * data-layer type come from the base class.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ScheduleEntriesOccurrencesStatusRelatedRepository(IxraNix context, IAuthorizationService authorizationService, AutoMapper.IMapper mapper, IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorRelatedRepository<EvtaVel.Data.Schedule.ScheduleEntry, List<EvtaVel.Data.Schedule.ScheduleEntriesOccurrencesStatus>, EvtaVel.Data.Schedule.ScheduleEntriesOccurrencesStatus, DAL.Entities.ScheduleEntriesOccurrencesStatus>(context, authorizationService, mapper, updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    protected override async Task<IEnumerable<DAL.Entities.ScheduleEntriesOccurrencesStatus>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // Reads the status table directly, with no includes, filtered on ScheduleEntryId; the
        // identifier must be a boxed long or the unboxing cast throws.
        var query = _context.ScheduleEntriesOccurrencesStatuses
                                            .Where(f => f.ScheduleEntryId == (long)identifier);

        return await query.ToListAsync().ConfigureAwait(false);
    }

    #endregion Abstract Methods Implementation
}
