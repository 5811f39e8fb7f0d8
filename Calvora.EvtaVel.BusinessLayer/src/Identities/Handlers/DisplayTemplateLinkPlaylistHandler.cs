/*
 * Resolves the parent of a playlist zone assignment as a display template link for authorization.
 * The database path reads the row from DisplayPlaylistsZones by id and copies its stored DisplayId
 * column into DisplayLinkId. The entity path uses DisplayLinkId from the passed entity. Either
 * way, DisplayLinkId becomes the id of the DisplayTemplateLink parent.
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

internal sealed class DisplayTemplateLinkPlaylistHandler: BaseAuthorizationHandler<DisplayTemplateLinkPlaylist, Int64>
    {
    public DisplayTemplateLinkPlaylistHandler(DisplayTemplateLinkPlaylist entity,
                                              JalbeNorAuthorizationRequirement requirement,
                                              AuthorizationHandlerContext context,
                                              IdentityWithHandlers identity,
                                              Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // The stored DisplayId is projected into DisplayLinkId, which is the property
        // _GetParentDefinition reads. Only Id and that column are loaded. If no row matches, the
        // result is null.
        DisplayTemplateLinkPlaylist result = await DbContext.DisplayPlaylistsZones.Where(d => d.Id == Entity.Id)
                                                            .Select(d => new DisplayTemplateLinkPlaylist
                                                                         {
                                                                             Id              = d.Id,
                                                                             DisplayLinkId = d.DisplayId
                                                                         }).FirstOrDefaultAsync().ConfigureAwait(false);
        // If the row is missing, null is returned and no parent is built.
        return result == null ? null : _GetParentDefinition(result);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// For example, DisplayLinkId 9 gives ParentIdentifier 9 and a DisplayTemplateLink stub with Id
    /// 9, with the type set to DisplayTemplateLink.
    /// </summary>
    private ParentDefinition _GetParentDefinition(DisplayTemplateLinkPlaylist link)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = link.DisplayLinkId,
                   ParentType       = typeof(DisplayTemplateLink),
                   Parent           = new DisplayTemplateLink() { Id = link.DisplayLinkId }
               };
        }
    }
