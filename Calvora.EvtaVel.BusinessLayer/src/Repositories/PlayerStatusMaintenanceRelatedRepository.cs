/*
 * Supplies the status maintenance rows of one player. The base related-repository class calls the
 * overridden _GetDatabaseEntitiesAsync with the player identifier and gets every
 * PlayerStatusMaintenance entity whose PlayerId matches, already loaded into a list by
 * ToListAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Calvora.DAL.Entities;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using PlayerStatusMaintenanceModel = Calvora.EvtaVel.Products.Player.PlayerStatusMaintenance;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerStatusMaintenanceRelatedRepository : BaseJalbeNorRelatedRepository<PlayerDefinition, List<PlayerStatusMaintenanceModel>, PlayerStatusMaintenanceModel, PlayerStatusMaintenance>
    {
        public PlayerStatusMaintenanceRelatedRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger) { }

        protected override async Task<IEnumerable<PlayerStatusMaintenance>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The unboxing cast needs identifier to be a boxed long; a boxed int or a string
            // throws InvalidCastException, and a player with no rows gives an empty list.
            return await _context.PlayerStatusMaintenances.Where(f => f.PlayerId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

}
