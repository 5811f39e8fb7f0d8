/*
 * Authorizes a dynamic field definition through the template that declares it, so that a
 * TemplateDefinition becomes the parent. The database path looks the field up in
 * TemplateInputFields by id and uses its stored TemplateId. The entity path uses TemplateId from
 * the passed entity. Both build the result in _GetParentDefinition.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Threading.Tasks;

using Authorizations;

using Common;

using DAL.Entities;

using Template;

internal sealed class DynamicFieldDefinitionHandler: BaseAuthorizationHandler<DynamicFieldDefinition, Int64>
    {
    public DynamicFieldDefinitionHandler(DynamicFieldDefinition entity,
                                         JalbeNorAuthorizationRequirement requirement,
                                         AuthorizationHandlerContext context,
                                         IdentityWithHandlers identity,
                                         Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // The projection keeps only Id and TemplateId. If no row has this id, FirstOrDefaultAsync
        // yields null.
        DynamicFieldDefinition field = await DbContext.TemplateInputFields.Where(d => d.Id == Entity.Id)
                                                      .Select(d => new DynamicFieldDefinition
                                                                   {
                                                                       Id          = d.Id,
                                                                       TemplateId= d.TemplateId
                                                                   }).FirstOrDefaultAsync().ConfigureAwait(false);
        // An unknown field id gives null, with no parent definition.
        return field == null ? null : _GetParentDefinition(field);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// For example, a field with TemplateId 21 gives ParentIdentifier 21, ParentType
    /// TemplateDefinition and a stub Parent with Id 21.
    /// </summary>
    private ParentDefinition _GetParentDefinition(DynamicFieldDefinition field)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = field.TemplateId,
                   ParentType       = typeof(TemplateDefinition),
                   Parent           = new TemplateDefinition() { Id = field.TemplateId }
               };
        }
    }
