/*
 * Stores player commands with soft deletion: deleting flags the row instead of removing it, and
 * every read here excludes rows whose Deleted flag is set. Single and batch loads add Id and
 * Deleted filters to the base GetQuery. Parent lookup reads PlayerCommands and projects PlayerId
 * into a PlayerDefinition reference. Identifiers are cast with (long), so a boxed int throws
 * InvalidCastException.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbEntity = Calvora.DAL.Entities.PlayerCommand;
using PlayerCommand = Calvora.EvtaVel.Products.Player.PlayerCommand;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerCommandRepository : BaseJalbeNorRepository<PlayerCommand, DbEntity>
    {
        #region Constructors
        public PlayerCommandRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region public overrides

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parentTypeId = typeof(PlayerDefinition);
            // Returns one entry for a live command and an empty list for a missing or soft-deleted
            // one.
            return await _context.PlayerCommands.Where(c => c.Id == (long)identifier && !c.Deleted).Select(p => new TypeWithIdentifier()
            {
                EntityType = parentTypeId,
                Identifier = p.PlayerId
            }).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The EF entry is forced to Unchanged before Deleted is set. With EF Core's default
        /// snapshot change tracking, the save then sees only the changed Deleted column and issues
        /// an UPDATE rather than a DELETE.
        /// </summary>
        protected override Task _DeleteAsync(IBaseEntity resource, DbEntity dbEntity)
        {
            resource.EntityState = Calvora.Common.EntityState.Unchanged;
            dbEntity.EntityState = Calvora.Common.EntityState.Deleted;
            _context.Entry<DbEntity>(dbEntity).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            dbEntity.Deleted = true;
            return Task.CompletedTask;
        }
        #endregion

        #region Protected

        protected override async Task<DbEntity> _GetDatabaseEntityAsync(object identifier)
        {
            var id = (long)identifier;
            return await GetQuery().FirstOrDefaultAsync(d => d.Id == id && d.Deleted == false).ConfigureAwait(false);
        }

        protected override async Task<IEnumerable<DbEntity>> _GetDatabaseEntitiesAsync(IEnumerable<object> identifiers)
        {
            // This projection is deferred. The Contains below translates to an SQL IN over these
            // ids, and an empty input returns an empty list.
            var ids = identifiers.Select(i => (long)i);
            return await GetQuery().Where(d => ids.Contains(d.Id) && d.Deleted == false).ToListAsync().ConfigureAwait(false);
        }
        #endregion
    }
}
