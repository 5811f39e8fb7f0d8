/*
 * Handles links between a display template and a color theme, which are stored as
 * PlayerDisplayTemplateColorTheme rows. Deletion finds the row by its two foreign keys before
 * handing it to the base delete. The parent lookup parses the template id from a composite string
 * and does not query the database.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayTemplateLinkColorThemeRepository : BaseJalbeNorRepository<DisplayTemplateLinkColorTheme, PlayerDisplayTemplateColorTheme>
    {
        public DisplayTemplateLinkColorThemeRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null
) :
            base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        public override async Task<DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {

            // A resource of any other type throws InvalidCastException. When no row exists for
            // this template and theme pair, databaseEntity is passed on as null.
            DisplayTemplateLinkColorTheme link = (DisplayTemplateLinkColorTheme)resource;
            PlayerDisplayTemplateColorTheme databaseEntity = await _context.PlayerDisplayTemplateColorThemes.FirstOrDefaultAsync(t =>
                t.ColorThemeId == link.ColorThemeId && t.PlayerDisplayTemplateId == link.DisplayTemplateLinkId).ConfigureAwait(false);
            return await _DeleteAsync(resource, databaseEntity, saveChanges).ConfigureAwait(false);

        }

        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // For "12_5" the split gives ["12","5"], and only 12 is parsed as the
            // DisplayTemplateLink id. A non-string identifier makes the as-cast yield null, so
            // Split throws. A non-numeric first segment makes long.Parse throw.
            string[] identifierSplit = (identifier as string).Split('_');
            var type = typeof(DisplayTemplateLink);
            IList<TypeWithIdentifier> typeWithIdentifiers = new List<TypeWithIdentifier>() { new TypeWithIdentifier() { EntityType = type, Identifier = long.Parse(identifierSplit[0]) } };
            return Task.FromResult(typeWithIdentifiers);
        }
    }
}
