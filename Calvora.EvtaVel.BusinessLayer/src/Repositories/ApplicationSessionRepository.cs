/*
 * Repository for ApplicationSession records that opts out of notifications. It reports as a
 * session's parents the Log rows that point at it through ApplicationSessionId. The Id query goes
 * to the base helper without being run, and the helper appends to the list this method returns.
 */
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
/// Implements the <see cref="IDataRepository{T,T1}"/> interface for accessing ApplicationSession
/// </summary>
public class ApplicationSessionRepository(IxraNix context, IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.Logging.ApplicationSession, Calvora.DAL.Entities.ApplicationSession>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    /// <summary>
    /// Turned off for sessions, as LogRepository also does.
    /// </summary>
    protected override bool SendNotification => false;

    public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var retVal = new List<TypeWithIdentifier>();

        // A deferred query of Log Ids for this session. Nothing runs against the database on this
        // line.
        var pIdentifiersQuery = _context.Logs.Where(l => l.ApplicationSessionId == (long)identifier).Select(l => l.Id);

        await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.Logging.Log>(pIdentifiersQuery, retVal).ConfigureAwait(false);
        return retVal;
    }
}
