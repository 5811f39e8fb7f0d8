/*
 * Authorization handler for directory components that reports the display template link owning
 * each component as its parent; validation is inherited unchanged. The stored path queries the
 * directory component configuration by id and maps the persisted DisplayTemplateId onto the
 * entity's TemplateLinkId. The in-memory path reads TemplateLinkId from the entity directly. Both
 * go through one helper, which returns a DisplayTemplateLink stub holding only that id.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Handler de autorización para <see cref="DirectoryComponent"/>.
    /// Resuelve la plantilla de visualización propietaria del componente.
    /// </summary>
    internal sealed class DirectoryComponentHandler : BaseAuthorizationHandler<DirectoryComponent, Int64>
    {
        public DirectoryComponentHandler(DirectoryComponent entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            // The stored column is DisplayTemplateId while the entity field is TemplateLinkId; the
            // projection copies one into the other so the helper sees the same value on both
            // paths.
            DirectoryComponent? component = await DbContext.DirectoryComponentConfig
                                                       .Where(d => d.Id == Entity.Id)
                                                       .Select(d => new DirectoryComponent()
                                                       {
                                                           Id = d.Id,
                                                           TemplateLinkId = d.DisplayTemplateId,
                                                       })
                                                       .FirstOrDefaultAsync()
                                                       .ConfigureAwait(false);
            // No configuration row has this id, so the stored path reports no parent.
            if (component == null)
            {
                return null;
            }

            return _GetParentDefinition(component);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            // Uses the TemplateLinkId already on the entity, which may differ from the stored
            // value if the component is being moved to another template.
            return Task.FromResult<ParentDefinition?>(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(DirectoryComponent component)
        {
            // Always returns a definition, with no null check on the link id, unlike
            // DataGroupHandler where a parent may be absent.
            return new ParentDefinition()
            {
                ParentIdentifier = component.TemplateLinkId,
                ParentType = typeof(DisplayTemplateLink),
                Parent = new DisplayTemplateLink()
                {
                    Id = component.TemplateLinkId
                }
            };

        }
    }
}
