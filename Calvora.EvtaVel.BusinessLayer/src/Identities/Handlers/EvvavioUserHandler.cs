/*
 * Resolves the account group that owns a user for the base authorization handler. The database
 * path loads the stored user row by Entity.Id, and the other path uses Entity as passed. Both end
 * in the same builder, which produces an AccountGroup parent.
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
    internal sealed class EvvavioUserHandler : BaseAuthorizationHandler<EvvavioUser, long>
    {
        public EvvavioUserHandler(EvvavioUser entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Reads the group id from the stored row, so edits to Entity.AccountGroupId do not
            // change this result; a missing user returns null.
            var result = await DbContext.Iusers.Where(d => d.Id == Entity.Id)
                .Select(d => new EvvavioUser()
                {
                    Id = d.Id,
                    AccountGroupId = d.GroupAccountId!.Value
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
        /// Builds a stub AccountGroup that carries only its Id; no other group data is loaded.
        /// </summary>
        Task<ParentDefinition> _GetParentDefinition(EvvavioUser user)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = user.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup()
                {
                    Id = user.AccountGroupId
                }

            });
        }
    }
}
