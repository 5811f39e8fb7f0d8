/*
 * Lists the parents of an EntityType: each Log whose SubjectEntityTypeId, each ApplicationSession
 * whose SourceEntityTypeId and each LogsEntityName whose EntityTypeId equals the given Id. Each Id
 * query goes through the same base helper, and all three append to one list. The results therefore
 * come in this order: logs, then sessions, then entity names.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

/// <summary>
/// Implements the <see cref="IDataRepository{T,TKey}"/> interface for accessing EntityType
/// </summary>
public class EntityTypeRepository(IxraNix context, IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.Logging.EntityType, Calvora.DAL.Entities.EntityType>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var retVal = new List<TypeWithIdentifier>();

        var logsQuery = _context.Logs.Where(l => l.SubjectEntityTypeId == (long)identifier).Select(l => l.Id);

        // All three calls pass false as the third argument, while the repositories with a single
        // call leave it at the helper's default.
        await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Logging.Log>(logsQuery, retVal, false).ConfigureAwait(false);

        var appSessionsQuery = _context.ApplicationSessions.Where(a => a.SourceEntityTypeId == (long)identifier).Select(a => a.Id);
        // These are awaited one after another because EF Core does not allow concurrent operations
        // on one DbContext.
        await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Logging.ApplicationSession>(appSessionsQuery, retVal, false).ConfigureAwait(false);

        var entityNamesQuery = _context.LogsEntityNames.Where(l => l.EntityTypeId == (long)identifier).Select(l => l.Id);
        await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Logging.LogsEntityName>(entityNamesQuery, retVal, false).ConfigureAwait(false);
        return retVal;
    }
}
