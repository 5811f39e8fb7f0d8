/*
 * Authorizes a motion detection component through the display template link it belongs to. The
 * stored row comes from MotionDetectionComponentConfigs, whose DisplayTemplateId column becomes
 * the component's TemplateLinkId; otherwise the component as given is used. Both paths share one
 * builder that turns the link id into the parent.
 */
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.MotionDetection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class MotionDetectionComponentHandler : BaseAuthorizationHandler<MotionDetectionComponent, long>
    {
        public MotionDetectionComponentHandler(
            MotionDetectionComponent entity,
            JalbeNorAuthorizationRequirement requirement,
            AuthorizationHandlerContext context,
            IdentityWithHandlers identity,
            Authorizations.Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and the template link id are projected.
            var component = await DbContext.MotionDetectionComponentConfigs
                .Where(d => d.Id == Entity.Id)
                .Select(d => new MotionDetectionComponent
                {
                    Id = d.Id,
                    TemplateLinkId = d.DisplayTemplateId
                })
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
            // No matching row gives null instead of a parent definition.
            return component == null ? null : _GetParentDefinition(component);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(MotionDetectionComponent component)
        {
            // The template link id becomes both the parent identifier and the Id of a
            // DisplayTemplateLink that carries nothing else.
            return new ParentDefinition
            {
                ParentIdentifier = component.TemplateLinkId,
                ParentType = typeof(DisplayTemplateLink),
                Parent = new DisplayTemplateLink
                {
                    Id = component.TemplateLinkId
                }
            };
        }
    }
}
