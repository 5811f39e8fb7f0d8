/*
 * Maps PlayerAdvanceDetails rows to the product model through the base repository, turns
 * notifications off and reports the owning PlayerDefinition as parent. Parent resolution does no
 * database work. It reuses the details' identifier directly as the player's identifier, so the
 * code treats details and player as sharing a key.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using DbEntity = Calvora.DAL.Entities.PlayerAdvanceDetails;
using PlayerAdvanceDetail = Calvora.EvtaVel.Products.Player.PlayerAdvanceDetails;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerAdvanceDetailsRepository : BaseJalbeNorRepository<PlayerAdvanceDetail, DbEntity>
    {
        #region Constructors
        public PlayerAdvanceDetailsRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }
        #endregion

        #region public overrides

        /// <summary>
        /// Set to false, so any base behaviour conditioned on SendNotification is off for these
        /// details.
        /// </summary>
        protected override bool SendNotification => false;
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // Produces one PlayerDefinition parent with the identifier unchanged: details 15 map
            // to player 15. It does not check that the player exists.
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
