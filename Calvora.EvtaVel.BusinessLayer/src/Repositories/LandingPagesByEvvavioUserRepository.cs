/*
 * Fetches the landing pages owned by one EvvavioUser, matched on UserId, for the
 * BaseJalbeNorRelatedRepository base.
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

public class LandingPagesByEvvavioUserRepository(IxraNix context,
    IAuthorizationService authorizationService,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
        ILogger logger = default) : BaseJalbeNorRelatedRepository<EvvavioUser, List<Calvora.Common.LandingPage.LandingPage>, Calvora.Common.LandingPage.LandingPage, Calvora.DAL.Entities.LandingPage>(context, authorizationService, mapper, updateNotifierService, logger)
{
    protected async override Task<IEnumerable<DAL.Entities.LandingPage>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // Starting from LandingPageRepository.GetQuery means each page arrives with its
        // LandingPageParameters included, the same shape LandingPageRepository loads. A plain
        // LandingPages query would lack that Include. A user with no pages gives an empty list.
        return await LandingPageRepository.GetQuery(_context).Where(f => f.UserId == (long)identifier).ToListAsync().ConfigureAwait(false);
    }
}
