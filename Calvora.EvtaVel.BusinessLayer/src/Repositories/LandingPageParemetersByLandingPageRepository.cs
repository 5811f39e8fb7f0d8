/*
 * Fetches the LandingPageParameter rows of one landing page, matched on LandingPageId, for the
 * BaseJalbeNorRelatedRepository base. The base is keyed by the common LandingPage type and returns
 * a list of common parameters. LandingPageParameterRepository follows the same link in the other
 * direction.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.LandingPage;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class LandingPageParemetersByLandingPageRepository(IxraNix context,
    IAuthorizationService authorizationService,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : BaseJalbeNorRelatedRepository<Calvora.Common.LandingPage.LandingPage, List<Calvora.Common.LandingPage.LandingPageParameter>, Calvora.Common.LandingPage.LandingPageParameter, DAL.Entities.LandingPageParameter>(context, authorizationService, mapper, updateNotifierService, logger)
{
    protected async override Task<IEnumerable<DAL.Entities.LandingPageParameter>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // identifier must be a boxed long, and a page without parameters gives an empty list.
        return await _context.LandingPageParameters.Where(f => f.LandingPageId == (long)identifier).ToListAsync().ConfigureAwait(false);
    }
}
