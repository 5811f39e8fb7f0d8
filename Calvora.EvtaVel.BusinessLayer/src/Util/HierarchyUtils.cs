/*
 * Resolves and walks account-group and data-group hierarchies, either by querying the IxraNix
 * context one parent link at a time (or with one recursive SQL query), or by navigating an
 * in-memory AccessGraph that is passed in or taken from an identity. Data-group lookups climb
 * ParentGroup until a row carries an account group, and account-group paths climb the parent group
 * links. Player helpers first collect account-group ids from the caller's access graph, then
 * filter players by their site's account group, optionally attaching related rows.
 * GetAccessGraphAsync builds a graph with the starting group's full subtree plus its chain of
 * ancestors. Nothing is stored between calls.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Hierarchy;
using Calvora.DAL.Entities;
using Calvora.DAL.Utils;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataGroup = Calvora.Common.DataGroup;
using Site = Calvora.EvtaVel.Products.Site;
using PlayerStatusMaintenance = Calvora.EvtaVel.Products.Player.PlayerStatusMaintenance;

namespace Calvora.EvtaVel.BusinessLayer.Util
{
    /// <summary>
    /// Util class to manage operations related to hierarchy
    /// </summary>
    public static class HierarchyUtils
    {
        /// <summary>
        /// Returns the accountgroup of a datagroup
        /// </summary>
        /// <param name="context"></param>
        /// <param name="mapper"></param>
        /// <param name="dataGroup"></param>
        /// <returns>The accountgroup of the datagroup hierarchy</returns>
        public static async Task<AccountGroup?> GetAccountGroupForDataGroupAsync(IxraNix context, IMapper mapper, DataGroup dataGroup)
        {
            // Delegates to the id overload, so dataGroup itself must not be null.
            return await GetAccountGroupForDataGroupAsync(context, mapper, dataGroup.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the accountgroup of a datagroup
        /// </summary>
        /// <param name="context"></param>
        /// <param name="mapper"></param>
        /// <param name="dataGroupId"></param>
        /// <returns>The accountgroup of the datagroup hierarchy</returns>
        public static async Task<AccountGroup?> GetAccountGroupForDataGroupAsync(IxraNix context, IMapper mapper, long dataGroupId)
        {
            // Walks up from the data group with one query per level and yields the raw entity, or
            // null when no group on the way carries an account group.
            var dbDataGroup = await _GetAccountGroupForDataGroupAsync(context, dataGroupId).ConfigureAwait(false);
            // Maps only when an account group was found; otherwise the nullable default (null) is
            // returned.
            return dbDataGroup != null ? mapper.Map<DAL.Entities.GroupAccount, AccountGroup>(dbDataGroup) : default;
        }

        /// <summary>
        /// Finds the nearest account group above a data group in a single database round trip,
        /// instead of the per-level loop used by _GetAccountGroupForDataGroupAsync.
        /// </summary>
        public static async Task<TypeWithIdentifier?> GetAccountGroupIdForDataGroupAsync(IxraNix context, long dataGroupId)
        {
            // The anchor row is the data group itself at Depth 0 with DirectParent 1; each
            // recursive step joins the row whose Id is the previous ParentGroup, adds 1 to Depth
            // and sets DirectParent 0. TOP(1) ORDER BY Depth keeps the closest row with an
            // account. Example: group 5 has no account and its parent 3 has account 12, giving
            // rows (5, depth 0, null) and (3, depth 1, 12), so Value 12 with DirectParent false.
            // The interpolated id is sent as a parameter by FromSql.
            var result = await context.DataGroupParentAccountGroups
                .FromSql($@"
                WITH DataGroupHierarchy (Id, ParentGroup, GroupAccountId, DirectParent, Depth)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, e.ParentGroup, e.GroupAccountId, CAST(1 as bit) as DirectParent, CAST(0 as int) as Depth
	                FROM datagroups AS e
	                WHERE e.Id = {dataGroupId}
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id, e.ParentGroup, e.GroupAccountId, CAST(0 as bit) as DirectParent, d.Depth + 1
	                FROM dbo.datagroups AS e
	                INNER JOIN DataGroupHierarchy AS d
		                ON e.Id = d.ParentGroup
                )
	
                SELECT TOP(1) GroupAccountId as Value, DirectParent
                FROM DataGroupHierarchy 
                Where GroupAccountId IS NOT NULL
                ORDER BY Depth").ToListAsync().ConfigureAwait(false);
            // Empty when the id does not exist or no group on the chain has a GroupAccountId.
            if (result.Any())
            {
                // IsDirectParent is true only when the requested data group itself carries the
                // account group id.
                var typeWithIdentifier = new TypeWithIdentifier
                {
                    EntityType = typeof(AccountGroup),
                    Identifier = result.First().Value,
                    IsDirectParent = result.First().DirectParent
                };
                return typeWithIdentifier;
            }

            return null;
        }

        /// <summary>
        /// Returns the accountgroup of a datagroup
        /// </summary>
        /// <param name="context"></param>
        /// <param name="dataGroup"></param>
        /// <returns>The accountgroup of the datagroup hierarchy</returns>
        public static async Task<DAL.Entities.GroupAccount?> _GetAccountGroupForDataGroupAsync(IxraNix context, DataGroup dataGroup)
        {
            return await _GetAccountGroupForDataGroupAsync(context, dataGroup.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the accountgroup of a datagroup
        /// </summary>
        /// <param name="context"></param>
        /// <param name="dataGroupId"></param>
        /// <returns>The accountgroup of the datagroup hierarchy</returns>
        public static async Task<DAL.Entities.GroupAccount?> _GetAccountGroupForDataGroupAsync(IxraNix context, long dataGroupId)
        {

            // Include loads the account group with each row, so the check below needs no extra
            // query.
            var dbDataGroup = await context.Datagroups.Include(dg => dg.GroupAccount).FirstOrDefaultAsync(dg => dg.Id == dataGroupId).ConfigureAwait(false);
            while (dbDataGroup != null)
            {
                if (dbDataGroup.GroupAccount != null)
                {
                    return dbDataGroup.GroupAccount;
                }
                // Moves one level up; the loop ends as soon as a lookup finds no row.
                dbDataGroup = await context.Datagroups.Include(dg => dg.GroupAccount).FirstOrDefaultAsync(dg => dg.Id == dbDataGroup.ParentGroup).ConfigureAwait(false);
            }
            return default;
        }

        /// <summary>
        /// Returns the account groups on the path from the top of the access graph to the given account group
        /// </summary>
        /// <param name="accessGraph"></param>
        /// <param name="accountGroupId"></param>
        /// <returns></returns>
        public static List<AccountGroup> GetPathToAccountGroupUsingGraph(AccessGraph accessGraph, long accountGroupId)
        {
            // Produces the path root-first: each step up is inserted at index 0. Example: Root→A→B
            // with id B gives B, then A, so [A, B].
            List<AccountGroup> accountGroups = [];
            var groupNode = accessGraph.SearchById(accountGroupId, typeof(AccountGroup));
            // Stops at a missing node, at the first node that is not an account group, or at the
            // graph root, which is never included.
            while (groupNode != null && groupNode.NodeType == typeof(AccountGroup) && groupNode != accessGraph.Root)
            {

                // Only Id and Name are filled; ObjectId is cast to long.
                accountGroups.Insert(0, new AccountGroup { Id = (long)groupNode.ObjectId, Name = groupNode.Name });
                groupNode = groupNode.Parent;
            }

            return accountGroups;
        }

        /// <summary>
        /// Returns the given account group followed by all of its parent account groups
        /// </summary>
        /// <param name="groupAccountId"></param>
        /// <returns></returns>
        public static async Task<List<AccountGroup>?> GetPathToAccountGroupAsync(IxraNix context, IMapper mapper, long groupAccountId)
        {
            // Unlike GetPathToAccountGroupUsingGraph, this list starts with the given group and
            // ends with the topmost parent.
            var dbGroup = await context.GroupAccounts.Include(dg => dg.ParentGroupAccount).FirstOrDefaultAsync(dg => dg.Id == groupAccountId).ConfigureAwait(false);
            if (dbGroup != null)
            {
                var accountGroups = new List<AccountGroup>();
                while (dbGroup != null)
                {
                    accountGroups.Add(mapper.Map<DAL.Entities.GroupAccount, AccountGroup>(dbGroup));
                    // Each step is a new query by the ParentGroup id; the loop ends when no row
                    // matches.
                    dbGroup = await context.GroupAccounts.Include(dg => dg.ParentGroupAccount).FirstOrDefaultAsync(dg => dg.Id == dbGroup.ParentGroup).ConfigureAwait(false);
                }

                return accountGroups;
            }
            // Null, not an empty list, when the starting id does not exist.
            return null;
        }

        public static async Task<AccountGroup?> GetAccountGroupForPlayerAsync(IxraNix context, IMapper mapper, PlayerDefinition player)
        {
            return await GetAccountGroupForPlayerAsync(context, mapper, player.Id).ConfigureAwait(false);
        }

        public static async Task<AccountGroup?> GetAccountGroupForPlayerAsync(IxraNix context, IMapper mapper, long playerId)
        {
            // Eager-loads player → site → account group in one query; only the site's own account
            // group is returned, with no walk up the hierarchy.
            var dbPlayer = await context.Players.Include(p => p.Site).ThenInclude(s => s.GroupAccount).FirstOrDefaultAsync(p => p.Id == playerId).ConfigureAwait(false);
            if (dbPlayer != null && dbPlayer.Site != null && dbPlayer.Site.GroupAccount != null)
            {
                return mapper.Map<AccountGroup>(dbPlayer.Site.GroupAccount);
            }
            return null;
        }

        public static async Task<AccountGroup?> GetAccountGroupForSiteAsync(IxraNix context, IMapper mapper, long siteId)
        {
            // Projects straight to the site's account group, so the result is null when the site
            // does not exist or has no account group.
            var dbSite = await context.Sites.Where(s => s.Id == siteId).Select(s => s.GroupAccount).FirstOrDefaultAsync().ConfigureAwait(false);
            if (dbSite != null)
            {
                return mapper.Map<AccountGroup>(dbSite);
            }
            return null;
        }

        /// <summary>
        /// Runs synchronously over the identity's access graph and wraps the result in a completed
        /// task; context is not used. Returns an empty list when the group is not in the graph.
        /// </summary>
        public static Task<IEnumerable<long>> GetAllAccountGroupsBelowAccountGroupAsync(IEvvavioIdentity identity, IxraNix context, long accountGroupId)
        {
            var accountGroupNode = identity.GetAccessGraph().SearchById(accountGroupId, typeof(AccountGroup));
            if (accountGroupNode == null)
            {
                return Task.FromResult<IEnumerable<long>>(new List<long>());
            }
            // Only writable account-group nodes below the found node count; the node itself is
            // added next only if it is writable too.
            var accountGroups = accountGroupNode.FlatHierarchy.Where(g => g.CanWrite && g.NodeType == typeof(AccountGroup)).Select(g => (long)g.ObjectId).ToList();
            if (accountGroupNode.CanWrite)
            {
                accountGroups.Add(accountGroupId);
            }
            return Task.FromResult<IEnumerable<long>>(accountGroups);
        }


        /// <summary>
        /// Players are keyed by id so displays and maintenances loaded later can be attached
        /// through their PlayerId.
        /// </summary>
        public static async Task<List<PlayerDefinition>> GetAllPlayersBelowAccountGroupAsync(IEvvavioIdentity identity, IxraNix context, IMapper mapper, long accountGroupId, bool includeSites = false, bool includeDisplays = false, bool includeMaintenances = false, bool includeConfigs = false, bool includeSpecs = false)
        {
            var playerDefinitions = new Dictionary<long, PlayerDefinition>();
            var accountGroups = await GetAllAccountGroupsBelowAccountGroupAsync(identity, context, accountGroupId).ConfigureAwait(false);
            // With no writable groups no query is run and an empty list is returned.
            if (accountGroups.Count() > 0)
            {
                // Excludes deleted players and players whose site is deleted.
                var query = context.Players.Where(p => !p.Deleted && !p.Site.Deleted && accountGroups.Contains(p.Site.GroupAccountId));
                if (includeConfigs)
                {
                    query = query.Include(p => p.IwatchPlayerConfig);
                }
                if (includeSpecs)
                {
                    query = query.Include(p => p.PlayerAdvanceDetails);
                }
                var players = await query.ToListAsync().ConfigureAwait(false);
                foreach (var player in players)
                    playerDefinitions.Add(player.Id, mapper.Map<PlayerDefinition>(player));
                if (includeSites)
                {
                    var siteIds = players.Select(p => p.SiteId);
                    // Loads all needed sites in one query; First throws if a player's site is not
                    // among them.
                    var sites = (await context.Sites.Where(s => siteIds.Contains(s.Id)).ToListAsync().ConfigureAwait(false)).Select(s => mapper.Map<Site>(s)).ToList();
                    foreach (var player in playerDefinitions.Values)
                        player.Site = sites.First(s => s.Id == player.SiteId);
                }
                if (includeDisplays)
                {
                    var playerIds = players.Select(p => p.Id).ToList();
                    // Only non-deleted displays linked to a player are loaded; each is added to
                    // the collection of the player whose id equals its PlayerId.
                    var displays = (await context.PlayerDisplay.Where(s => s.PlayerId.HasValue && playerIds.Contains(s.PlayerId.Value) && !s.Deleted).ToListAsync().ConfigureAwait(false)).Select(s => mapper.Map<DisplayDefinition>(s)).ToList();
                    foreach (var display in displays)
                        playerDefinitions[display.PlayerId].DisplayDevices.Add(display);
                }
                if (includeMaintenances)
                {
                    var playerIds = players.Select(p => p.Id).ToList();
                    // Maintenances are loaded in one query and attached through their PlayerId the
                    // same way as displays.
                    var maintenances = (await context.PlayerStatusMaintenances.Where(s => playerIds.Contains(s.PlayerId)).ToListAsync().ConfigureAwait(false)).Select(s => mapper.Map<PlayerStatusMaintenance>(s)).ToList();
                    foreach (var maintenance in maintenances)
                        playerDefinitions[maintenance.PlayerId].PlayerStatusMaintenances.Add(maintenance);
                }
            }
            return playerDefinitions.Values.ToList();
        }

        /// <summary>
        /// Returns an unexecuted query so callers can add filters before it runs.
        /// </summary>
        public static async Task<IQueryable<DAL.Entities.Player>> GetAllPlayersBelowAccountGroupQuery(IEvvavioIdentity identity, IxraNix context, long accountGroupId)
        {
            if (identity != null)
            {
                var accountGroups = await GetAllAccountGroupsBelowAccountGroupAsync(identity, context, accountGroupId).ConfigureAwait(false);
                // The identity branch filters by writable account groups from the access graph and
                // excludes deleted players and sites.
                return context.Players.Where(p => !p.Deleted && !p.Site.Deleted && accountGroups.Contains(p.Site.GroupAccountId));
            }
            else
            {
                // Without an identity, ids come from DALUtils and this branch adds no Deleted
                // conditions of its own.
                var playerIds = await DALUtils.GetAllPlayersIdsBelowAccountGroupAsync(context, accountGroupId).ConfigureAwait(false);
                return context.Players.Where(p => playerIds.Contains(p.Id));
            }
        }

        public static async Task<List<long>> GetAllAccessiblePlayersAsync(IEvvavioIdentity identity, IxraNix context)
        {
            // Collects ids from several sources that can overlap; Distinct at the end removes the
            // duplicates.
            var playerIds = new List<long>();
            // All the players in the account hiearrchy
            playerIds.AddRange(await DALUtils.GetAllPlayersIdsBelowAccountGroupAsync(context, identity.AccountGroupId).ConfigureAwait(false));

            if (identity is UserIdentity)
            {
                // Get all permissioned players
                var userId = (identity as UserIdentity).Id;
                // Players granted to the user one by one, matched by the PLAYER object type stored
                // as an int.
                playerIds.AddRange(await context.UserObjectSpecialPermissions.Where(u => u.IuserId == userId && u.ObjectType == (int)ObjectPermissionsObjectType.PLAYER).Select(u => u.ObjectId).ToListAsync().ConfigureAwait(false));

                // Get all players directly linked to accountgroups
                var accountGroupIds = await context.LinkIUserGroupAccounts.Where(u => u.IuserId == userId).Select(u => u.GroupAccountId).ToListAsync().ConfigureAwait(false);
                // Each account group linked directly to the user contributes all players below it,
                // one query per group.
                foreach (var accountGroupId in accountGroupIds)
                    playerIds.AddRange(await DALUtils.GetAllPlayersIdsBelowAccountGroupAsync(context, accountGroupId).ConfigureAwait(false));
            }
            return playerIds.Distinct().ToList();
        }

        public static List<long> GetAllAccessibleGroups(IEvvavioIdentity identity)
        {
            // Filters on CanRead, whereas the player helpers above use CanWrite.
            return identity.GetAccessGraph().FlatHierarchy.Where(h => h.NodeType == typeof(AccountGroup) && h.CanRead).Select(h => (long)h.ObjectId).ToList();
        }

        public static async Task<List<long>> GetDataGroupParentHierarchyAsync(IxraNix context, long id)
        {
            // Result is root-first and ends with id. Example: 7 → parent 4 → parent 1 with no
            // parent gives [1, 4, 7]; an unknown id gives just [id].
            var parents = new List<long> { id };
            long? parentGroup = await context.Datagroups.Where(dg => dg.Id == id).Select(dg => dg.ParentGroup).FirstOrDefaultAsync().ConfigureAwait(false);
            while (parentGroup != null)
            {
                parents.Insert(0, parentGroup.Value);
                parentGroup = await context.Datagroups.Where(dg => dg.Id == parentGroup).Select(dg => dg.ParentGroup).FirstOrDefaultAsync().ConfigureAwait(false);
            }
            return parents;
        }

        /// <summary>
        /// Returns the data group's own graph node when it exists. Otherwise it climbs the database
        /// until an ancestor is found in the graph, or at the top uses the topmost data group's
        /// account group node. It then grafts the missing data groups under that node in the passed
        /// graph, so later lookups find them directly. Example: data group 9 → 8 → no parent, 8
        /// belonging to account A: the list becomes [8, 9], A is found, and A→8→9 is added.
        /// </summary>
        public static async Task<IGraphAccess?> GetEffectivePermissionForDataGroupAsync(IxraNix context, AccessGraph accessGraph, long id)
        {
            long? currentGroupId = id;
            var graphNode = accessGraph.SearchById(currentGroupId, typeof(DataGroup));

            if (graphNode != null)
                return graphNode;

            var dataGroups = new List<DataGroup>();

            // Reconstruct datagroup list
            while (currentGroupId != null && currentGroupId > 0)
            {
                graphNode = accessGraph.SearchById(currentGroupId, typeof(DataGroup));
                if (graphNode != null)
                    break;
                // Throws InvalidOperationException when a data group on the chain has no row.
                var dataGroup = await context.Datagroups.Where(dg => dg.Id == currentGroupId).Select(dg => new DataGroup { Id = currentGroupId.Value, GroupAccountId = dg.GroupAccountId, ParentGroup = dg.ParentGroup, Name = dg.Name }).FirstOrDefaultAsync().ConfigureAwait(false) ?? throw new InvalidOperationException("Could not find requested datagroup");

                // Inserting at index 0 keeps the list top-down, so the chain is grafted parent
                // before child.
                dataGroups.Insert(0, dataGroup);
                currentGroupId = dataGroup.ParentGroup;

                // At the top of the data-group chain the only remaining permission source is the
                // account group node.
                if (currentGroupId == null || currentGroupId <= 0)
                {
                    if (dataGroup.GroupAccountId != null)
                        graphNode = accessGraph.SearchById(dataGroup.GroupAccountId, typeof(AccountGroup));
                    break;
                }
            }

            // Check for missing graphnode
            if (graphNode is AccessGraphNode graph)
            {
                // Copy reconstructed datagroups into the role hierarchy list
                foreach (var dataGroup in dataGroups)
                {
                    // hierarchies involving account groups must be marked as inherited (CanTraverse) as otherwise other permissions (roles not involved in this specific data group) might fail
                    var dataGroupNode = new AccessGraph(graph, dataGroup.Name, dataGroup.Id, false, typeof(DataGroup))
                    {
                        CanDelete = graphNode.CanDelete,
                        CanRead = graphNode.CanRead,
                        CanTraverse = graphNode.CanTraverse,
                        CanWrite = graphNode.CanWrite
                    };
                    // Each new node becomes the parent of the next one, forming one chain rather
                    // than siblings.
                    graph.Add(dataGroupNode);
                    graph = dataGroupNode;
                }
            }

            // CanTraverse is always false in the result; every flag is false when no node was
            // found, including when id is null or not above zero.
            return new SimpleGraphAccess { CanDelete = graphNode?.CanDelete ?? false, CanRead = graphNode?.CanRead ?? false, CanTraverse = false, CanWrite = graphNode?.CanWrite ?? false };
        }

        public static async Task<long> GetTopLevelAccountGroupAsync(IxraNix context, long? accountGroupId)
        {
            // -1 is returned for a null id and passed through unchanged.
            if (accountGroupId == null || accountGroupId == -1)
                return -1;
            if (accountGroupId == CommonUtils.EvvavioGroupId)
                //Itesgroup is always toplevel group
                return (long)accountGroupId;
            var dbGroups = await DALUtils.GetPathToAccountGroupAsync(context, accountGroupId.Value).ConfigureAwait(false);
            // Takes the first group in the returned path whose ParentGroup is set; when none has a
            // parent, Single requires the path to hold exactly one group and throws otherwise.
            var topLevelAccountGroup = dbGroups.FirstOrDefault(g => g.ParentGroup != null) ?? dbGroups.Single();

            return topLevelAccountGroup.Id;
        }

        public static async Task<GroupAccount?> GetGroupAccountByIdAsync(IxraNix context, long value, bool includeLoginPartners = false)
        {
            IQueryable<GroupAccount> queryable = context.GroupAccounts;
            // LoginPartners is only loaded on request; the result is null when no group has this
            // id.
            if (includeLoginPartners)
            {
                queryable = queryable.Include(g => g.LoginPartners);
            }
            var group = await queryable.Where(g => g.Id == value).FirstOrDefaultAsync().ConfigureAwait(false);

            return group;
        }

        public static async Task<List<Role>> GetRolesByObjectIds(IxraNix context, List<string> objectIds, long accountGroupId = 0, AccessGraph? accessGraph = null)
        {

            // The given id is always included, even the default 0; with a graph, every account
            // group in its flat hierarchy is added.
            var accountGroupAndDescendants = new List<long> { accountGroupId };
            if (accessGraph != null)
            {
                accountGroupAndDescendants.AddRange(accessGraph.FlatHierarchy.Where(g => g.NodeType == typeof(AccountGroup)).Select(g => (long)g.ObjectId));
            }

            // A role matches when its account group is in the list and at least one of its linked
            // values is among objectIds.
            return await context.Roles.Where(r => accountGroupAndDescendants.Contains(r.GroupAccountId) && r.LinkRoleGroups.Any(o => objectIds.Contains(o.Value))).ToListAsync().ConfigureAwait(false);
        }

        public static async Task<GroupAccount?> GetRootGroupAccount(IxraNix context)
        {
            // Among non-deleted groups without a parent, the lowest id wins; null when there is
            // none.
            return await context.GroupAccounts.Where(g => g.ParentGroup == null && g.Deleted == false).OrderBy(g => g.Id).FirstOrDefaultAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The first group handled gets its full non-deleted subtree; every ancestor reached
        /// through ParentGroupAccount gets only the previous node as its single child. Example: C
        /// under B under A gives root→A→B→C plus C's subtree. A null groupAccount gives an empty
        /// root.
        /// </summary>
        public static async Task<AccessGraph> GetAccessGraphAsync(IxraNix context, GroupAccount? groupAccount)
        {
            var root = new AccessGraph();

            AccessGraphNode? graph = null!;

            while (groupAccount != null)
            {
                var newGraph = new AccessGraphNode(root, groupAccount.Name, groupAccount.Id);
                if (graph != null)
                {
                    newGraph.Add(graph!);
                }
                else
                {
                    newGraph.AddRange((await GetGroupAccountChildrenAsync(groupAccount.Id, root, context).ConfigureAwait(false)).ToArray());
                }
                graph = newGraph;
                groupAccount = groupAccount.ParentGroupAccount;
            }
            if (graph != null)
            {
                // Attaches the topmost ancestor built by the loop under the root.
                root.Add(graph!);
            }

            return root;
        }

        /// <summary>
        /// Depth-first recursion with one query per group; deleted groups and everything below them
        /// are skipped.
        /// </summary>
        private static async Task<List<AccessGraphNode>> GetGroupAccountChildrenAsync(long id, AccessGraph root, IxraNix context)
        {
            var graphs = new List<AccessGraphNode>();
            var children = await context.GroupAccounts.Where(g => g.ParentGroup == id && g.Deleted == false).ToListAsync().ConfigureAwait(false);
            foreach (var child in children)
            {
                var group = new AccessGraphNode(root, child.Name, child.Id);

                group.AddRange((await GetGroupAccountChildrenAsync(child.Id, root, context).ConfigureAwait(false)).ToArray());

                graphs.Add(group);
            }
            return graphs;
        }

        public static void AddToAccessGraphNode(AccessGraphNode newParentNode, AccessGraphNode currentNode)
        {
            // Adds the node only if the new parent's subtree holds no node with the same id and
            // type, so repeated calls do not duplicate it.
            if (newParentNode.SearchById(currentNode.ObjectId, currentNode.NodeType) == null)
            {
                newParentNode.Add(currentNode);
            }
            // Parent is reassigned even when the node was already present; it is not removed from
            // any previous parent here.
            currentNode.Parent = newParentNode;
        }

        public static string GetGroupPath(AccessGraph accessGraph, long groupId, string groupName, string delimiter)
        {
            // The EvvavioGroupId group and groups not in the graph return only their own name.
            if (groupId == CommonUtils.EvvavioGroupId)
            {
                return groupName;
            }
            // Searches by id alone, without a node type.
            var currentGraphNode = accessGraph.SearchById(groupId);

            if (currentGraphNode == null)
            {
                return groupName;
            }

            var hierarchyNodes = new List<AccessGraphNode> { currentGraphNode };

            // Climbs until a top-level account group, prepending each parent, and stops early at
            // the root.
            while (!currentGraphNode.IsTopLevelAccountGroup)
            {
                if (currentGraphNode == currentGraphNode.Root)
                    break;
                currentGraphNode = currentGraphNode.Parent!;
                hierarchyNodes.Insert(0, currentGraphNode);
            }

            // Adds one more level above where the climb stopped. Example: with "/" as delimiter
            // and G under top-level T, whose parent is P, the result is "P/T/G".
            if (currentGraphNode.Parent != null)
            {
                currentGraphNode = currentGraphNode.Parent;
                hierarchyNodes.Insert(0, currentGraphNode);
            }

            return string.Join(delimiter, hierarchyNodes.Select(g => g.Name));
        }
    }
}
