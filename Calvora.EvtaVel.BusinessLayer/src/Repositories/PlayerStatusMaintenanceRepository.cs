/*
 * Repository for single PlayerStatusMaintenance records that reports which player owns a given
 * record, so that the record can be related to its parent PlayerDefinition. The entity and model
 * types are bound through the generic arguments; only the parent lookup is overridden.
 */
using Calvora.DAL.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.Products.Player;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using PlayerStatusMaintenanceModel = Calvora.EvtaVel.Products.Player.PlayerStatusMaintenance;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerStatusMaintenanceRepository : BaseJalbeNorRepository<PlayerStatusMaintenanceModel, Calvora.DAL.Entities.PlayerStatusMaintenance>
    {
        public PlayerStatusMaintenanceRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) { }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var entityType = typeof(PlayerDefinition);
            // Gives one entry per matching row: a known record id yields its PlayerId tagged with
            // the PlayerDefinition type, and an unknown id yields an empty list. The identifier
            // must be a boxed long.
            return await _context.PlayerStatusMaintenances
                .Where(c => c.Id == (long)identifier)
                .Select(p => new TypeWithIdentifier() { EntityType = entityType, Identifier = p.PlayerId })
                .ToListAsync().ConfigureAwait(false);
        }
    }
}
