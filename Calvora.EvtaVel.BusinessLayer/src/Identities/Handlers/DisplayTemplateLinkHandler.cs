/*
 * Authorizes a display template link through the display it belongs to, so that a
 * DisplayDefinition becomes the parent. The database path re-reads the link from
 * PlayerDisplayTemplates by id and takes its stored DisplayId. The entity path trusts the
 * DisplayId on the passed entity. Both paths share _GetParentDefinition.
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

internal sealed class DisplayTemplateLinkHandler: BaseAuthorizationHandler<DisplayTemplateLink, Int64>
    {
    public DisplayTemplateLinkHandler(DisplayTemplateLink entity,
                                      JalbeNorAuthorizationRequirement requirement,
                                      AuthorizationHandlerContext context,
                                      IdentityWithHandlers identity,
                                      Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // Only Id and DisplayId are loaded into a fresh DisplayTemplateLink. If no row matches,
        // the result is null.
        DisplayTemplateLink link = await DbContext.PlayerDisplayTemplates.Where(d => d.Id == Entity.Id)
                                                  .Select(d => new DisplayTemplateLink
                                                               {
                                                                   Id          = d.Id,
                                                                   DisplayId = d.DisplayId
                                                               }).FirstOrDefaultAsync().ConfigureAwait(false);
        // An unknown link id gives null instead of a parent.
        return link == null ? null : _GetParentDefinition(link);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// For example, a link with DisplayId 4 gives ParentIdentifier 4, ParentType DisplayDefinition
    /// and a stub Parent with Id 4.
    /// </summary>
    private ParentDefinition _GetParentDefinition(DisplayTemplateLink templateLink)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = templateLink.DisplayId,
                   ParentType       = typeof(DisplayDefinition),
                   Parent           = new DisplayDefinition() { Id = templateLink.DisplayId }
               };
        }
    }
