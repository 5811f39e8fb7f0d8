/*
 * Resolves the data group that owns a template, for authorization checks. The parent key comes
 * either from the template row found by Id in the database or from the DataGroupId already on the
 * entity. A shared builder turns that key into a DataGroup parent.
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
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class TemplateDefinitionHandler : BaseAuthorizationHandler<TemplateDefinition, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TemplateDefinitionHandler(TemplateDefinition entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // DataGroupId is read through .Value, so the stored template is expected to have a
            // data group. If no row has the entity's Id, the method returns null.
            var template = await DbContext.Templates.Where(d => d.Id == Entity.Id).Select(d => new TemplateDefinition
            {
                Id = d.Id,
                DataGroupId = d.DataGroupId.Value
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (template == null)
            {
                return null;
            }
            return _GetParentDefinition(template);
        }

        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        /// <summary>
        /// ParentIdentifier and the DataGroup stub's Id hold the same value. For example,
        /// DataGroupId 7 gives 7 for both.
        /// </summary>
        private ParentDefinition _GetParentDefinition(TemplateDefinition template) => new ParentDefinition
        {
            ParentIdentifier = template.DataGroupId,
            ParentType = typeof(DataGroup),
            Parent = new DataGroup
            {
                Id = template.DataGroupId
            }
        };
        #endregion
    }
}
