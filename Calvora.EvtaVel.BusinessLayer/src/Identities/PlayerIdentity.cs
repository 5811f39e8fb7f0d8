/*
 * Authorizes an agent tied to one player record. It builds the agent's access graph from the group
 * account of the player's site and every ancestor of that account, and it answers requirement
 * checks for heartbeats, logs and application sessions. GetAccessGraphAsync reads the player from
 * the IxraNix context and records the site's group account as AccountGroupId. It then climbs the
 * parent chain, so the topmost ancestor sits directly under the root and the player's own group
 * sits deepest. Special object permissions are then attached to that graph through the base class.
 */
using AutoMapper;
using Calvora.Common.Hierarchy;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Players;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using PlayerHeartbeat = Calvora.EvtaVel.BusinessLayer.Players.PlayerHeartbeat;

namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    /// <summary>
    ///   Represent an agent running on a specific player
    /// </summary>
    public class PlayerIdentity : IdentityWithHandlers
    {
        private IMapper _mapper;
        
        /// <summary>
        ///   The id of the identity
        /// </summary>
        public long Id { get; }

        /// <inheritdoc />
        public override bool ForcedReadOnly => true;

        /// <inheritdoc />
        public override string UniqueIdentifier => $"{nameof(PlayerIdentity)}_{this.Id}";

        /// <summary>
        ///   The constructor of the identity
        /// </summary>
        /// <param name="playerId"> The id of the identity </param>
        /// <param name="user"> A claims principal to represent the user (can be for example a JWT)</param>
        /// <param name="mapper"> An automapper instance to map the identity to a resource </param>
        public PlayerIdentity(long playerId, ClaimsPrincipal user, IMapper mapper)
        {
            this.Id = playerId;
            this.User = user;
            _mapper = mapper;
        }

        /// <inheritdoc />
        protected override async Task<AccessGraph> GetAccessGraphAsync(IxraNix context)
        {
            // The query expects a player with this Id whose Site is set, because player.Site is
            // read on the next statement.
            Calvora.DAL.Entities.Player player = await context.Players
                              .AsNoTracking()
                              .Include(p => p.Site)
                              .FirstOrDefaultAsync(p => p.Id == this.Id)
                              .ConfigureAwait(false);

            GroupAccount groupAccount = await context.GroupAccounts
                                              .Include(ga => ga.ParentGroupAccount)
                                              .FirstOrDefaultAsync(g => g.Id == player.Site.GroupAccountId)
                                              .ConfigureAwait(false);

            List<GroupAccount> parents = new List<GroupAccount>();
            // AccountGroupId is set before the root is built, because the root node and the
            // special-permission filter below both read it.
            this.AccountGroupId = groupAccount.Id;
            
            AccessGraph root = new AccessGraph
            {
                CanRead = true,
                CanTraverse = true,
                MainAccountGroupId = this.AccountGroupId
            };

            AccessGraph last = null;
            AccessGraph current = null;
            // Each pass wraps the previous node as its only child, climbing one level. For
            // example, groups G3 (own) → G2 → G1: pass 1 creates G3; pass 2 creates G2 holding G3;
            // pass 3 creates G1 holding G2; the loop then stops, leaving last = G1.
            while (groupAccount != null)
            {
                parents.Add(groupAccount);

                current = new AccessGraph(root, groupAccount.Name, groupAccount.Id)
                {
                    CanRead = true,
                    CanTraverse = true
                };

                if (last != null)
                {
                    current.Add(last);
                    last.Parent = current;
                }

                last =  current;

                // When the ParentGroupAccount navigation is empty but a ParentGroup id is present,
                // the parent is queried by that id. Otherwise the navigation is followed, and a
                // null value ends the loop.
                if (groupAccount.ParentGroupAccount == null && groupAccount.ParentGroup != null)
                {
                    groupAccount = await context.GroupAccounts.FirstOrDefaultAsync(ga => ga.Id == groupAccount.ParentGroup.Value).ConfigureAwait(false);
                }
                else
                {
                    groupAccount = groupAccount.ParentGroupAccount;
                }
            }

            // After the loop, last is the topmost ancestor, so this one call hangs the whole chain
            // under root.
            root.Add(last);

            IEnumerable<long> parentIds = parents.Select(p => p.Id);
            // parents also contains the player's own group. Permissions on that group are taken
            // whatever their AllDescendants value, while permissions on ancestors count only when
            // AllDescendants is 1.
            List<GroupObjectSpecialPermission> allGroupObjectSpecialPermissions = await context.GroupObjectSpecialPermissions
                .Where(p => p.GroupAccountId == this.AccountGroupId ||
                            (p.AllDescendants == 1 && parentIds.Contains(p.GroupAccountId)))
                .ToListAsync()
                .ConfigureAwait(false);

            // An empty user-permission list is passed, so only group-level special permissions
            // shape this graph.
            await this.AddGroupObjectsSpecialPermission(allGroupObjectSpecialPermissions, root, context, new List<UserObjectSpecialPermission>()).ConfigureAwait(false);
            
            return root;
        }

        /// <inheritdoc />
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement,
                                           PlayerHeartbeat resource)
        {
            if (this.Id == resource.PlayerId)
            {
                // Read, Create and Update succeed on the agent's own heartbeat. Delete and any
                // other operation fail.
                switch (requirement.Operation)
                {
                    case Operations.Read:
                    case Operations.Create:
                    case Operations.Update:
                        context.Succeed(requirement);
                        break;
                    case Operations.Delete:
                    default:
                        context.Fail();
                        break;
                }
            }
            else
            {
                context.Fail();
            }

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override bool CheckPermission(string permission, JalbeNorAuthorizationRequirement requirement)
        {
            // Every permission string is accepted for this identity, whatever the requirement.
            return true;
        }

        /// <inheritdoc />
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement,
                                           Calvora.Common.Logging.Log resource)
        {
            // The requirement's ForcedReadOnly is cleared before it is handed to the base handler,
            // unlike the identity's own ForcedReadOnly, which is always true. The same is done for
            // application sessions below.
            requirement.ForcedReadOnly = false;
            return base.HandleRequirementAsync(context, requirement, resource);
        }
        /// <inheritdoc />
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement,
                                           Calvora.Common.Logging.ApplicationSession resource)
        {
            requirement.ForcedReadOnly = false;
            return base.HandleRequirementAsync(context, requirement, resource);
        }
    }
}
