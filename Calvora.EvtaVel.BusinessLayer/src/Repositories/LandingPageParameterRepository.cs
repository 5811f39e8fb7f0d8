/*
 * Repository for LandingPageParameter whose parent lookup skips the base helper. It projects
 * straight to TypeWithIdentifier, pairing the LandingPage type with the parameter's LandingPageId.
 */
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Calvora.Common.LandingPage;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

/// <summary>
/// Implements the <see cref="IDataRepository{T,T1}"/> interface for accessing LandingPageParameter
/// </summary>
public class LandingPageParameterRepository(IxraNix context, IAuthorizationService authorizationService,
    IRepositoryProvider repositoryProvider,
    IMapper mapper,
    IUpdateNotifierService updateNotifierService = default,
    ILogger logger = default) : BaseJalbeNorRepository<Calvora.Common.LandingPage.LandingPageParameter, Calvora.DAL.Entities.LandingPageParameter>(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
{
    public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        Type lType = typeof(Calvora.Common.LandingPage.LandingPage);
        // Each parameter row with this Id gives one entry, so an unknown Id returns an empty list.
        // For example, parameter 7 on page 3 gives one entry with Identifier 3.
        var res = await _context.LandingPageParameters.Where(c => c.Id == (long)identifier).
            Select(p => new TypeWithIdentifier() { EntityType = lType, Identifier = p.LandingPageId }).ToListAsync().ConfigureAwait(false);

        // The List from ToListAsync is returned as an IList reference, with no copy made.
        return res;
    }
}
