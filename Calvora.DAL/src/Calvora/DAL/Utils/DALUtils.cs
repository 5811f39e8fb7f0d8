/*
 * Walks two trees, data groups and group accounts, with recursive SQL common table expressions and
 * returns keyless hierarchy rows or bare id lists. Arguments are interpolated into FromSql, which
 * sends them as parameters rather than pasting them into the text. Id lists are first joined into
 * one string and sent as a single parameter. Upward walks follow ParentGroup to ancestors,
 * downward walks join children on ParentGroup = parent Id, and HLevel counts steps from the start
 * rows.
 */
using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Utils
{
    public static class DALUtils
    {
        /// <summary>
        /// Climbs from one data group to the root: the anchor row is the group itself at HLevel 0
        /// and each recursion adds its parent one level higher, so sorting by HLevel descending
        /// puts the root first. For group 7 under 3 under 1, rows come back 1, 3, 7 with levels 2,
        /// 1, 0. The ParentGroup column of each returned row holds that group's GroupAccountId
        /// converted to bigint, not its parent id. An unknown id gives an empty list.
        /// </summary>
        public static async Task<List<DataGroupHierarchy>> GetPathToDataGroupAsync(IxraNix context, long dataGroupId)
        {
            return await context.DataGroupHierarchies.FromSql(
                $@"
                WITH DataGroupHierarchy (Id, Name, ParentGroup, HLevel, GroupAccountId)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, e.Name, e.ParentGroup, 0 as HLevel, e.GroupAccountId
	                FROM datagroups AS e
	                WHERE e.Id = {dataGroupId}
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id, e.Name, e.ParentGroup, HLevel + 1, e.GroupAccountId
	                FROM dbo.datagroups AS e
	                INNER JOIN DataGroupHierarchy AS d
		                ON e.Id = d.ParentGroup
                )
	
                SELECT Id, Name, CONVERT(bigint, GroupAccountId) as ParentGroup, HLevel
                FROM DataGroupHierarchy
                ORDER BY HLevel DESC").ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Same upward walk over GroupAccounts, root first, but all CTE columns are returned as
        /// they are, so ParentGroup is the row's real parent id.
        /// </summary>
        public static async Task<List<AccountGroupHierarchy>> GetPathToAccountGroupAsync(IxraNix context, long accountGroupId)
        {
            return await context.AccountGroupHierarchies.FromSql(
                $@"
	            WITH AccountGroupHierarchy (Id, Name, ParentGroup, HLevel)
	            AS
	            (
	            -- Anchor member definition
		            SELECT e.Id, e.Name, e.ParentGroup, 0 as HLevel
		            FROM GroupAccounts AS e
		            WHERE e.Id = {accountGroupId}
		            UNION ALL
	            -- Recursive member definition
		            SELECT e.Id, e.Name, e.ParentGroup, HLevel + 1
		            FROM dbo.GroupAccounts AS e
		            INNER JOIN AccountGroupHierarchy AS d
			            ON e.Id = d.ParentGroup
	            )
	
	            SELECT *
	            FROM AccountGroupHierarchy
	            ORDER BY HLevel DESC").ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Walks down from an account group; an id of 0 starts instead from every top-level group,
        /// the ones whose ParentGroup is null. Sites in any group found are joined to their
        /// products and then to PlayerDisplay rows, skipping deleted products and deleted display
        /// rows, and the ids are unwrapped from ListOfLong into plain longs.
        /// </summary>
        public static async Task<List<long>> GetAllDisplaysIdsBelowAccountGroupAsync(IxraNix context, long accountGroupId)
        {
            return (await context.ListOfLong.FromSql(
                $@"
                WITH AccountGroupHierarchy (Id, HLevel)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, 0 as HLevel
	                FROM GroupAccounts AS e
	                WHERE ({accountGroupId}<> 0 AND e.Id = {accountGroupId}) OR (e.ParentGroup IS NULL AND {accountGroupId} = 0)
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id,HLevel + 1
	                FROM dbo.GroupAccounts AS e    
	                INNER JOIN AccountGroupHierarchy AS d
		                ON e.ParentGroup = d.Id
                )
                SELECT pd.Id
                from sites s
                INNER JOIN AccountGroupHierarchy h ON h.Id = s.GroupAccountId
                INNER JOIN products p on p.SiteId = s.Id
                INNER JOIN PlayerDisplay pd on pd.PlayerId = p.Id
                WHERE p.Deleted = 0 AND pd.Deleted = 0").ToListAsync().ConfigureAwait(false)).Select(e => e.Id).ToList();
        }

        /// <summary>
        /// Same downward walk as for displays, but returns the ids of the products under the
        /// groups' sites, dropping deleted products and deleted sites.
        /// </summary>
        public static async Task<List<long>> GetAllPlayersIdsBelowAccountGroupAsync(IxraNix context, long accountGroupId)
        {
            return (await context.ListOfLong.FromSql(
                $@"
                WITH AccountGroupHierarchy (Id, HLevel)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, 0 as HLevel
	                FROM GroupAccounts AS e
	                WHERE ({accountGroupId}<> 0 AND e.Id = {accountGroupId}) OR (e.ParentGroup IS NULL AND {accountGroupId} = 0)
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id,HLevel + 1
	                FROM dbo.GroupAccounts AS e    
	                INNER JOIN AccountGroupHierarchy AS d
		                ON e.ParentGroup = d.Id
                )
                SELECT p.Id
                from sites s
                INNER JOIN AccountGroupHierarchy h ON h.Id = s.GroupAccountId
                INNER JOIN products p on p.SiteId = s.Id
                WHERE p.Deleted = 0 AND s.Deleted = 0").ToListAsync().ConfigureAwait(false)).Select(e => e.Id).ToList();
        }

        /// <summary>
        /// Returns the start group and all its descendants in ascending HLevel order; 0 starts from
        /// every root group. When includeDeleted is false, the Deleted filter sits in both the
        /// anchor and the recursive step, so a deleted group cuts off its whole subtree, including
        /// descendants that are not deleted themselves.
        /// </summary>
        public static async Task<IEnumerable<AccountGroupHierarchy>> GetGroupAccountsHierarchy(IxraNix context, long accountGroupId, bool includeDeleted = false)
        {
            return await context.AccountGroupHierarchies.FromSql(
                $@"
	            WITH AccountGroupHierarchy (Id, Name, ParentGroup, HLevel)
	            AS
	            (
	            -- Anchor member definition
		            SELECT e.Id, e.Name, e.ParentGroup, 0 as HLevel        
		            FROM GroupAccounts AS e    		
		            WHERE (({accountGroupId}<> 0 AND e.Id = {accountGroupId}) OR (e.ParentGroup IS NULL AND {accountGroupId} = 0)) AND ({includeDeleted} = 1 OR e.Deleted = 0)
		            UNION ALL
	            -- Recursive member definition
		            SELECT e.Id, e.Name, e.ParentGroup, HLevel + 1        
		            FROM dbo.GroupAccounts AS e    
		            INNER JOIN AccountGroupHierarchy AS d
			            ON e.ParentGroup = d.Id
                    WHERE {includeDeleted} = 1 OR e.Deleted = 0
	            )
	
	            SELECT *
	            FROM AccountGroupHierarchy 
	            ORDER BY HLevel").ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Starts from every data group owned by one of the given account groups and walks down
        /// through their children. The ids are joined into a JSON array such as [4,9], sent as one
        /// parameter and split back into rows by OPENJSON, so the query text stays the same
        /// whatever the list length.
        /// </summary>
        public static async Task<IEnumerable<DataGroupHierarchy>> GetDataGroupHierarchyByAccountGroups(IxraNix context, IEnumerable<long> accountGroupIds, string? groupType = null)
        {
            // An empty list would give the array [], which matches no rows; returning early also
            // skips the round trip.
            if (!accountGroupIds.Any())
            {
                return Enumerable.Empty<DataGroupHierarchy>();
            }

            if (string.IsNullOrEmpty(groupType))
            {
                return await context.DataGroupHierarchies.FromSql(
                $@"
                WITH DataGroupsHierarchy (Id, Name, ParentGroup, HLevel)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, e.Name, e.ParentGroup, 0 as HLevel
	                FROM datagroups AS e
	                JOIN OpenJson({"[" + string.Join(",", accountGroupIds.Select(d => $"{d}")) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = e.GroupAccountID
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id, e.Name, e.ParentGroup, HLevel + 1
	                FROM dbo.datagroups AS e INNER JOIN DataGroupsHierarchy AS d ON e.ParentGroup = d.Id
                )
	
	            SELECT *
	            FROM DataGroupsHierarchy 
	            ORDER BY HLevel").ToListAsync().ConfigureAwait(false);
            }

            // With a group type, only the starting groups must match it; the recursive step has no
            // GroupType filter, so their descendants of any type are included.
            return await context.DataGroupHierarchies.FromSql(
                $@"
                WITH DataGroupsHierarchy (Id, Name, ParentGroup, HLevel)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, e.Name, e.ParentGroup, 0 as HLevel
	                FROM datagroups AS e
	                JOIN OpenJson({"[" + string.Join(",", accountGroupIds.Select(d => $"{d}")) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = e.GroupAccountID
                    WHERE e.GroupType = {groupType}
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id, e.Name, e.ParentGroup, HLevel + 1
	                FROM dbo.datagroups AS e INNER JOIN DataGroupsHierarchy AS d ON e.ParentGroup = d.Id
                )
	
	            SELECT *
	            FROM DataGroupsHierarchy 
	            ORDER BY HLevel").ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The anchor joins on ParentGroup, so level 0 holds the direct children of the given
        /// groups, not the groups themselves. For ids [5], the children of 5 come back at HLevel 0
        /// and their children at 1.
        /// </summary>
        public static async Task<IEnumerable<DataGroupHierarchy>> GetDataGroupHierarchyByDataGroups(IxraNix context, IEnumerable<long> dataGroupIds)
        {
            if (!dataGroupIds.Any())
            {
                return Enumerable.Empty<DataGroupHierarchy>();
            }
            return await context.DataGroupHierarchies.FromSql(
                $@"
                WITH DataGroupsHierarchy (Id, Name, ParentGroup, HLevel)
                AS
                (
                -- Anchor member definition
	                SELECT e.Id, e.Name, e.ParentGroup, 0 as HLevel
	                FROM datagroups AS e
	                JOIN OpenJson({"[" + string.Join(",", dataGroupIds.Select(d => $"{d}")) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = e.ParentGroup
	                UNION ALL
                -- Recursive member definition
	                SELECT e.Id, e.Name, e.ParentGroup, HLevel + 1
	                FROM dbo.datagroups AS e INNER JOIN DataGroupsHierarchy AS d ON e.ParentGroup = d.Id
                )
	
	            SELECT *
	            FROM DataGroupsHierarchy
	            ORDER BY HLevel").ToListAsync().ConfigureAwait(false);
        }

        public static async Task<IEnumerable<PlayerHierarchy>> GetPlayersBreadcrumbs(IxraNix context, IEnumerable<long> playersIds)
        {
            if (!playersIds.Any())
            {
                return Enumerable.Empty<PlayerHierarchy>();
            }
            // The ids go to dbo.GetPlayersBreadcrumbs as one comma-separated string parameter, for
            // example "12,40", and each row's Name is mapped into Hierarchy.
            var arrayLong = string.Join(",", playersIds.Select(d => $"{d}"));
            return await context.PlayerHierarchies.FromSql(
                $@"
                WITH DataGroupsHierarchy (Id, Hierarchy)
                AS
                (
                    SELECT e.Id, e.Name as Hierarchy
                    FROM dbo.GetPlayersBreadcrumbs({arrayLong}) AS e
                )
                SELECT *
                FROM DataGroupsHierarchy").ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The CTE column list binds by position, so its third and fourth columns take the two
        /// literal zeros: every row has ParentGroup 0 and HLevel 0, with only Id and Name coming
        /// from the function.
        /// </summary>
        public static async Task<IEnumerable<AccountGroupHierarchy>> GetAccountGroupsBreadcrumbs(IxraNix context, IEnumerable<long> groupsIds)
        {
            if (!groupsIds.Any())
            {
                return Enumerable.Empty<AccountGroupHierarchy>();
            }

            var arrayLong = string.Join(",", groupsIds.Select(d => $"{d}"));
            return await context.AccountGroupHierarchies.FromSql(
                $@"
                WITH DataGroupsHierarchy (Id, Name, ParentGroup, HLevel)
                AS
                (
                    SELECT e.Id, e.Name, 0 as HLevel, 0 as ParentGroup
                    FROM dbo.GetAccountGroupsBreadcrumbs({arrayLong}) AS e
                )
                SELECT *
                FROM DataGroupsHierarchy").ToListAsync().ConfigureAwait(false);
        }
    }
}
