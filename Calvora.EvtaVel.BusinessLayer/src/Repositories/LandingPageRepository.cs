using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Calvora.Common.LandingPage;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

/// <summary>
/// Implements the <see cref="IDataRepository{T,T1}"/> interface for accessing LandingPage
/// </summary>
public class LandingPageRepository(IxraNix context, IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.LandingPage.LandingPage, Calvora.DAL.Entities.LandingPage>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    /// <summary>
    /// The parent is the owning EvvavioUser, read from UserId in a single query. An unknown page Id
    /// returns an empty list.
    /// </summary>
    public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        Type lType = typeof(EvvavioUser);
        var res = await _context.LandingPages.Where(c => c.Id == (long)identifier).
            Select(p => new TypeWithIdentifier() { EntityType = lType, Identifier = p.UserId }).ToListAsync().ConfigureAwait(false);

        return res;
    }

    /// <summary>
    /// Routes the base class queries through the shared query, so loaded pages carry their
    /// parameters.
    /// </summary>
    protected override IQueryable<DAL.Entities.LandingPage> GetQuery()
    {
        return GetQuery(_context);
    }

    /// <summary>
    /// Public and static so LandingPagesByEvvavioUserRepository can build the same query on its own
    /// context.
    /// </summary>
    public static IQueryable<DAL.Entities.LandingPage> GetQuery(DAL.Entities.IxraNix context)
    {
        var query = context.LandingPages.Include(p => p.LandingPageParameters);

        return query;
    }
}
