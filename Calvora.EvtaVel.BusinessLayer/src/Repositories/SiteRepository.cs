/*
 * Site repository whose only addition is reporting a site's parent, which is the account group
 * named by the site's GroupAccountId; every other operation is inherited.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Products;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class SiteRepository(IxraNix context, IAuthorizationService authorizationService,
    Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider, AutoMapper.IMapper mapper, IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorRepository<Products.Site, DAL.Entities.Site>(context, authorizationService, repositoryProvider, mapper,
        updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    public override async Task<IList<Calvora.Common.DataHandler.TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        // The query is built here but not run, and it is passed unexecuted to the helper; the
        // identifier must be a boxed long.
        var accountGroupIdQuery = _context.Sites
                                            .Where(s => s.Id == (long)identifier)
                                            .Select(s => s.GroupAccountId);

        var result = new List<Calvora.Common.DataHandler.TypeWithIdentifier>();
        // The helper fills result in place, with long keys and the AccountGroup parent type, so
        // the list is returned only after the await completes.
        await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(accountGroupIdQuery, result, true).ConfigureAwait(false);

        return result;
    }

    #endregion Abstract Methods Implementation
}
