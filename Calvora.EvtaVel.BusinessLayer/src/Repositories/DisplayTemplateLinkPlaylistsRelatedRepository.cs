/*
 * Supplies the playlist zones for the related-repository base, which links a DisplayTemplateLink
 * to a list of DisplayTemplateLinkPlaylist items backed by DisplayPlaylistZone rows.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateLinkPlaylistsRelatedRepository : BaseJalbeNorRelatedRepository<DisplayTemplateLink, List<DisplayTemplateLinkPlaylist>, DisplayTemplateLinkPlaylist, DisplayPlaylistZone>
    {
        public DisplayTemplateLinkPlaylistsRelatedRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null
        ) :
            base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        protected override async Task<IEnumerable<DisplayPlaylistZone>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Selects zones by DisplayId, so the identifier must be a boxed long that matches
            // DisplayPlaylistZone.DisplayId. When nothing matches, the result is an empty list.
            return await _context.DisplayPlaylistsZones.Where(pz => pz.DisplayId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
