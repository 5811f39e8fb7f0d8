/*
 * Lists the template links of one display in ascending Position order. Rows come from the shared
 * DisplayTemplateLinkRepository query on this repository's context and are filtered to the
 * display's id. They are exposed as DisplayTemplateLink objects through the base related
 * repository.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Preview = Calvora.EvtaVel.Display.Preview;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateLinkRelatedRepository : BaseJalbeNorRelatedRepository<DisplayDefinition, List<DisplayTemplateLink>, DisplayTemplateLink, PlayerDisplayTemplate>
    {
        public DisplayTemplateLinkRelatedRepository(IxraNix context, IAuthorizationService authorizationService
            , IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        protected override async Task<IEnumerable<PlayerDisplayTemplate>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Ordering before filtering still becomes a single SQL query, so rows arrive sorted by
            // Position. Rows with equal Position have no defined order between them. The
            // identifier is unboxed as long.
            return await DisplayTemplateLinkRepository.GetQuery(this._context).OrderBy(e => e.Position)
                .Where(e => e.DisplayId == (long)identifier)
                .ToListAsync().ConfigureAwait(false);
        }
    }
}
