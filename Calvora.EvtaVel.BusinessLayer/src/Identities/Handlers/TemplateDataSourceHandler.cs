/*
 * Authorizes access to a template data source whose parent is an account group. ValidateAsync
 * first asks the access graph about this exact data source. Only when that answer neither grants
 * access nor says to stop does it fall back to the base check. The parent used by the base check
 * comes either from the database row or from the entity as supplied, and both are built by the
 * same helper.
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
    internal sealed class TemplateDataSourceHandler : BaseAuthorizationHandler<TemplateDataSource, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TemplateDataSourceHandler(TemplateDataSource entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        /// <summary>
        /// Reads GroupAccountId.Value, so the stored row is expected to have a group account id. A
        /// missing row gives null.
        /// </summary>
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            var dataSource = await DbContext.TemplateDatasources.Where(d => d.Id == Entity.Id).Select(d => new TemplateDataSource
            {
                Id = d.Id,
                AccountGroupId = d.GroupAccountId.Value
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (dataSource == null)
            {
                return null;
            }
            return _GetParentDefinition(dataSource);
        }

        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        private ParentDefinition _GetParentDefinition(TemplateDataSource dataSource) => new ParentDefinition
        {
            ParentIdentifier = dataSource.AccountGroupId,
            ParentType = typeof(AccountGroup),
            Parent = new AccountGroup
            {
                Id = dataSource.AccountGroupId
            }
        };

        /// <summary>
        /// If perm.Result is true, access is granted without the base check. If StopProcessing is
        /// true and Result is false, access is denied at once. If both are false, the decision
        /// passes to base.ValidateAsync.
        /// </summary>
        public override Task<Boolean> ValidateAsync()
        {
            var perm = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(TemplateDataSource), Operation);
            if (perm.StopProcessing || perm.Result)
            {
                return Task.FromResult(perm.Result);
            }
            return base.ValidateAsync();
        }
        #endregion
    }
}
