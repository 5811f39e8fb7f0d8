/*
 * Loads every password row belonging to one player for BaseJalbeNorRelatedRepository, typed as a
 * List of PlayerPassword related to a PlayerDefinition, with the player's identifier as the key.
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
using DbEntity = Calvora.DAL.Entities.PlayerPassword;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using PlayerPassword = Calvora.EvtaVel.Products.Player.PlayerPassword;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerPasswordsRelatedRepository : BaseJalbeNorRelatedRepository<PlayerDefinition, List<PlayerPassword>, PlayerPassword, DbEntity>
    {
        #region Constructors
        public PlayerPasswordsRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region internal

        /// <summary>
        /// Matches are returned unordered and filtered only by PlayerId. A player with no passwords
        /// gives an empty list, and a boxed identifier that is not a long makes the cast throw.
        /// </summary>
        protected override async Task<IEnumerable<DbEntity>> _GetDatabaseEntitiesAsync(object identifier) => await _context.PlayerPasswords.Where(f => f.PlayerId == (long)identifier).ToListAsync().ConfigureAwait(false);

        #endregion
    }
}
