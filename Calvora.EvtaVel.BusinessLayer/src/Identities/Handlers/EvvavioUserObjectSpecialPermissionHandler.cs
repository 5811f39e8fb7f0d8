/*
 * Ties a user's object-specific special permission to the user who holds it and hands the base
 * handler that EvvavioUser as parent. The stored row is found by Entity.Id and reduced to its Id
 * and user id. The non-database path reads EvvavioUserId straight from Entity, and both paths end
 * in one builder.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class EvvavioUserObjectSpecialPermissionHandler : BaseAuthorizationHandler<EvvavioUserObjectSpecialPermission, long>
    {
        public EvvavioUserObjectSpecialPermissionHandler(EvvavioUserObjectSpecialPermission entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and the holder's user id; when no row matches, this returns null
            // rather than throwing.
            var result = await DbContext.UserObjectSpecialPermissions.Where(d => d.Id == Entity.Id)
                .Select(d => new EvvavioUserObjectSpecialPermission()
                {
                    Id = d.Id,
                    EvvavioUserId = d.IuserId,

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
        /// Both the parent identifier and the stub parent's Id come from EvvavioUserId.
        /// </summary>
        Task<ParentDefinition> _GetParentDefinition(EvvavioUserObjectSpecialPermission share)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = share.EvvavioUserId,
                ParentType = typeof(EvvavioUser),
                Parent = new EvvavioUser()
                {
                    Id = share.EvvavioUserId
                }

            });
        }
    }
}
