/*
 * Holds two authorization handlers. ExternalDataComponentHandler resolves a component's parent as
 * a display template link. The database path re-reads the component's config from
 * ExternalDataComponentConfigs by id and takes its stored DisplayTemplateId. The entity path uses
 * TemplateLinkId from the passed entity. ExternalDataSettingsHandler derives from
 * BaseNoParentHandler and only forwards its constructor arguments, so all of its behaviour comes
 * from that base.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Threading.Tasks;

using Authorizations;

using Common;

using Calvora.EvtaVel.Components;

using Calvora.EvtaVel.Data;

using Calvora.EvtaVel.Display;

using DAL.Entities;

internal sealed class ExternalDataComponentHandler: BaseAuthorizationHandler<ExternalDataComponent, Int64>
    {
    public ExternalDataComponentHandler(ExternalDataComponent entity,
                                        JalbeNorAuthorizationRequirement requirement,
                                        AuthorizationHandlerContext context,
                                        IdentityWithHandlers identity,
                                        Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // DisplayTemplateId is copied into TemplateLinkId, which is the property
        // _GetParentDefinition reads. Only Id and that column are loaded.
        ExternalDataComponent component = await DbContext.ExternalDataComponentConfigs.Where(d => d.Id == Entity.Id)
                                                         .Select(d => new ExternalDataComponent
                                                                      {
                                                                          Id                 = d.Id,
                                                                          TemplateLinkId = d.DisplayTemplateId
                                                                      }).FirstOrDefaultAsync().ConfigureAwait(false);
        // A missing config row gives null instead of a parent.
        return component == null ? null : _GetParentDefinition(component);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// For example, TemplateLinkId 15 gives ParentIdentifier 15 and a DisplayTemplateLink stub with
    /// Id 15.
    /// </summary>
    private ParentDefinition _GetParentDefinition(ExternalDataComponent component)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = component.TemplateLinkId,
                   ParentType       = typeof(DisplayTemplateLink),
                   Parent           = new DisplayTemplateLink() { Id = component.TemplateLinkId }
               };
        }
    }
    
    /// <summary>
    /// Adds no parent lookup or validation of its own; it passes the entity, requirement, context,
    /// identity and optional operation unchanged to BaseNoParentHandler.
    /// </summary>
    internal sealed class ExternalDataSettingsHandler: BaseNoParentHandler<ExternalDataSettings, Int64>
        {
        public ExternalDataSettingsHandler(ExternalDataSettings entity,
                                           JalbeNorAuthorizationRequirement requirement,
                                           AuthorizationHandlerContext context,
                                           IdentityWithHandlers identity,
                                           Operations? operation = null)
            : base(entity, requirement, context, identity, operation)
            {
            }
        }
