/*
 * Fetches the FontFamily rows owned by one account group, matched on GroupAccountId. It serves the
 * BaseJalbeNorRelatedRepository base, which is keyed by AccountGroup and returns common FontFamily
 * objects.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Fonts;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class FontsByAccountGroupRepositoryRelatedRepository(IxraNix context,
    IAuthorizationService authorizationService,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRelatedRepository<AccountGroup, List<Calvora.Common.Fonts.FontFamily>, Calvora.Common.Fonts.FontFamily, Calvora.DAL.Entities.FontFamily>(context, authorizationService, mapper, updateNotifierService, logger)
{
    protected async override Task<IEnumerable<DAL.Entities.FontFamily>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // ToListAsync loads the families in full. A group without fonts gives an empty list, and
        // an identifier that is not a boxed long fails the unboxing cast.
        return await _context.FontFamilies.Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
    }
}
