using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    /// <summary>
    ///   Represent an agent accessing the application using user credentials (referenced by name, not by Id)
    /// </summary>
    public class UserApplicationIdentity : UserIdentity
    {
        /// <summary>
        /// The user is known by name; Id and account are resolved from it on first refresh.
        /// </summary>
        private readonly string userName;
        
        /// <inheritdoc />
        public override string UniqueIdentifier => "UserApplicationIdentity_" + this.userName;

        /// <summary>
        ///   The constructor of the identity
        /// </summary>
        /// <param name="userName"> The user name of the user </param>
        /// <param name="mapper"> An automapper instance to map the identity to a resource </param>
        /// <param name="user"> A claims principal to represent the user (can be a JWT)</param>
        public UserApplicationIdentity(string userName, IMapper mapper, ClaimsPrincipal user = null) : base(mapper, user)
        {
            this.userName = userName;
        }

        /// <inheritdoc />
        protected override async Task RefreshId(IxraNix context)
        {
            // Id 0 means not yet resolved. FirstAsync throws when no user has this name, and Value
            // throws when the user has no group account.
            if (this.Id == 0)
            {
                var userServerVars = await context.Users.Where(u => u.UserName == this.userName)
                    .Select(u => new KeyValuePair<long, long>(u.Id, u.GroupAccountId.Value))
                    .FirstAsync().ConfigureAwait(false);
                this.Id = userServerVars.Key;
                this.AccountGroupId = userServerVars.Value;
            }

            // Permissions load only while empty, so later refreshes keep the first set.
            if (this.Permissions == null || !this.Permissions.Any())
            {
                IQueryable<WebPermission> directPermissionsQuery = context.LinkIuserWebPermissions.Where(l => l.IuserId == this.Id)
                    .Select(l => l.WebPermission);
                IQueryable<WebPermission> rolePermissionsQuery = context.LinkIuserRoles.Where(l => l.IuserId == this.Id).SelectMany(l =>
                    l.Role.LinkRoleWebPermissions.Select(r => r.WebPermission)
                );
                // Direct grants and role grants are merged; Union drops a permission granted both
                // ways.
                List<WebPermission> rawPermissions = await directPermissionsQuery.Union(rolePermissionsQuery).ToListAsync().ConfigureAwait(false);
                
                // The AllPermissions key of the EVVAVIOAdmin module expands to every web permission.
                if (rawPermissions.Any(p => p.PermissionKey == "AllPermissions" && p.Module == "EVVAVIOAdmin"))
                {
                    rawPermissions = await context.WebPermissions.ToListAsync().ConfigureAwait(false);
                }
                
                ParseUserPermissions(rawPermissions);
            }
        }
    }
}
