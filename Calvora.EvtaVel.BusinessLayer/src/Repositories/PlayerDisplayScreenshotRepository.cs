/*
 * Repository for player display screenshots mapped to PlayerDisplayScreenshot rows through the
 * base repository. Notifications are turned off and no parent entity is reported, so screenshots
 * are handled as standalone records.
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
using System.Threading.Tasks;
using DbEntity = Calvora.DAL.Entities.PlayerDisplayScreenshot;
using PlayerDisplayScreenshot = Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerDisplayScreenshotRepository : BaseJalbeNorRepository<PlayerDisplayScreenshot, DAL.Entities.PlayerDisplayScreenshot>
    {
        #region Constructors
        public PlayerDisplayScreenshotRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }
        #endregion

        #region public overrides

        /// <summary>
        /// Set to false, so any base behaviour conditioned on SendNotification is skipped for
        /// screenshots.
        /// </summary>
        protected override bool SendNotification => false;
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // Returns a completed empty list for every identifier without querying the database.
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
        }
        #endregion
    }
}
