/*
 * Fetches the LoginProvider rows that belong to one account group, matched on GroupAccountId, for
 * the BaseJalbeNorRelatedRepository base keyed by AccountGroup. LoginProviderRepository follows
 * the same column back to the group.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class LoginProviderByAccountGroupRepository(IxraNix context,
    IAuthorizationService authorizationService,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : BaseJalbeNorRelatedRepository<AccountGroup, List<Calvora.Common.LoginProvider>, Calvora.Common.LoginProvider, DAL.Entities.LoginProvider>(context, authorizationService, mapper, updateNotifierService, logger)
{
    protected async override Task<IEnumerable<DAL.Entities.LoginProvider>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // identifier must be a boxed long, and a group with no providers gives an empty list.
        return await _context.LoginProviders.Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
    }
}
