/*
 * Loads the child sessions of one ApplicationSession, meaning the rows whose ParentSessionId
 * equals the given Id, for the BaseJalbeNorRelatedRepository base. The base is given the mapper
 * and the types that link the DAL entity to a list of common-layer ApplicationSession objects.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ApplicationSessionChildrenRepositoryRelatedRepository(IxraNix context,
    IAuthorizationService authorizationService,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : BaseJalbeNorRelatedRepository<Calvora.Common.Logging.ApplicationSession, List<Calvora.Common.Logging.ApplicationSession>, Calvora.Common.Logging.ApplicationSession, DAL.Entities.ApplicationSession>(context, authorizationService, mapper, updateNotifierService, logger)
{
    protected async override Task<IEnumerable<DAL.Entities.ApplicationSession>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // The identifier is unboxed with (long), so it must be a boxed long, and a boxed int
        // throws InvalidCastException. The filter runs in the database, and a session with no
        // children gives an empty list.
        return await _context.ApplicationSessions.Where(f => f.ParentSessionId == (long)identifier).ToListAsync().ConfigureAwait(false);
    }
}
