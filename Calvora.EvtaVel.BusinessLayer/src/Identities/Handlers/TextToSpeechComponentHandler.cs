/*
 * Resolves the display template link that owns a text-to-speech component, for authorization
 * checks. The key is read either from the stored component configuration, where it sits in
 * DisplayTemplateId, or from TemplateLinkId on the entity as supplied. Both feed one builder that
 * produces a DisplayTemplateLink parent.
 */
using System;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using Calvora.DAL.Entities;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Components;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class TextToSpeechComponentHandler : BaseAuthorizationHandler<TextToSpeechComponent, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TextToSpeechComponentHandler(TextToSpeechComponent entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // The DisplayTemplateId column is copied into TemplateLinkId, so both paths give the
            // builder the same field. If no row matches the Id, the method returns null.
            var component = await DbContext.TextToSpeechComponentConfigs.Where(d => d.Id == Entity.Id).Select(d => new TextToSpeechComponent
            {
                Id = d.Id,
                TemplateLinkId = d.DisplayTemplateId
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (component == null)
            {
                return null;
            }
            return _GetParentDefinition(component);
        }

        /// <summary>
        /// Skips the database and uses the TemplateLinkId on the given entity.
        /// </summary>
        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        private ParentDefinition _GetParentDefinition(TextToSpeechComponent component) => new ParentDefinition
        {
            ParentIdentifier = component.TemplateLinkId,
            ParentType = typeof(DisplayTemplateLink),
            Parent = new DisplayTemplateLink
            {
                Id = component.TemplateLinkId
            }
        };
        #endregion
    }
}
