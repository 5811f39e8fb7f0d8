/*
 * Repository for Log records that turns off notifications and reports no parents for any log.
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
/// Implements the <see cref="IDataRepository{T,T1}"/> interface for accessing Log
/// </summary>
public class LogRepository(IxraNix context, IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.Logging.Log, Calvora.DAL.Entities.Log>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    /// <summary>
    /// Turned off for logs, as ApplicationSessionRepository also does.
    /// </summary>
    protected override bool SendNotification => false;

    public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        // Returns a completed task holding an empty list, with no database query. The cast is
        // needed because Task<List<T>> does not convert to Task<IList<T>>.
        return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
    }
}
