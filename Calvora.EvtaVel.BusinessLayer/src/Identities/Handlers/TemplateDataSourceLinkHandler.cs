/*
 * Ties a template data source link to its owning template, for authorization checks. The parent is
 * resolved either by a database lookup on the link's Id or from the TemplateId already on the
 * entity. Both routes go through a single builder, so the resulting parent definition has the same
 * form either way.
 */
using System;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Playlist.Tag;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using Calvora.DAL.Entities;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class TemplateDataSourceLinkHandler : BaseAuthorizationHandler<TemplateDataSourceLink, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TemplateDataSourceLinkHandler(TemplateDataSourceLink entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        /// <summary>
        /// Projects only Id and TemplateId. If no link has the entity's Id, the method returns null
        /// and builds no parent.
        /// </summary>
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            var link = await DbContext.TemplateDatasourceLink.Where(d => d.Id == Entity.Id).Select(d => new TemplateDataSourceLink
            {
                Id = d.Id,
                TemplateId = d.TemplateId
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (link == null)
            {
                return null;
            }
            return _GetParentDefinition(link);
        }

        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        /// <summary>
        /// Wraps TemplateId in a TemplateDefinition stub that holds just the Id, and uses the same
        /// value as ParentIdentifier.
        /// </summary>
        private ParentDefinition _GetParentDefinition(TemplateDataSourceLink link) => new ParentDefinition
        {
            ParentIdentifier = link.TemplateId,
            ParentType = typeof(TemplateDefinition),
            Parent = new TemplateDefinition
            {
                Id = link.TemplateId
            }
        };
        #endregion
    }
}
