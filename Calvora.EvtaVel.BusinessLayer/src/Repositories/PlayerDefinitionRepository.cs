/*
 * Repository for players, stored as Player rows and exposed as PlayerDefinition. Its public static
 * query builder serves callers that hold only a context, and the instance GetQuery also uses it,
 * always including settings. Deletion is soft, and parent lookup links a player to its Site
 * through the nullable SiteId.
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
using DbEntity = Calvora.DAL.Entities.Player;
using Site = Calvora.EvtaVel.Products.Site;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerDefinitionRepository : BaseJalbeNorRepository<Products.Player.PlayerDefinition, DbEntity>
    {
        #region Constructors
        public PlayerDefinitionRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region public static
        /// <summary>
        /// PlayerStatusMaintenances is always eager-loaded. Passing includeSettings false skips
        /// PlayerUpgradeSchedule and IwatchPlayerConfig. Soft-deleted players are filtered out in
        /// either case.
        /// </summary>
        public static IQueryable<DbEntity> GetQuery(IxraNix context, bool includeSettings = true)
        {
            IQueryable<DbEntity> query = context.Players.Include(p=>p.PlayerStatusMaintenances);
            if (includeSettings)
            {
                query = query.Include(p => p.PlayerUpgradeSchedule).Include(p => p.IwatchPlayerConfig);
            }
            return query.Where(p => !p.Deleted);
        }
        #endregion

        #region public overrides

        protected override IQueryable<DbEntity> GetQuery() => GetQuery(_context, true);

        /// <summary>
        /// Reports PLAYER as the object type that the base uses for object permissions.
        /// </summary>
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.PLAYER;

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var result = new List<TypeWithIdentifier>();
            // Reads Players directly instead of GetQuery, so a soft-deleted player still resolves
            // its site. A player without a SiteId yields no row and therefore no parent.
            var siteIdQuery = _context.Players.Where(p => p.Id == (long)identifier && p.SiteId.HasValue).Select(p=> p.SiteId.Value);
            await this._GetParentsTypeWithIdentifierAsync<long, Site>(siteIdQuery, result, true).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The entry is marked Unchanged before the flags change, so change tracking turns the save
        /// into an update of Deleted and Active rather than a row delete.
        /// </summary>
        protected override Task _DeleteAsync(IBaseEntity resource, DbEntity dbEntity)
        {
            resource.EntityState = Calvora.Common.EntityState.Unchanged;
            dbEntity.EntityState = Calvora.Common.EntityState.Deleted;
            _context.Entry<DbEntity>(dbEntity).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            dbEntity.Deleted = true;
            dbEntity.Active = 0; //isActive
            return Task.CompletedTask;
        }
        #endregion
    }
}
