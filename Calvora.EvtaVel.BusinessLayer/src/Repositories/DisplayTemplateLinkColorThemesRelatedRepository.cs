/*
 * Loads every color theme row attached to one display template. It serves the related-repository
 * base, which relates a DisplayTemplateLink to a list of DisplayTemplateLinkColorTheme items
 * backed by PlayerDisplayTemplateColorTheme rows.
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
    public class DisplayTemplateLinkColorThemesRelatedRepository : BaseJalbeNorRelatedRepository<DisplayTemplateLink, List<DisplayTemplateLinkColorTheme>, DisplayTemplateLinkColorTheme, PlayerDisplayTemplateColorTheme>
    {
        public DisplayTemplateLinkColorThemesRelatedRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null
        ) : base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        protected override async Task<IEnumerable<PlayerDisplayTemplateColorTheme>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Filters on PlayerDisplayTemplateId, so the identifier must be a boxed long template
            // id. A template without themes yields an empty list.
            return await _context.PlayerDisplayTemplateColorThemes.Where(l => l.PlayerDisplayTemplateId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
