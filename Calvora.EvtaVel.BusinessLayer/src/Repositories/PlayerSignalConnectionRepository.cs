/*
 * Repository for single signal connections, stored in SignalConnections and exposed as
 * PlayerSignalConnection. It switches off two base behaviours through overridden flags. It
 * resolves each connection to its owning player by reading the row's PlayerId.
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
using DbEntity = Calvora.DAL.Entities.SignalConnection;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using PlayerSignalConnection = Calvora.EvtaVel.Products.Player.PlayerSignalConnection;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerSignalConnectionRepository : BaseJalbeNorRepository<PlayerSignalConnection, DbEntity>
    {
        #region Constructors
        public PlayerSignalConnectionRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }
        #endregion

        #region public overrides

        /// <summary>
        /// Set to false, so base logic conditioned on SendNotification is skipped for signal
        /// connections.
        /// </summary>
        protected override bool SendNotification => false;

        /// <summary>
        /// Set to false, so base logic conditioned on ValidateStateInDatabase does not run for
        /// these entities.
        /// </summary>
        protected override bool ValidateStateInDatabase => false;

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parentTypeId = typeof(PlayerDefinition);
            // Connection 20 with PlayerId 6 yields one PlayerDefinition reference with identifier
            // 6, and an unknown Id yields an empty list. The identifier must be a boxed long for
            // the cast.
            return await _context.SignalConnections.Where(s => s.Id == (long)identifier).Select(s => new TypeWithIdentifier()
            {
                EntityType = parentTypeId,
                Identifier = s.PlayerId
            }).ToListAsync().ConfigureAwait(false);
        }
        #endregion
    }
}
