/*
 * Repository for player passwords that resolves each password to its owning player. Single loads
 * use Convert.ToInt64, which accepts any convertible identifier. Parent lookup uses a direct
 * (long) cast and therefore needs a boxed long, so the two paths accept different identifier
 * types.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbEntity = Calvora.DAL.Entities.PlayerPassword;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using PlayerPassword = Calvora.EvtaVel.Products.Player.PlayerPassword;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerPasswordRepository : BaseJalbeNorRepository<PlayerPassword, DbEntity>
    {
        #region Constructors
        public PlayerPasswordRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region public

        /// <summary>
        /// Returns null when no password has that Id.
        /// </summary>
        protected override async Task<DbEntity> _GetDatabaseEntityAsync(object identifier) => await _context.PlayerPasswords.FirstOrDefaultAsync(p => p.Id == Convert.ToInt64(identifier)).ConfigureAwait(false);

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parentTypeId = typeof(PlayerDefinition);
            // Reads the password's PlayerId from the database. Password 4 belonging to player 11
            // yields a single PlayerDefinition reference with identifier 11, and an unknown Id
            // yields an empty list.
            return await _context.PlayerPasswords.Where(c => c.Id == (long)identifier).Select(p => new TypeWithIdentifier()
            {
                EntityType = parentTypeId,
                Identifier = p.PlayerId
            }).ToListAsync().ConfigureAwait(false);
        }

        #endregion
    }
}
