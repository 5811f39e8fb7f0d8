/*
 * Authorizes access to a thresholds configuration owned by an account group. ValidateAsync first
 * asks the access graph about this configuration and returns that answer when it grants access or
 * says to stop. Otherwise the base validation runs, using a parent built either from the stored
 * row or from the entity as given.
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

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class ThresholdsConfigurationHandler : BaseAuthorizationHandler<ThresholdsConfiguration, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public ThresholdsConfigurationHandler(ThresholdsConfiguration entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        /// <summary>
        /// Projects only Id and GroupAccountId. If no row has the entity's Id, the result is null
        /// and no parent is built.
        /// </summary>
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            var entry = await DbContext.ThresholdsConfigurations.Where(d => d.Id == Entity.Id).Select(d => new ThresholdsConfiguration
            {
                Id = d.Id,
                AccountGroupId = d.GroupAccountId
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (entry == null)
            {
                return null;
            }
            return _GetParentDefinition(entry);
        }

        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        private ParentDefinition _GetParentDefinition(ThresholdsConfiguration entry) => new ParentDefinition
        {
            ParentIdentifier = entry.AccountGroupId,
            ParentType = typeof(AccountGroup),
            Parent = new AccountGroup
            {
                Id = entry.AccountGroupId
            }
        };

        /// <summary>
        /// The graph check runs before base.ValidateAsync, so a grant or stop from the graph skips
        /// the base check. For example, when Result and StopProcessing are both false, control
        /// falls through to the base check.
        /// </summary>
        public override Task<Boolean> ValidateAsync()
        {
            var perm = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(ThresholdsConfiguration), Operation);
            if (perm.StopProcessing || perm.Result)
            {
                return Task.FromResult(perm.Result);
            }
            return base.ValidateAsync();
        }
        #endregion
    }
}
