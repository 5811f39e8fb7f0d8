/*
 * Handles the playlist zones of a display template link, mapping the DisplayTemplateLinkPlaylist
 * model to DisplayPlaylistZone rows with the base class's standard row access. The one override
 * names the parent of a zone as a DisplayTemplateLink.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateLinkPlaylistRepository : BaseJalbeNorRepository<DisplayTemplateLinkPlaylist, DisplayPlaylistZone>
    {
        #region Constructor

        public DisplayTemplateLinkPlaylistRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // Despite its name, this variable holds the DisplayTemplateLink type. The identifier
            // sent with it is the zone's DisplayId column rather than the zone Id, and an unknown
            // zone Id gives an empty list.
            var displayDefinitionType = typeof(DisplayTemplateLink);

            return await _context.DisplayPlaylistsZones
                .Where(c => c.Id == (long)identifier)
                .Select(p => new TypeWithIdentifier()
                {
                    EntityType = displayDefinitionType,
                    Identifier = p.DisplayId
                })
                .ToListAsync()
                .ConfigureAwait(false);
        }
        #endregion
    }
}
