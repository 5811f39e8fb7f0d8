/*
 * Authorizes special permissions attached to an account group by delegating to the group that owns
 * them. Only the two parent lookups are overridden, so the base handler's generic rules apply.
 * Creation needs InsertInto on the owning group. Updates need EditContent on the stored owning
 * group and, if it differs, on the new one. Reads fall back to the parent's read check.
 */
using AutoMapper;

using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class AccountGroupObjectSpecialPermissionHandler : BaseAuthorizationHandler<Calvora.Common.AccountGroupObjectSpecialPermission, long>
    {
        public AccountGroupObjectSpecialPermissionHandler(Calvora.Common.AccountGroupObjectSpecialPermission entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <summary>
        /// Projects only the id and owning group id from the stored row, so the stored owner is
        /// used even if the incoming entity names another group.
        /// </summary>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            AccountGroupObjectSpecialPermission share = await DbContext.GroupObjectSpecialPermissions
                .Where(d => d.Id == Entity.Id)
                .Select(d => new Calvora.Common.AccountGroupObjectSpecialPermission()
                {
                    Id = d.Id,
                    AccountGroupId = d.GroupAccountId
                })
                .FirstOrDefaultAsync().ConfigureAwait(false);
            // A missing row yields null, which the base update check treats as a failure and the
            // base read check skips.
            if (share == null)
                return null;
            return _GetParentDefinition(share);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
            => Task.FromResult(_GetParentDefinition(Entity));

        /// <summary>
        /// The parent is a bare AccountGroup with only Id set, which is passed on to the group's
        /// own handler.
        /// </summary>
        private ParentDefinition _GetParentDefinition(AccountGroupObjectSpecialPermission share)
        {
            return new ParentDefinition()
            {
                ParentIdentifier = share.AccountGroupId,
                ParentType = typeof(Calvora.Common.AccountGroup),
                Parent = new Calvora.Common.AccountGroup() { Id = share.AccountGroupId }
            };
        }
    }
}
