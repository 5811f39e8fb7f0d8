/*
 * Finds which display template link owns a dynamic field value, so that authorization of the value
 * can be decided through that link. The field value keeps only its own id and its link id. There
 * are two paths to the same parent definition. GetParentDefinition uses the entity as it was
 * passed in. GetDataBaseParentDefinition re-reads the stored row by id, so the stored link id
 * decides. Both paths end in _GetParentDefinition.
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

internal sealed class DisplayTemplateDynamicFieldHandler: BaseAuthorizationHandler<DisplayTemplateDynamicField, Int64>
    {
    public DisplayTemplateDynamicFieldHandler(DisplayTemplateDynamicField entity,
                                              JalbeNorAuthorizationRequirement requirement,
                                              AuthorizationHandlerContext context,
                                              IdentityWithHandlers identity,
                                              Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // The projection reads only Id and PlayerDisplayTemplateId, which are the columns the
        // parent needs. PlayerDisplayTemplateId is copied into DisplayTemplateLinkId. If no row
        // has this id, FirstOrDefaultAsync yields null.
        DisplayTemplateDynamicField result = await DbContext.PlayerDisplayTemplateDynamicInputValues.Where(d => d.Id == Entity.Id)
                                                            .Select(d => new DisplayTemplateDynamicField
                                                                         {
                                                                             Id                      = d.Id,
                                                                             DisplayTemplateLinkId = d.PlayerDisplayTemplateId
                                                                         })
                                                            .FirstOrDefaultAsync().ConfigureAwait(false);
        // A missing row gives null instead of a parent definition.
        return result == null ? null : _GetParentDefinition(result);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// The parent is a DisplayTemplateLink stub that carries only its Id. For example, a field with
    /// DisplayTemplateLinkId 12 gives ParentIdentifier 12 and a Parent whose Id is 12.
    /// </summary>
    private ParentDefinition _GetParentDefinition(DisplayTemplateDynamicField file)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = file.DisplayTemplateLinkId,
                   ParentType       = typeof(DisplayTemplateLink),
                   Parent           = new DisplayTemplateLink() { Id = file.DisplayTemplateLinkId }
               };
        }
    }
