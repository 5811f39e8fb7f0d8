/*
 * Finds the template that owns a template component, for authorization checks.
 * GetDataBaseParentDefinition reads the stored TemplateId by the entity's Id, while
 * GetParentDefinition uses the TemplateId on the entity passed in. Both hand the key to one
 * builder that wraps it as a TemplateDefinition parent.
 */
using System;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Playlist.Tag;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class TemplateComponentHandler : BaseAuthorizationHandler<TemplateComponent, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TemplateComponentHandler(TemplateComponent entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        /// <summary>
        /// Selects only Id and TemplateId into a fresh TemplateComponent. When no row matches the
        /// entity's Id, the result is null and no parent is built.
        /// </summary>
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            var component = await DbContext.TemplateComponents.Where(d => d.Id == Entity.Id).Select(d => new TemplateComponent
            {
                Id = d.Id,
                TemplateId = d.TemplateId
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (component == null)
            {
                return null;
            }
            return _GetParentDefinition(component);
        }

        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        /// <summary>
        /// The parent is a TemplateDefinition stub that carries only Id. For example, TemplateId 42
        /// gives ParentIdentifier 42 and Parent.Id 42.
        /// </summary>
        private ParentDefinition _GetParentDefinition(TemplateComponent template) => new ParentDefinition
        {
            ParentIdentifier = template.TemplateId,
            ParentType = typeof(TemplateDefinition),
            Parent = new TemplateDefinition
            {
                Id = template.TemplateId
            }
        };
        #endregion
    }
}
