/*
 * Serves role lookups and changes for account groups and users. Most methods first run
 * CheckAccessToEntityAsync on a stub entity that carries only an Id, then delegate to a repository
 * from _repositoryProvider. Others query _context directly and map each Role to EvvavioRole
 * through _mapper. GetRoleByName and SaveLinkUserRole run no access check. CopyRoleAsync chains
 * GetRole, the access checks, the base copy steps and SaveRole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Calvora.Common.DataHandler;
using Calvora.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Iplayer;
using Microsoft.EntityFrameworkCore;
using Calvora.Common.Hierarchy;
using Calvora.EvtaVel.BusinessLayer.Common;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public class RolesServices : EvvavioBaseServices
    {
        public RolesServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper)
            : base(context, authorizationService, mapper, null, null, repositoryProvider) { }

        /// <summary>
        /// With validateUserAccess set, only roles whose every linked web permission is held by the
        /// current user are returned. A role with no linked permissions always passes, since All
        /// over an empty set is true. The cast to UserIdentity throws if Identity is of another
        /// type.
        /// </summary>
        public async Task<IEnumerable<EvvavioRole>> GetRolesByAccountGroup(long accountGroupId, bool validateAccess = true, bool validateUserAccess = false)
        {
            if(validateAccess) await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);

            if (validateUserAccess)
            {
                // The ids are materialized as a list so the Contains inside the query below can be
                // translated against a fixed set.
                var permissions = ((UserIdentity)Identity).Permissions.Select(p => p.Id).ToList();

                var roles = await _context.Roles.Where(r => r.GroupAccountId == accountGroupId &&
                    r.LinkRoleWebPermissions.All(p => permissions.Contains(p.WebPermissionId)))
                  .ToListAsync().ConfigureAwait(false);

                List<EvvavioRole> list = new List<EvvavioRole>();
                foreach(Role r in roles)
                {
                    list.Add(_mapper.Map<EvvavioRole>(r));
                }
                return list;
            }
            else
            {
                // The as cast yields null when the related repository returns anything other than
                // IEnumerable<EvvavioRole>.
                return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<EvvavioRole>)).GetAsync(accountGroupId)
                    .ConfigureAwait(false) as IEnumerable<EvvavioRole>;
            }            
        }

        public async Task<EvvavioRole> GetRole(long roleId)
        {
            await CheckAccessToEntityAsync(new EvvavioRole { Id = roleId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(EvvavioRole)).GetAsync(roleId).ConfigureAwait(false) as EvvavioRole;
        }

        /// <summary>
        /// Returns the first role with this name across all groups, without any access check.
        /// </summary>
        public async Task<EvvavioRole> GetRoleByName(string name)
        {
            return _mapper.Map<EvvavioRole>(await _context.Roles.Where(r => r.Name == name).FirstOrDefaultAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// The link is saved at once, with no access check and no test for an existing identical
        /// link.
        /// </summary>
        public async Task SaveLinkUserRole(long userId, long roleId)
        {
            _context.LinkIuserRoles.Add(new LinkIuserRole { IuserId = userId, RoleId = roleId });
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        public async Task<DeleteResult> DeleteRole(long roleId)
        {
            var role = new EvvavioRole
            {
                Id = roleId
            };

            await CheckAccessToEntityAsync(new EvvavioRole { Id = roleId }, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(EvvavioRole)).DeleteAsync(role).ConfigureAwait(false);
        }

        public async Task<SaveResult> SaveRole(EvvavioRole role, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(role, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(EvvavioRole)).PersistAsync(role, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns roles in account groups the user can read whose permissions the user fully
        /// holds, plus roles already assigned to the user, deduplicated by Id. For example,
        /// readable roles {1,2} and assigned roles {2,5} give {1,2,5}, and with
        /// excludeIdentityOwnRoles set they give {1}. Identities other than UserIdentity get
        /// NotSupportedException.
        /// </summary>
        public async Task<IEnumerable<EvvavioRole>> GetAvailableRoles(bool excludeIdentityOwnRoles = false)
        {
            if (Identity is UserIdentity)
            {
                // The group ids are a deferred sequence, with each ObjectId converted to long when
                // the query below runs.
                var groups = Identity.GetAccessGraph().FlatHierarchy.Where(e => e.NodeType == typeof(AccountGroup) && e.CanRead)
                   .Select(g => Convert.ToInt64(g.ObjectId));

                var permissions = ((UserIdentity)Identity).Permissions.Select(p => p.Id).ToList();

                var qry = _context.Roles.Include(r => r.LinkRoleWebPermissions).ThenInclude(l => l.WebPermission)
                    .Where(r => groups.Contains(r.GroupAccountId) && r.LinkRoleWebPermissions.All(p => permissions.Contains(p.WebPermissionId)));                

                IEnumerable<Role> roles = await qry.ToListAsync().ConfigureAwait(false);

                var qryUser = _context.LinkIuserRoles.Include(l => l.Role).ThenInclude(r => r.LinkRoleWebPermissions).ThenInclude(l => l.WebPermission)
                    .Where(l => l.IuserId == (Identity as UserIdentity).Id);

                var userRoles = await qryUser.Select(l => l.Role).ToListAsync().ConfigureAwait(false);

                var dbRolesId = roles.Select(r => r.Id).ToList();

                // Assigned roles outside the readable groups or beyond the user's permissions are
                // still added here, and duplicates are removed by Id.
                roles = roles.Concat(userRoles.Where(r => !dbRolesId.Contains(r.Id)).ToList());

                if (excludeIdentityOwnRoles)
                {
                    // This filter is deferred and is only evaluated by the loop below.
                    roles = roles.Where(r => !userRoles.Select(a => a.Id).Any(ur => ur == r.Id));
                }

                List<EvvavioRole> list = new List<EvvavioRole>();
                foreach(var r in roles)
                {
                    list.Add(_mapper.Map<EvvavioRole>(r));
                }
                return list;
            }


            throw new NotSupportedException();
        }

        /// <summary>
        /// Copies the role to the target group account, collecting all dependencies
        /// and validating permissions.
        /// </summary>
        /// <param name="sourceRoleId">The role to copy.</param>
        /// <param name="targetGroupAccountId">The target account group that will own the copied role; the source role's group when omitted.</param>
        /// <returns>The copied role.</returns>
        public async Task<EvvavioRole> CopyRoleAsync(long sourceRoleId, long? targetGroupAccountId = null)
        {
            // GetRole already performs a read check on the source role, so the read check further
            // down repeats it.
            var role = await GetRole(sourceRoleId).ConfigureAwait(false);

            CopyOptions copyOptions = new CopyOptions()
            {
                SourceEntity = role,
                PreferReference = true
            };

            // When the target is omitted, the role is copied into its own group. For example, role
            // "Admin" in group 7 with no target becomes "Admin-copy" in group 7 and keeps
            // PreferReference true.
            targetGroupAccountId ??= role.AccountGroupId;

            if (targetGroupAccountId == role.AccountGroupId)
            {
                // dont allow role name duplication in the same group account
                role.Name = role.Name + "-copy";
            }
            else
            {
                // Copies into another group keep the original name and set PreferReference to
                // false.
                copyOptions.PreferReference = false;
            }

            copyOptions.TargetAccountGroupId = (long)targetGroupAccountId;

            await CheckAccessToEntityAsync(new EvvavioRole { Id = sourceRoleId }, Operations.Read).ConfigureAwait(false);
            // An Id of 0 with the target group checks the right to create a role in that group.
            await CheckAccessToEntityAsync(new EvvavioRole { Id = 0, AccountGroupId = (long)targetGroupAccountId }, Operations.Create).ConfigureAwait(false);            

            // The role keeps its source AccountGroupId through these two steps, and is only moved
            // to the target group after they finish.
            await RetrieveAllEntitiesForCopyAsync(copyOptions).ConfigureAwait(false);
            await PrepareEntityForCopyAsync(copyOptions).ConfigureAwait(false);

            role.AccountGroupId = (long)targetGroupAccountId;
            // SaveRole repeats a CreateOrUpdate access check. A Failed result throws, while any
            // other result returns the same role object that was changed in place.
            var res = await SaveRole(role).ConfigureAwait(false);

            if (res.Result == SaveResultTypes.Failed)
            {
                throw new InvalidOperationException("Failed to save role");
            }

            return role;
        }
    }
}
