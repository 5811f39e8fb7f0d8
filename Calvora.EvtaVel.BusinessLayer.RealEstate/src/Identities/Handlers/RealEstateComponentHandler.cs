/*
 * Resolves the parent of a real estate component for authorization checks. The parent is a display
 * template link whose id is the component's template link id. That id is read either from the
 * stored database row or from the entity in hand, and both paths build the parent the same way.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identities.Handlers;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Identities.Handlers
{
    internal class RealEstateComponentHandler(
        RealEstateComponent entity,
        JalbeNorAuthorizationRequirement requirement,
        AuthorizationHandlerContext context,
        IdentityWithHandlers identity,
        Operations? operation = null)
        : BaseAuthorizationHandler<RealEstateComponent, long>(entity, requirement, context, identity, operation)
    {
        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            // Only Id and the stored DisplayTemplateId are projected, so the parent reflects the
            // saved row rather than any value set on Entity in memory.
            var entity = await DbContext.RealEstateComponents.Where(d => d.Id == Entity.Id).Select(d => new RealEstateComponent()
            {
                Id = d.Id,
                TemplateLinkId = d.DisplayTemplateId,
            }).FirstOrDefaultAsync();

            // When no row has this Id, null is returned instead of a parent definition.
            return (entity is not null) ? this._GetParentDefinition(entity) : null;
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            // Uses the current Entity without a query and returns a completed task.
            return Task.FromResult<ParentDefinition?>(this._GetParentDefinition(this.Entity));
        }

        private ParentDefinition _GetParentDefinition(RealEstateComponent component)
        {
            var parent = new ParentDefinition()
            {
                ParentIdentifier = component.TemplateLinkId,
                ParentType = typeof(DisplayTemplateLink),
            };
            // The parent is a stub carrying only its Id; no other template link fields are loaded.
            parent.Parent = new DisplayTemplateLink() { Id = component.TemplateLinkId };
            return parent;
        }
    }
}
