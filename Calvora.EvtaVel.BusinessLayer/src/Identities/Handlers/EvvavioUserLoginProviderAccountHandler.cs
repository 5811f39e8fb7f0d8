/*
 * Maps a user's login-provider account link to the user that owns it, giving the base handler an
 * EvvavioUser parent. One path looks the link up in the database by Id, and the other uses Entity
 * as passed. Both pass through one builder, so the parent is always the user named by UserId.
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
    internal sealed class EvvavioUserLoginProviderAccountHandler : BaseAuthorizationHandler<EvvavioUserLoginProviderAccount, long>
    {
        public EvvavioUserLoginProviderAccountHandler(EvvavioUserLoginProviderAccount entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Links flagged Deleted match nothing here, so a deleted link yields a null parent,
            // the same as a missing one.
            var result = await DbContext.LinkIUserLoginProviders.Where(d => d.Id == Entity.Id && d.Deleted == false)
                .Select(d => new EvvavioUserLoginProviderAccount()
                {
                    Id = d.Id,
                    UserId = d.IUserId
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
        /// The parent is a stub EvvavioUser with only its Id set. For example, UserId 40 gives
        /// ParentIdentifier 40 and an EvvavioUser with Id 40.
        /// </summary>
        Task<ParentDefinition> _GetParentDefinition(EvvavioUserLoginProviderAccount entry)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = entry.UserId,
                ParentType = typeof(EvvavioUser),
                Parent = new EvvavioUser()
                {
                    Id = entry.UserId
                }

            });
        }
    }
}
