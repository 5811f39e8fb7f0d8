/*
 * Returns the player rows attached to one site as that site's related collection of player
 * definitions. Only the database fetch is defined here: it reuses
 * PlayerDefinitionRepository.GetQuery and adds a SiteId filter, while conversion is left to the
 * base class.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class SitePlayersRelatedRepository(IxraNix context, IAuthorizationService authorizationService, AutoMapper.IMapper mapper,
    IUpdateNotifierService? updateNotifierService = null, ILogger? logger = null) :
    BaseJalbeNorRelatedRepository<Products.Site, List<PlayerDefinition>, PlayerDefinition, DAL.Entities.Player>(context, authorizationService, mapper, updateNotifierService, logger)
{
    #region Abstract Methods Implementation

    protected override async Task<IEnumerable<DAL.Entities.Player>> _GetDatabaseEntitiesAsync(object identifier)
    {
        // The identifier must be a boxed long, and a site with no players gives an empty list.
        var query = PlayerDefinitionRepository.GetQuery(_context, true)
                                        .Where(f => f.SiteId == (long)identifier);

        return await query.ToListAsync().ConfigureAwait(false);
    }

    #endregion Abstract Methods Implementation
}
