/*
 * Maps IwatchPlayerConfig rows to the product-level IwatchPlayerConfig model through
 * BaseJalbeNorRepository, overriding two members. A single row is loaded by an identifier
 * converted with Convert.ToInt64, so a boxed int, a long or a numeric string all work. Parent
 * resolution makes no database call: it reports a PlayerDefinition whose identifier is exactly the
 * one it was given.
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
using DbEntity = Calvora.DAL.Entities.IwatchPlayerConfig;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using IwatchPlayerConfig = Calvora.EvtaVel.Products.Player.IwatchPlayerConfig;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class IwatchPlayerConfigRepository : BaseJalbeNorRepository<IwatchPlayerConfig, DbEntity>
    {
        #region Constructors
        public IwatchPlayerConfigRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region public

        /// <summary>
        /// FirstOrDefaultAsync returns null instead of throwing when no row has the converted Id.
        /// </summary>
        protected override async Task<DbEntity> _GetDatabaseEntityAsync(object identifier) => await _context.IwatchPlayerConfig.FirstOrDefaultAsync(p => p.Id == Convert.ToInt64(identifier)).ConfigureAwait(false);

        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // The parent is always a single PlayerDefinition carrying the same identifier, so
            // config 7 is reported under player 7; nothing checks that such a player exists.
            var parentTypeId = typeof(PlayerDefinition);
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>()
            {
                new TypeWithIdentifier()
                {
                    EntityType = parentTypeId,
                    Identifier = identifier
                }
            });
        }

        #endregion
    }
}
