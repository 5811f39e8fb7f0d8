/*
 * Loads all signal connection rows for one player for BaseJalbeNorRelatedRepository, typed as a
 * List of PlayerSignalConnection related to a PlayerDefinition, with the player's identifier as
 * the key.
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
using DbEntity = Calvora.DAL.Entities.SignalConnection;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using PlayerSignalConnection = Calvora.EvtaVel.Products.Player.PlayerSignalConnection;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerSignalConnectionRelatedRepository : BaseJalbeNorRelatedRepository<PlayerDefinition, List<PlayerSignalConnection>, PlayerSignalConnection, DbEntity>
    {
        #region Constructors
        public PlayerSignalConnectionRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region internal

        /// <summary>
        /// Only PlayerId is filtered and no order is applied. A player with no connections gives an
        /// empty list, and an identifier that is not a boxed long makes the cast throw.
        /// </summary>
        protected override async Task<IEnumerable<DbEntity>> _GetDatabaseEntitiesAsync(object identifier) => await _context.SignalConnections.Where(s => s.PlayerId == (long)identifier).ToListAsync().ConfigureAwait(false);

        #endregion
    }
}
