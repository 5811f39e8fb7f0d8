/*
 * Finds the parent display template link of a color theme assignment for authorization. In this
 * lookup the assignment has no id of its own; the pair of template link id and color theme id
 * identifies the row. The database path checks that this pair is stored. The entity path takes the
 * link id as given. Both then build the parent through _GetParentDefinition.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Threading.Tasks;

using Authorizations;

using Common;

using Calvora.EvtaVel.Display;

using DAL.Entities;

internal sealed class DisplayTemplateLinkColorThemeHandler: BaseAuthorizationHandler<DisplayTemplateLinkColorTheme, Int64>
    {
    public DisplayTemplateLinkColorThemeHandler(DisplayTemplateLinkColorTheme entity,
                                                JalbeNorAuthorizationRequirement requirement,
                                                AuthorizationHandlerContext context,
                                                IdentityWithHandlers identity,
                                                Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // The filter matches on both key parts, so a row passes only if its
        // PlayerDisplayTemplateId and ColorThemeId both equal the entity's values. A link id that
        // is right paired with an unassigned theme finds nothing and gives null.
        DisplayTemplateLinkColorTheme result = await DbContext.PlayerDisplayTemplateColorThemes.Where(d => d.PlayerDisplayTemplateId == Entity.DisplayTemplateLinkId && d.ColorThemeId == Entity.ColorThemeId)
                                                              .Select(d => new DisplayTemplateLinkColorTheme
                                                                           {
                                                                               ColorThemeId            = d.ColorThemeId,
                                                                               DisplayTemplateLinkId = d.PlayerDisplayTemplateId
                                                                           })
                                                              .FirstOrDefaultAsync().ConfigureAwait(false);
        // If the pair is not stored, the result is null rather than a parent definition.
        return result == null ? null : _GetParentDefinition(result);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// Only the link id goes into the parent; ColorThemeId has no effect on it. For example, link 7
    /// with theme 3 gives ParentIdentifier 7 and a DisplayTemplateLink stub with Id 7.
    /// </summary>
    private ParentDefinition _GetParentDefinition(DisplayTemplateLinkColorTheme link)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = link.DisplayTemplateLinkId,
                   ParentType       = typeof(DisplayTemplateLink),
                   Parent           = new DisplayTemplateLink() { Id = link.DisplayTemplateLinkId }
               };
        }
    }
