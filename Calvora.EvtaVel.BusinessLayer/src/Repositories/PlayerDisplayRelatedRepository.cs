/*
 * Loads the displays attached to one player for BaseJalbeNorRelatedRepository. It builds on
 * DisplayDefinitionRepository's shared query so that the related DisplayDefinition list starts
 * from the same base query.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbEntity = Calvora.DAL.Entities.PlayerDisplay;
using DisplayDefinition = Calvora.EvtaVel.Display.DisplayDefinition;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerDisplayRelatedRepository : BaseJalbeNorRelatedRepository<PlayerDefinition, List<DisplayDefinition>, DisplayDefinition, DbEntity>
    {
        #region Constructors
        public PlayerDisplayRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region internal

        /// <summary>
        /// Adds a PlayerId match and an explicit !Deleted filter to the shared query. The
        /// identifier must be a boxed long or the cast throws. A player with no live displays gives
        /// an empty list.
        /// </summary>
        protected override async Task<IEnumerable<DbEntity>> _GetDatabaseEntitiesAsync(object identifier) => await DisplayDefinitionRepository.GetQuery( _context).Where(f => f.PlayerId == (long)identifier && !f.Deleted).ToListAsync().ConfigureAwait(false);
        #endregion
    }
}
