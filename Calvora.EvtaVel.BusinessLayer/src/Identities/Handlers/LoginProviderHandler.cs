/*
 * Authorizes login providers, each owned by an account group. ValidateAsync consults the access
 * graph for this provider first and defers to the base handler only when the graph neither decides
 * nor grants. Parent resolution reads the stored group id or uses Entity as passed, and both paths
 * produce an AccountGroup stub.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;
using Calvora.Common.Fonts;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class LoginProviderHandler : BaseAuthorizationHandler<LoginProvider, long>
    {
        public LoginProviderHandler(LoginProvider entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and the stored group id, so Entity.AccountGroupId is ignored on
            // this path; when no row matches, this returns null.
            var result = await DbContext.LoginProviders.Where(d => d.Id == Entity.Id)
                .Select(d => new LoginProvider()
                {
                    Id = d.Id,
                    AccountGroupId = d.GroupAccountId
                })
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (result == null)
                return null!;
            return await _GetParentDefinition(result).ConfigureAwait(false);
        }

        protected async override Task<ParentDefinition> GetParentDefinition()
        {
            return await _GetParentDefinition(Entity).ConfigureAwait(false);
        }
        /// <summary>
        /// The parent identifier and the stub's Id both take AccountGroupId.
        /// </summary>
        Task<ParentDefinition> _GetParentDefinition(LoginProvider entry)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = entry.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup()
                {
                    Id = entry.AccountGroupId
                }

            });
        }
        /// <summary>
        /// For example, a graph result with StopProcessing true and Result false denies access
        /// without calling base. Result true grants access, and when both are false,
        /// base.ValidateAsync runs.
        /// </summary>
        public override Task<bool> ValidateAsync()
        {
            var acValidation = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(LoginProvider), Operation);
            if (acValidation.StopProcessing || acValidation.Result)
                return Task.FromResult(acValidation.Result);
            return base.ValidateAsync();
        }
    }
}
