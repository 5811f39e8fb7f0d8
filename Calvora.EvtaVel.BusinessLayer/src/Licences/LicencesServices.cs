/*
 * Answers licence questions for an account hierarchy: whether a user or player holds a permission,
 * how many days remain on an account's expiry, and how many licences of each type are still free.
 * HasAccessAsync compares licence flags from the caller's access graph, or a player's licence
 * type, against a licence-type-to-permission table. That table sits in a static list shared by
 * every instance, and player licence types sit in a per-instance map; both are filled on first use
 * and reused afterwards. GetAvailableLicencesTypesAsync also keeps the first top-level account id
 * it resolves, so later calls on the same instance reuse that hierarchy whatever accountGroupId
 * they pass.
 */
namespace Calvora.EvtaVel.BusinessLayer.Licences
{
    using Common;
    using DAL;
    using DAL.Entities;
    using Calvora.Common;
    using Calvora.Common.DataHandler;
    using Calvora.Common.Hierarchy;
    using Calvora.Common.Utils;
    using Identities;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.EntityFrameworkCore;
    using AutoMapper;
    using Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using CommonUtils = Calvora.Common.Utils.CommonUtils;

    /// <summary>
    /// Forwards the context, authorization service, mapper and repository provider to the base
    /// class and passes null for its five other dependencies.
    /// </summary>
    public class LicencesServices(
        IxraNix context,
        IAuthorizationService authorizationService,
        IRepositoryProvider repositoryProvider,
        IMapper mapper) : EvvavioBaseServices(context, authorizationService, mapper, null, null, repositoryProvider, null, null, null)
    {
        /// <summary>
        /// Maps player id to licence type id for every player row, loaded on the first PLAYER
        /// check. A player created after that load is absent, so its checks return false.
        /// </summary>
        public Dictionary<long, long> Players { get; set; }

        /// <summary>
        /// Static, so one load of the licence-type/permission rows serves every instance of the
        /// service until something assigns the property again.
        /// </summary>
        public static List<LicencesTypesPermission> LicencesTypesPermissions { get; set; }

        /// <summary>
        /// Zero means not yet resolved; the first non-zero value is kept for the instance's
        /// lifetime.
        /// </summary>
        private long TopLevelAccountGroupId { get; set; }

        /// <summary>
        /// Returns true when a licence type the object holds is paired with permissionType in the
        /// permission table. USER checks throw for anyone but the current user, and object types
        /// other than USER and PLAYER return false.
        /// </summary>
        public async Task<bool> HasAccessAsync(LicencesTypesPermissions.LicencesTypesPermissionsTypes permissionType, LicencesTypesPermissions.LicencesTypesPermissionsObjectTypes objectType, long objectId)
        {
            // A non-positive id from a user identity turns the call into a check of the current
            // user, whatever objectType was passed. For example, (perm, PLAYER, 0) becomes (perm,
            // USER, currentUserId).
            if (objectId <= 0 && Identity is not null && Identity is UserIdentity)
            {
                objectType = Calvora.EvtaVel.BusinessLayer.Licences.LicencesTypesPermissions.LicencesTypesPermissionsObjectTypes.USER;
                objectId = (Identity as UserIdentity).Id;
            }

            if (LicencesTypesPermissions is null)
            {
                LicencesTypesPermissions = await _context.LicencesTypesPermissions.ToListAsync().ConfigureAwait(false);
            }

            if (objectType == Calvora.EvtaVel.BusinessLayer.Licences.LicencesTypesPermissions.LicencesTypesPermissionsObjectTypes.USER)
            {
                var licencesTypesPermissions = LicencesTypesPermissions;

                // Only the current user's own licences can be checked, because they come from that
                // identity's access graph. Another user id, a non-user identity or a missing
                // UserAccessGraph all reach the throw below.
                if (Identity is not null && Identity is UserIdentity && objectId == (Identity as UserIdentity).Id && (Identity as UserIdentity).AccessGraph is UserAccessGraph userAccessGraph)
                {
                    // Accounts in the Evvavio group are granted every permission.
                    if (Identity.AccountGroupId == CommonUtils.EvvavioGroupId)
                    {
                        return true;
                    }

                    // The licence flags are independent, so a user holding several licences gets
                    // the union of their permissions. For example, HasProLicence true plus a row
                    // (Pro, 5) grants permission 5 even if the Starter licence lacks it.
                    if ((userAccessGraph.HasFreeTrialLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.FreeTrial).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasStarterLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.Starter).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasProLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.Pro).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasPremiumLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.Premium).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasRealEstateStarterLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.RealEstateStarter).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasRealEstateProLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.RealEstatePro).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasRealEstatePremiumLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.RealEstatePremium).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                            || (userAccessGraph.HasRealEstateInteractiveLicence && licencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == (long)LicenceTypes.RealEstateInteractive).Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any()))
                    {
                        return true;
                    }

                    return false;
                }

                // Reached for a USER check that is not on the current user with an access graph.
                throw new InvalidOperationException();
            }
            else if (objectType == Calvora.EvtaVel.BusinessLayer.Licences.LicencesTypesPermissions.LicencesTypesPermissionsObjectTypes.PLAYER)
            {
                if (Players is null)
                {
                    Players = await _context.Players.ToDictionaryAsync(p => p.Id, p => p.LicenceTypeId).ConfigureAwait(false);
                }

                long playerLicenceTypeId = 0;

                // TryGetValue writes 0 when the id is missing, so an unknown player and a player
                // whose licence type id is 0 both return false next.
                Players.TryGetValue(objectId, out playerLicenceTypeId);

                if (playerLicenceTypeId == 0)
                {
                    return false;
                }

                bool result = false;

                if (LicencesTypesPermissions is null)
                {
                    LicencesTypesPermissions = await _context.LicencesTypesPermissions.ToListAsync().ConfigureAwait(false);
                }

                // Keeps only the rows for the player's licence type. An empty result means that
                // type grants nothing, and the player is denied.
                var licencesTypesPermissions = LicencesTypesPermissions.Where(ltp => ltp.LicenceTypeId == playerLicenceTypeId).ToList();

                if (licencesTypesPermissions.Count() == 0)
                {
                    return false;
                }

                if (licencesTypesPermissions.Where(ltp => ltp.LicencePermissionId == (long)permissionType).Any())
                {
                    result = true;
                }

                return result;
            }

            // Object types other than USER and PLAYER always deny.
            return false;
        }

        /// <summary>
        /// Returns null when no active user with this name belongs to a non-deleted group account,
        /// or when the resolved account has no expiration date.
        /// </summary>
        public async Task<int?> GetFreeTrialDaysLeft(string userName)
        {
            var user = await _context.Users.Where(a => a.UserName == userName && a.Active == 1 && !a.GroupAccount.Deleted).FirstOrDefaultAsync().ConfigureAwait(false);
            if (user != null)
            {
                // FirstAsync throws if the user's group account row cannot be found.
                var userGroupAccount = await _context.GroupAccounts.Where(a => a.Id == user.GroupAccountId).FirstAsync().ConfigureAwait(false);

                // An account with no parent keeps its own expiry date.
                if (userGroupAccount.ParentGroup != null)
                {
                    // Climbs parent by parent and stops at the account whose parent is
                    // CommonUtils.EvvavioGroupId; that account's expiry date is the one used. The
                    // chain must reach that group, because FirstAsync throws when a parent row is
                    // missing.
                    while (userGroupAccount.ParentGroup != CommonUtils.EvvavioGroupId)
                    {
                        userGroupAccount = await _context.GroupAccounts.Where(ga => ga.Id == userGroupAccount.ParentGroup).FirstAsync().ConfigureAwait(false);
                    }
                }

                if (userGroupAccount.ExpirationDate != null)
                {
                    // Ceiling rounds toward positive infinity. For example, 2.3 days left gives 3,
                    // while an expiry 1.5 days ago gives -1 and one 0.5 days ago gives 0. A
                    // negative result therefore means the date has passed by at least a full day.
                    var date = userGroupAccount.ExpirationDate.Value.Subtract(DateTimeOffset.Now).TotalDays;
                    return (int)Math.Ceiling(date);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets licence availability across the entire hierarchy including descendant accounts.
        /// Returns two dictionaries: total limits (-1 = unlimited) and concurrent player limits (-1 = unlimited).
        /// Licence counts are reduced by active, non-deleted players using a dedicated licence below the top-level account.
        /// </summary>
        public virtual async Task<(Dictionary<LicenceTypes, int> licenceCounts, Dictionary<LicenceTypes, int> concurrentLimits)> GetAvailableLicencesTypesAsync(long accountGroupId, long excludePlayerId = 0)
        {
            // Each dictionary holds only the licence types the top group has bought or marked
            // unlimited, so a missing key means none of that type.
            var totalCounts = new Dictionary<LicenceTypes, int>();
            var concurrentLimits = new Dictionary<LicenceTypes, int>();

            // Find the root of the hierarchy
            if (TopLevelAccountGroupId == 0)
            {
                // Resolved once per instance; later calls skip this even when they pass a
                // different accountGroupId.
                TopLevelAccountGroupId = await HierarchyUtils.GetTopLevelAccountGroupAsync(_context, accountGroupId).ConfigureAwait(false);
            }

            // A non-positive root means no hierarchy was found, and both dictionaries come back
            // empty.
            if (TopLevelAccountGroupId <= 0)
            {
                return (totalCounts, concurrentLimits);
            }

            // Get all players below the top-level account via HierarchyUtils
            var players = await HierarchyUtils.GetAllPlayersBelowAccountGroupQuery(Identity, _context, TopLevelAccountGroupId).ConfigureAwait(false);

            // Count active players per licence type across the entire hierarchy
            var query = players
                .Where(p => !p.Deleted && !p.Site.Deleted && p.UseDedicatedLicence && p.Active == 1 && p.Id != excludePlayerId);

            // The grouping and counting run in the database. Only players that are active, not
            // deleted, on a non-deleted site and using a dedicated licence are counted. A non-zero
            // excludePlayerId leaves that one player out, raising its type's remaining count by
            // one if it qualified.
            var licenceCountsRaw = await query
                .GroupBy(p => p.LicenceTypeId)
                .Select(g => new { LicenceTypeId = g.Key, Count = g.Count() })
                .ToListAsync()
                .ConfigureAwait(false);

            // Keys are raw long licence type ids, which is why each lookup below casts the enum to
            // long.
            var activeCounts = licenceCountsRaw.ToDictionary(p => p.LicenceTypeId, p => p.Count);

            var topGroup = await _context.GroupAccounts.FirstOrDefaultAsync(g => g.Id == TopLevelAccountGroupId).ConfigureAwait(false);

            if (topGroup.LicencesFreeTrial > 0 || topGroup.UnlimitedLicencesFreeTrial)
            {
                totalCounts.Add(LicenceTypes.FreeTrial, topGroup.UnlimitedLicencesFreeTrial ? -1 : Math.Max(0, topGroup.LicencesFreeTrial - (activeCounts.TryGetValue((long)LicenceTypes.FreeTrial, out var c0) ? c0 : 0)));
            }

            if (topGroup.LicencesStarter > 0 || topGroup.UnlimitedLicencesStarter)
            {
                totalCounts.Add(LicenceTypes.Starter, topGroup.UnlimitedLicencesStarter ? -1 : Math.Max(0, topGroup.LicencesStarter - (activeCounts.TryGetValue((long)LicenceTypes.Starter, out var c1) ? c1 : 0)));
            }

            if (topGroup.LicencesPro > 0 || topGroup.UnlimitedLicencesPro)
            {
                // Remaining equals bought minus counted, floored at 0; unlimited gives -1 whatever
                // the count. For example, LicencesPro 10 with 4 counted Pro players gives 6, with
                // 12 counted gives 0, and 0 bought without the unlimited flag leaves Pro out.
                totalCounts.Add(LicenceTypes.Pro, topGroup.UnlimitedLicencesPro ? -1 : Math.Max(0, topGroup.LicencesPro - (activeCounts.TryGetValue((long)LicenceTypes.Pro, out var c2) ? c2 : 0)));
            }

            if (topGroup.LicencesPremium > 0 || topGroup.UnlimitedLicencesPremium)
            {
                totalCounts.Add(LicenceTypes.Premium, topGroup.UnlimitedLicencesPremium ? -1 : Math.Max(0, topGroup.LicencesPremium - (activeCounts.TryGetValue((long)LicenceTypes.Premium, out var c3) ? c3 : 0)));
            }

            if (topGroup.LicencesRealEstateStarter > 0 || topGroup.UnlimitedLicencesRealEstateStarter)
            {
                totalCounts.Add(LicenceTypes.RealEstateStarter, topGroup.UnlimitedLicencesRealEstateStarter ? -1 : Math.Max(0, topGroup.LicencesRealEstateStarter - (activeCounts.TryGetValue((long)LicenceTypes.RealEstateStarter, out var c4) ? c4 : 0)));
            }

            if (topGroup.LicencesRealEstatePro > 0 || topGroup.UnlimitedLicencesRealEstatePro)
            {
                totalCounts.Add(LicenceTypes.RealEstatePro, topGroup.UnlimitedLicencesRealEstatePro ? -1 : Math.Max(0, topGroup.LicencesRealEstatePro - (activeCounts.TryGetValue((long)LicenceTypes.RealEstatePro, out var c5) ? c5 : 0)));
            }

            if (topGroup.LicencesRealEstatePremium > 0 || topGroup.UnlimitedLicencesRealEstatePremium)
            {
                totalCounts.Add(LicenceTypes.RealEstatePremium, topGroup.UnlimitedLicencesRealEstatePremium ? -1 : Math.Max(0, topGroup.LicencesRealEstatePremium - (activeCounts.TryGetValue((long)LicenceTypes.RealEstatePremium, out var c6) ? c6 : 0)));
            }

            if (topGroup.LicencesRealEstateInteractive > 0 || topGroup.UnlimitedLicencesRealEstateInteractive)
            {
                totalCounts.Add(LicenceTypes.RealEstateInteractive, topGroup.UnlimitedLicencesRealEstateInteractive ? -1 : Math.Max(0, topGroup.LicencesRealEstateInteractive - (activeCounts.TryGetValue((long)LicenceTypes.RealEstateInteractive, out var c7) ? c7 : 0)));
            }

            // Concurrent players: -1 means unlimited
            if (topGroup.LicencesFreeTrialConcurrent > 0 || topGroup.UnlimitedLicencesFreeTrial)
            {
                // Each included type gets -1 whatever its concurrent count is; the count only
                // decides whether the type appears. For example, LicencesFreeTrialConcurrent 3
                // still yields FreeTrial = -1.
                concurrentLimits.Add(LicenceTypes.FreeTrial, -1);
            }

            if (topGroup.LicencesStarterConcurrent > 0 || topGroup.UnlimitedLicencesStarter)
            {
                concurrentLimits.Add(LicenceTypes.Starter, -1);
            }

            if (topGroup.LicencesProConcurrent > 0 || topGroup.UnlimitedLicencesPro)
            {
                concurrentLimits.Add(LicenceTypes.Pro, -1);
            }

            if (topGroup.LicencesPremiumConcurrent > 0 || topGroup.UnlimitedLicencesPremium)
            {
                concurrentLimits.Add(LicenceTypes.Premium, -1);
            }

            if (topGroup.LicencesRealEstateStarterConcurrent > 0 || topGroup.UnlimitedLicencesRealEstateStarter)
            {
                concurrentLimits.Add(LicenceTypes.RealEstateStarter, -1);
            }

            if (topGroup.LicencesRealEstateProConcurrent > 0 || topGroup.UnlimitedLicencesRealEstatePro)
            {
                concurrentLimits.Add(LicenceTypes.RealEstatePro, -1);
            }

            if (topGroup.LicencesRealEstatePremiumConcurrent > 0 || topGroup.UnlimitedLicencesRealEstatePremium)
            {
                concurrentLimits.Add(LicenceTypes.RealEstatePremium, -1);
            }

            if (topGroup.LicencesRealEstateInteractiveConcurrent > 0 || topGroup.UnlimitedLicencesRealEstateInteractive)
            {
                concurrentLimits.Add(LicenceTypes.RealEstateInteractive, -1);
            }

            // The two dictionaries can hold different key sets, because one is gated by bought
            // totals and the other by concurrent counts. Both share the unlimited flags.
            return (totalCounts, concurrentLimits);
        }

        /// <summary>
        /// Resolves an ID to its EvvavioUserType (Player or Iuser) based on the Iusers base table.
        /// </summary>
        public async Task<EvvavioUserType> GetUserType(long objectId)
        {
            // FirstAsync throws InvalidOperationException when no row matches. The stored numeric
            // Type is cast to the enum without checking, so a value the enum does not define comes
            // back as an unnamed enum value.
            var iuser = await _context.Iusers.FirstAsync(iu => iu.Id == objectId);
            return (EvvavioUserType)iuser.Type;
        }
    }
}
