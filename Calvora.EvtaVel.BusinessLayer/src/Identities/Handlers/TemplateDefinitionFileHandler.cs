/*
 * Ties a template file entry to its template, for authorization checks. Unlike the other handlers,
 * this entity has no single Id. The database lookup matches on both FileId and TemplateId, while
 * the in-memory path reads TemplateId straight from the entity. One builder turns either result
 * into a TemplateDefinition parent.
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
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class TemplateDefinitionFileHandler : BaseAuthorizationHandler<TemplateDefinitionFile, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TemplateDefinitionFileHandler(TemplateDefinitionFile entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Both key parts must match, so a file linked to a different template is not found and
            // the method returns null.
            var file = await DbContext.TemplateFiles.Where(d => d.FileId == Entity.FileId && d.TemplateId == Entity.TemplateId).Select(d => new TemplateDefinitionFile
            {
                FileId = d.FileId,
                TemplateId = d.TemplateId
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (file == null)
            {
                return null;
            }
            return _GetParentDefinition(file);
        }

        /// <summary>
        /// No query runs here, so TemplateId must already be set on the supplied entity.
        /// </summary>
        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        private ParentDefinition _GetParentDefinition(TemplateDefinitionFile file) => new ParentDefinition
        {
            ParentIdentifier = file.TemplateId,
            ParentType = typeof(TemplateDefinition),
            Parent = new TemplateDefinition
            {
                Id = file.TemplateId
            }
        };
        #endregion
    }
}
