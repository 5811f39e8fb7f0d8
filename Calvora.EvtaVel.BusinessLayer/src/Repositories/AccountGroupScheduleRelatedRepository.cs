/*
 * Loads every schedule whose GroupAccountId equals a given account-group id and returns them as
 * data-layer Schedule objects, so an account group's schedules can be read as a related
 * collection. GetAsync gets the entities from _GetDatabaseEntitiesAsync, which builds on the
 * shared ScheduleRepository.GetQuery, then converts each row with
 * ScheduleRepository.ParseSchedule.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Schedule;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Threading;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class AccountGroupScheduleRelatedRepository(IxraNix context, IAuthorizationService authorizationService, AutoMapper.IMapper mapper, IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<EvtaVel.Data.Schedule.Schedule>, EvtaVel.Data.Schedule.Schedule, DAL.Entities.Schedule>(context, authorizationService, mapper, updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    public async override Task<IEnumerable<Calvora.Common.IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default)
    {
        // Entities are converted one at a time after loading, in the order the query returned
        // them; an id with no schedules yields an empty list.
        var schedules = await _GetDatabaseEntitiesAsync(identifier).ConfigureAwait(false);
        var result = new List<EvtaVel.Data.Schedule.Schedule>();

        foreach (var scheduleEntry in schedules)
            result.Add(ScheduleRepository.ParseSchedule(scheduleEntry, _mapper));

        return result;
    }

    protected override async Task<IEnumerable<Calvora.DAL.Entities.Schedule>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // The identifier must be a boxed long, because unboxing an identifier boxed as an int
        // throws InvalidCastException.
        var query = ScheduleRepository.GetQuery(_context)
                                            .Where(f => f.GroupAccountId == (long)identifier);

        return await query.ToListAsync().ConfigureAwait(false);
    }

    #endregion Abstract Methods Implementation
}
