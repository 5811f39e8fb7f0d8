/*
 * Builds and restores a signed-in user's authorization state: permission claims, playlist,
 * timezone and alert preferences, and an access graph of account groups, objects and licences.
 * GetAccessGraphAsync loads the user, merges direct and role permissions, and turns them into
 * claims through ParseUserPermissions. It then grows a UserAccessGraph from the user's group
 * ancestry downward, adds linked groups and special object permissions, and derives licence flags.
 * SetAccessGraphAsync restores the same fields from a stored graph, and RefreshRightsAsync writes
 * Id and Permissions back into the graph. CheckPermission and the HandleRequirementAsync overloads
 * then answer checks against the claims held in User.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.Hierarchy;
using Calvora.DAL.Entities;
using Calvora.DAL.Utils;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identities;
using static Calvora.EvtaVel.BusinessLayer.Licences.LicencesTypesPermissions;
using Calvora.EvtaVel.BusinessLayer.Licences;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Utils.Hierarchy;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;
using System.Threading.Tasks;
using Calvora.Common.Fonts;

namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    public class UserIdentity : IdentityWithHandlers
    {
        /// <summary>
        /// Claim type under which each permission is stored in User; both CheckPermission overloads
        /// match only claims of this type, so permissions added under another type are never seen.
        /// </summary>
        public const string ClaimType = "UserPermission";

        /// <summary>
        /// Used only by the WebPermission overload of ParseUserPermissions to map each
        /// WebPermission to an EvvavioPermission.
        /// </summary>
        private IMapper _mapper;

        /// <summary>
        /// Stays 0 with the internal constructor until SetAccessGraphAsync parses it from the graph
        /// key.
        /// </summary>
        public long Id { get; protected set; }
        /// <summary>
        /// Null until one of the ParseUserPermissions overloads runs, then a read-only list;
        /// RefreshRightsAsync calls ToDictionary on it, so it must be set by then, and two entries
        /// with the same Id would make that call throw.
        /// </summary>
        public IEnumerable<EvvavioPermission> Permissions { get; private set; }
        /// <summary>
        /// For example, Id 42 gives "UserIdentity_42".
        /// </summary>
        public override string UniqueIdentifier => $"{nameof(UserIdentity)}_{this.Id}";

        public bool PlaylistClipsOpenedByDefault { get; private set; }

        public bool PlaylistFilterExpiredClipsByDefault { get; private set; }

        public bool PlaylistFilterDisabledClipsByDefault { get; private set; }

        public bool TermsAndConditionAccepted { get; private set; }

        public string Timezone { get; set; }

        /// <summary>
        /// Computed by AlertsManager from the user's alert preferences in GetAccessGraphAsync and
        /// copied into the graph, so SetAccessGraphAsync can restore it.
        /// </summary>
        public List<AlertCode> ValidAlertCodes { get; set; }

        public bool EnableNotifications { get; set; }

        /// <summary>
        /// Not public, it shouldn't be used when id is necessary empty because there is no user logged in.
        /// Use the other constructor to pass an empty userId.
        /// </summary>
        internal UserIdentity(IMapper mapper, ClaimsPrincipal user = null)
        {
            this.User = user;
            this._mapper = mapper;
        }

        public UserIdentity(long userId, IMapper mapper, ClaimsPrincipal user = null)
        {
            this.Id = userId;
            this.User = user;
            _mapper = mapper;
        }

        /// <summary>
        /// RefreshId runs first so the base refresh sees the current Id. Afterwards Key and
        /// Permissions are written in the same shape SetAccessGraphAsync reads back: the key is
        /// parsed with long.Parse, and the dictionary of Id to (Module, PermissionKey) feeds the
        /// dictionary overload of ParseUserPermissions.
        /// </summary>
        public async override Task RefreshRightsAsync(IxraNix context)
        {
            await RefreshId(context).ConfigureAwait(false);
            await base.RefreshRightsAsync(context).ConfigureAwait(false);
            this.AccessGraph.Key = Id.ToString();
            this.AccessGraph.Permissions = Permissions.ToDictionary(p => p.Id, p => new KeyValuePair<string, string>(p.Module, p.PermissionKey));
        }

        /// <summary>
        /// Expects a UserAccessGraph; with any other AccessGraph each `as` cast yields null and the
        /// property reads throw NullReferenceException.
        /// </summary>
        public async override Task SetAccessGraphAsync(AccessGraph accessGraph, IxraNix context)
        {
            this.AccountGroupId = accessGraph.MainAccountGroupId;
            this.PlaylistFilterDisabledClipsByDefault = (accessGraph as UserAccessGraph).PlaylistFilterDisabledClipsByDefault;
            this.PlaylistClipsOpenedByDefault = (accessGraph as UserAccessGraph).PlaylistClipsOpenedByDefault;
            this.PlaylistFilterExpiredClipsByDefault = (accessGraph as UserAccessGraph).PlaylistFilterExpiredClipsByDefault;
            this.Timezone = (accessGraph as UserAccessGraph).Timezone;
            this.ValidAlertCodes = (accessGraph as UserAccessGraph).ValidAlertCodes;
            this.EnableNotifications = (accessGraph as UserAccessGraph).EnableNotifications;
            // An Id already given to the constructor wins over the graph key; long.Parse throws on
            // a key that is not a whole number.
            if (this.Id == 0 && accessGraph.Key != null)
            {
                this.Id = long.Parse(accessGraph.Key);
            }
            // Claims are rebuilt only when none were parsed yet; a graph with an empty permission
            // dictionary leaves Permissions null and User unchanged.
            if (this.Permissions == null && accessGraph.Permissions.Any())
            {
                ParseUserPermissions(accessGraph.Permissions);
            }
            // Runs after the fields above are restored, so a RefreshId override and the base call
            // see them.
            await RefreshId(context).ConfigureAwait(false);
            await base.SetAccessGraphAsync(accessGraph, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Virtual hook awaited in both RefreshRightsAsync and SetAccessGraphAsync; this default
        /// finishes at once and leaves Id unchanged.
        /// </summary>
        protected virtual Task RefreshId(IxraNix context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces User with a new principal holding one identity whose claims are p.ToString()
        /// for each permission, so every earlier claim, including "groups", is gone afterward. The
        /// identity has no authentication type, so its IsAuthenticated is false.
        /// </summary>
        protected void ParseUserPermissions(IEnumerable<WebPermission> list)
        {
            var claimsIdentity = new ClaimsIdentity(list.Select(p => new Claim(ClaimType, p.ToString())));
            User = new ClaimsPrincipal(new List<ClaimsIdentity> { claimsIdentity });
            Permissions = list.Select(p => _mapper.Map<EvvavioPermission>(p)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Claim values are Module + "." + PermissionKey, so ("Templates", "EditTemplate") gives
        /// "Templates.EditTemplate", the exact string CheckPermission compares. Permission Ids come
        /// from the dictionary keys.
        /// </summary>
        protected void ParseUserPermissions(Dictionary<long, KeyValuePair<string, string>> list)
        {
            var claimsIdentity = new ClaimsIdentity(list.Select(p => new Claim(ClaimType, p.Value.Key + "." + p.Value.Value)));
            User = new ClaimsPrincipal(new List<ClaimsIdentity> { claimsIdentity });
            Permissions = list.Select(p => new EvvavioPermission { Id = p.Key, Module = p.Value.Key, PermissionKey = p.Value.Value }).ToList().AsReadOnly();
        }

        /// <summary>
        /// Obtains all the group of account that the user is linked, obtains all the tree hierarchy of that groups and its special permissions.
        /// </summary>
        protected async override Task<AccessGraph> GetAccessGraphAsync(IxraNix context)
        {
            // Untracked projection of the single row for this.Id; Permissions here are only the
            // web permissions linked directly to the user, before roles are merged in.
            var user = await context.Iusers
                .AsNoTracking()
                .Where(p => p.Id == this.Id)
                .Select(u => new UserWithAccountGroupAndPermissions
                {
                    Id = u.Id,
                    GroupAccount = u.GroupAccount,
                    UserName = u.UserName,
                    Timezone = u.Timezone,
                    UserObjectSpecialPermissions = u.UserObjectSpecialPermissions,
                    PlaylistClipsOpenedByDefault = u.PlaylistClipsOpenedByDefault,
                    PlaylistFilterExpiredClipsByDefault = u.PlaylistFilterExpiredClipsByDefault,
                    PlaylistFilterDisabledClipsByDefault = u.PlaylistFilterDisabledClipsByDefault,
                    PlayerAlertUserPreferences = u.PlayerAlertUserPreferences,
                    Permissions = u.LinkIuserWebPermissions
                        .Select(l=> l.WebPermission)
                        .ToList()
                })
                .FirstOrDefaultAsync().ConfigureAwait(false);

            // Read now because ParseUserPermissions further down replaces User and drops these
            // "groups" claims.
            var claims = User.Claims
                .Where(c => c.Type == "groups")
                .Select(c => c.Value)
                .ToList();

            // A role applies when it is linked to the user directly, or when it belongs to the
            // user's own group account and one of its role-group links has a Value found among the
            // "groups" claims. Each such role contributes all of its web permissions, so the list
            // can repeat entries.
            var roles = await context.Roles
                .Where(r =>
                    r.LinkIuserRoles.Any(r => r.IuserId == user.Id) ||
                    (r.GroupAccountId == user.GroupAccount.Id && r.LinkRoleGroups.Any(o => claims.Contains(o.Value))))
                .SelectMany(l => l.LinkRoleWebPermissions.Select(r => r.WebPermission))
                .ToListAsync().ConfigureAwait(false);


            // PermissionComparer treats permissions with equal ToString() as one, so a permission
            // granted both directly and through a role, or through two roles, appears once.
            user.Permissions = user.Permissions
            .Union(roles, new PermissionComparer()) // Iuser and its group Role
            .ToList();

            AccountGroupId = user.GroupAccount.Id;
            PlaylistClipsOpenedByDefault = user.PlaylistClipsOpenedByDefault;
            PlaylistFilterExpiredClipsByDefault = user.PlaylistFilterExpiredClipsByDefault;
            PlaylistFilterDisabledClipsByDefault = user.PlaylistFilterDisabledClipsByDefault;
            Timezone = user.Timezone;
            ValidAlertCodes = AlertsManager.GetValidAlertCodesForUser(user.PlayerAlertUserPreferences);
            // In-app notifications follow the ReceiveInApp preference.
            EnableNotifications = user.PlayerAlertUserPreferences.ReceiveInApp;
            // EVVAVIOAdmin.AllPermissions grants every web permission in the database, replacing the
            // merged list.
            if (user.Permissions.Any(p => p.PermissionKey == "AllPermissions" && p.Module == "EVVAVIOAdmin"))
            {
                // Replaces the merged list with every WebPermissions row, so the claims built next
                // cover all permissions.
                user.Permissions = await context.WebPermissions.ToListAsync().ConfigureAwait(false);
            }

            // From here User holds only permission claims.
            this.ParseUserPermissions(user.Permissions);
            var userAccessGraph = new UserAccessGraph(user.UserName);
            userAccessGraph.ExpirationDate = user.GroupAccount.ExpirationDate;
            // The user root is always traversable; read, write and delete are granted on group
            // nodes below.
            userAccessGraph.CanTraverse = true;
            userAccessGraph.MainAccountGroupId = user.GroupAccount.Id;
            userAccessGraph.PlaylistClipsOpenedByDefault = user.PlaylistClipsOpenedByDefault;
            userAccessGraph.PlaylistFilterDisabledClipsByDefault = user.PlaylistFilterDisabledClipsByDefault;
            userAccessGraph.PlaylistFilterExpiredClipsByDefault = user.PlaylistFilterExpiredClipsByDefault;
            userAccessGraph.Timezone = user.Timezone;
            userAccessGraph.ValidAlertCodes = ValidAlertCodes;
            userAccessGraph.EnableNotifications = EnableNotifications;

            // Walks ParentGroup upward with one FindAsync per level, inserting at index 0 so the
            // list ends topmost-first: group C under B under A gives [A, B, C].
            var groupAccount = user.GroupAccount;
            var mainGroupAccount = new List<GroupAccount>
            {
                groupAccount
            };
            while (groupAccount.ParentGroup != null)
            {
                groupAccount = await context.GroupAccounts.FindAsync(groupAccount.ParentGroup).ConfigureAwait(false);
                mainGroupAccount.Insert(0, groupAccount);
            }

            // Each ParseGroupToAccessGraph call receives the previous result, starting from the
            // user root, so the chain runs from the topmost ancestor to the user's own group, and
            // finalGraph ends on the result for that group.
            var finalGraph = (AccessGraph)userAccessGraph;
            foreach (var g in mainGroupAccount)
            {
                finalGraph = ParseGroupToAccessGraph(finalGraph, g, true);
            }
            // Full rights on the user's own group; AddGroupChildrenToGraph then copies these
            // rights to every descendant it adds, because it passes this node to SetPermission.
            finalGraph.CanRead = true;
            finalGraph.CanDelete = true;
            finalGraph.CanWrite = true;
            await AddGroupChildrenToGraph(finalGraph, user.GroupAccount.Id, userAccessGraph, context).ConfigureAwait(false);

            // Groups linked to the user directly, beyond the user's own group; each one gets full
            // rights and its subtree below.
            var userObjectsPermissions = await context.LinkIUserGroupAccounts
              .AsNoTracking()
              .Include(l=>l.GroupAccount)
              .Where(l => l.IuserId == user.Id)
              .Select(l=>l.GroupAccount)
              .ToListAsync().ConfigureAwait(false);

            foreach(var n in userObjectsPermissions)
            {
                // Nodes that ParseUpwardHierarchy returns as null are skipped, with no rights and
                // no children added.
                var node = await ParseUpwardHierarchy(n, userAccessGraph, context, false).ConfigureAwait(false);
                if(node != null)
                {
                    node.CanRead = true;
                    node.CanDelete = true;
                    node.CanWrite = true;

                    await AddGroupChildrenToGraph(node, n.Id, userAccessGraph, context).ConfigureAwait(false);
                }
            }

            // Holders of EVVAVIOAdmin.AllPermissions skip special permissions, so per-object
            // restrictions never narrow their access.
            if (User.Claims.FirstOrDefault(c => c.Value == "EVVAVIOAdmin.AllPermissions") == null)
            {
                // mainGroupAccount includes the user's own group, so parentIds covers it and every
                // ancestor.
                var parentIds = mainGroupAccount.Select(p => p.Id);
                // Takes rules set on the user's own group, plus rules on that group or any
                // ancestor whose AllDescendants is 1 and so reach down to it.
                var groupObjectsPermissions = await context.GroupObjectSpecialPermissions
                    .Where(p => p.GroupAccountId == user.GroupAccount.Id ||
                                ((int)p.AllDescendants == 1 && parentIds.Contains(p.GroupAccountId)))
                    .ToListAsync().ConfigureAwait(false);
                // Group rules for an object the user also has a personal rule on (same ObjectId
                // and ObjectType) are dropped, so the user rule applied afterward decides that
                // object alone.
                groupObjectsPermissions.RemoveAll(g => user.UserObjectSpecialPermissions.Where(u => u.ObjectId == g.ObjectId && u.ObjectType == g.ObjectType).Count() > 0);
                await AddGroupObjectsSpecialPermission(groupObjectsPermissions, userAccessGraph, context, user.UserObjectSpecialPermissions.ToList()).ConfigureAwait(false);

                // User rules go last, so their flags overwrite any the group rules set on the same
                // node.
                await AddUserObjectsSpecialPermission(user.UserObjectSpecialPermissions.ToList(), userAccessGraph, context, groupObjectsPermissions).ConfigureAwait(false);
            }
            // For each node two levels below the user root, copies its licence flags onto every
            // AccountGroup node in its flat hierarchy. AddGroupChildrenToGraph only sets licence
            // flags on top-level groups, so this spreads them downward. ToList takes a snapshot
            // before the loop writes.
            foreach (var group in userAccessGraph.GetChildren().SelectMany(ag => ag.GetChildren()).ToList())
            {
                foreach(var child in group.FlatHierarchy.Where(child => child.NodeType == typeof(AccountGroup)).Select(ag=>ag))
                {
                    child.HasFreeTrialLicence = group.HasFreeTrialLicence;
                    child.HasStarterLicence = group.HasStarterLicence;
                    child.HasProLicence = group.HasProLicence;
                    child.HasPremiumLicence = group.HasPremiumLicence;
                    child.HasRealEstateStarterLicence = group.HasRealEstateStarterLicence;
                    child.HasRealEstateProLicence = group.HasRealEstateProLicence;
                    child.HasRealEstatePremiumLicence = group.HasRealEstatePremiumLicence;
                    child.HasRealEstateInteractiveLicence = group.HasRealEstateInteractiveLicence;
                }
            }
            

            // Gathers licence types from every top-level account group anywhere in the graph; a
            // type held by two groups is added twice, which Distinct removes below.
            var licences = new List<LicenceTypes>();
            foreach (var group in userAccessGraph.FlatHierarchy.Where(g=>g.IsTopLevelAccountGroup))
            {
                if (group.HasFreeTrialLicence)
                {
                    licences.Add(LicenceTypes.FreeTrial);
                }
                if (group.HasStarterLicence)
                {
                    licences.Add(LicenceTypes.Starter);
                }
                if (group.HasProLicence)
                {
                    licences.Add(LicenceTypes.Pro);
                }
                if (group.HasPremiumLicence)
                {
                    licences.Add(LicenceTypes.Premium);
                }
                if (group.HasRealEstateStarterLicence)
                {
                    licences.Add(LicenceTypes.RealEstateStarter);
                }
                if (group.HasRealEstateProLicence)
                {
                    licences.Add(LicenceTypes.RealEstatePro);
                }
                if (group.HasRealEstatePremiumLicence)
                {
                    licences.Add(LicenceTypes.RealEstatePremium);
                }
                if (group.HasRealEstateInteractiveLicence)
                {
                    licences.Add(LicenceTypes.RealEstateInteractive);
                }
            }

            // Enum values are cast to long so they can be compared with LicenceTypeId in the
            // permission rows.
            var licencesValues = licences.Distinct().Select(l => (long)l).ToHashSet();

            // The whole licence-permission table is loaded once, and LicenceAllows then checks it
            // in memory.
            var licencePermissions = await context.LicencesTypesPermissions.ToListAsync().ConfigureAwait(false);

            // True when any row pairs one of the held licence types with the requested feature.
            // For example, with only Pro held, a row (Pro, REPORTING) makes reporting allowed,
            // while a row (Premium, REPORTING) alone does not.
            bool LicenceAllows(LicencesTypesPermissionsTypes licence)
            {
                long licencePermissionValue = (long)licence;
                return licencePermissions.Any(l => licencesValues.Contains(l.LicenceTypeId) && l.LicencePermissionId == licencePermissionValue);
            }

            // Root flags are the union over all top-level groups, so one group holding Pro is
            // enough.
            userAccessGraph.HasFreeTrialLicence = licencesValues.Contains((long)LicenceTypes.FreeTrial);
            userAccessGraph.HasStarterLicence = licencesValues.Contains((long)LicenceTypes.Starter);
            userAccessGraph.HasProLicence = licencesValues.Contains((long)LicenceTypes.Pro);
            userAccessGraph.HasPremiumLicence = licencesValues.Contains((long)LicenceTypes.Premium);
            userAccessGraph.HasRealEstateStarterLicence = licencesValues.Contains((long)LicenceTypes.RealEstateStarter);
            userAccessGraph.HasRealEstateProLicence = licencesValues.Contains((long)LicenceTypes.RealEstatePro);
            userAccessGraph.HasRealEstatePremiumLicence = licencesValues.Contains((long)LicenceTypes.RealEstatePremium);
            userAccessGraph.HasRealEstateInteractiveLicence = licencesValues.Contains((long)LicenceTypes.RealEstateInteractive);

            userAccessGraph.LicenceCanUseReporting = LicenceAllows(LicencesTypesPermissionsTypes.REPORTING);
            userAccessGraph.LicenceCanUseWayfinding = LicenceAllows(LicencesTypesPermissionsTypes.WAYFINDDING);
            userAccessGraph.LicenceCanUseAuditLog = LicenceAllows(LicencesTypesPermissionsTypes.AUDIT_LOG);
            userAccessGraph.LicenceCanUseTemplateEdition = LicenceAllows(LicencesTypesPermissionsTypes.TEMPLATE_EDITION);
            userAccessGraph.LicenceCanUseTemplateInDisplayDelete = LicenceAllows(LicencesTypesPermissionsTypes.DISPLAY_TEMPLATE_DELETE);
            userAccessGraph.LicenceCanUseTemplateInDisplayAdd = LicenceAllows(LicencesTypesPermissionsTypes.DISPLAY_TEMPLATE_ADD);
            userAccessGraph.LicenceCanUseTemplateInDisplayEdit = LicenceAllows(LicencesTypesPermissionsTypes.DISPLAY_TEMPLATE_EDIT);
            userAccessGraph.LicenceCanUseEmergencyMessage = LicenceAllows(LicencesTypesPermissionsTypes.EMERGENCY_MESSAGE);
            userAccessGraph.LicenceCanUseAPI = LicenceAllows(LicencesTypesPermissionsTypes.API);
            userAccessGraph.LicenceCanDistributionModule = LicenceAllows(LicencesTypesPermissionsTypes.ADVANCED_DISTRIBUTION_MODULE);
            userAccessGraph.LicenceCanUseMenuRealEstate = LicenceAllows(LicencesTypesPermissionsTypes.MENU_REALESTATE);
            userAccessGraph.LicenceCanUseTemplateEditorActions = LicenceAllows(LicencesTypesPermissionsTypes.TEMPLATE_ACTIONS);
            userAccessGraph.LicenceCanUseContactSales = LicenceAllows(LicencesTypesPermissionsTypes.MENU_CONTACT_SALES);
            userAccessGraph.LicenceCanUseDataSourceManagement = LicenceAllows(LicencesTypesPermissionsTypes.DATASOURCEMANAGEMENT);
            userAccessGraph.LicenceCanUseExternalData = LicenceAllows(LicencesTypesPermissionsTypes.EXTERNAL_DATA);

            return userAccessGraph;
        }

        /// <summary>
        /// Obtains the hierarchy of the special permissions based on each level.
        /// </summary>
        private async Task AddUserObjectsSpecialPermission(List<UserObjectSpecialPermission> userObjectSpecialPermissions, AccessGraph root, IxraNix context, List<GroupObjectSpecialPermission> groupObjectsPermissions)
        {
            // For each user rule, the object's node is looked up by ObjectId and mapped type, or
            // built by ParseSpecialPermissionAsync when absent. Its four flags are then
            // overwritten from the rule, with CanTraverse following CanRead. Flags count as
            // granted only when equal to 1.
            foreach (var user in userObjectSpecialPermissions)
            {
                try
                {
                    var objectType = AccessHierarchyUtils.ObjectPermissionsObjectTypeToAccessHierarchyType((ObjectPermissionsObjectType)user.ObjectType);
                    var node = root.SearchById(user.ObjectId, objectType);
                    if (node == null)
                    {
                        node = await ParseSpecialPermissionAsync(user.ObjectId, (ObjectPermissionsObjectType)user.ObjectType, user.PermissionValue, root, context, groupObjectsPermissions, userObjectSpecialPermissions).ConfigureAwait(false);
                    }

                    if (node != null)
                    {
                        node.CanTraverse = user.CanRead == 1;
                        node.CanDelete = user.CanDelete == 1;
                        node.CanRead = user.CanRead == 1;
                        node.CanWrite = user.CanWrite == 1;
                    }
                }
                catch (System.InvalidCastException)
                {
                    //Elimina los permisos de usuario sobre objetos que no existen en la bbdd.
                }
            }
        }

        /// <summary>
        /// Gets all children of group account.
        /// </summary>
        private async Task AddGroupChildrenToGraph(AccessGraphNode parentGraph, long parentGroupId, AccessGraph root, IxraNix context)
        {
            // Loads every descendant of parentGroupId, then fetches all their entities in one
            // query into a dictionary keyed by Id for the licence and expiry fields.
            var children = await DALUtils.GetGroupAccountsHierarchy(context, parentGroupId, false).ConfigureAwait(false);
            var groupAccountIds = children.Select(g => (long)g.Id).ToList();
            var groupAccounts = await context.GroupAccounts.Where(g => groupAccountIds.Contains(g.Id)).ToDictionaryAsync(g => g.Id, g => g).ConfigureAwait(false);
            // Groups without a parent are skipped. Groups already in the graph are also skipped,
            // so overlapping subtrees from the own group and linked groups add each group once.
            foreach (var child in children.Where(c => c.ParentGroup != null))
            {
                if (root.SearchById(child.Id, typeof(AccountGroup)) == null)
                {
                    var account = groupAccounts[Convert.ToInt64(child.Id)];
                    // A child of parentGraph's own group attaches directly; any other child is
                    // attached to its parent already found in the graph. If that parent has not
                    // been added yet, parentNode is null and Add throws, so each parent must come
                    // before its children in the hierarchy list.
                    var parentNode = !child.ParentGroup.Value.Equals(parentGraph.ObjectId) ? root.SearchById(child.ParentGroup.Value, typeof(AccountGroup)) : parentGraph;
                    var node = new AccessGraph(parentNode, child.Name, Convert.ToInt64(child.Id));
                    // Rights come from parentGraph, the subtree root, not from the direct parent
                    // node.
                    node.SetPermission(parentGraph);
                    // A licence counts as held when it is unlimited or either its fixed or
                    // concurrent count is above zero: LicencesPro 0 with LicencesProConcurrent 3
                    // still sets HasProLicence.
                    if (node.IsTopLevelAccountGroup)
                    {
                        node.HasFreeTrialLicence = account.UnlimitedLicencesFreeTrial || account.LicencesFreeTrial > 0 || account.LicencesFreeTrialConcurrent > 0;
                        node.HasStarterLicence = account.UnlimitedLicencesStarter || account.LicencesStarter > 0 || account.LicencesStarterConcurrent > 0;
                        node.HasProLicence = account.UnlimitedLicencesPro || account.LicencesPro > 0 || account.LicencesProConcurrent > 0;
                        node.HasPremiumLicence = account.UnlimitedLicencesPremium || account.LicencesPremium > 0 || account.LicencesPremiumConcurrent > 0;
                        node.HasRealEstateStarterLicence = account.UnlimitedLicencesRealEstateStarter || account.LicencesRealEstateStarter > 0 || account.LicencesRealEstateStarterConcurrent > 0;
                        node.HasRealEstateProLicence = account.UnlimitedLicencesRealEstatePro || account.LicencesRealEstatePro > 0 || account.LicencesRealEstateProConcurrent > 0;
                        node.HasRealEstatePremiumLicence = account.UnlimitedLicencesRealEstatePremium || account.LicencesRealEstatePremium > 0 || account.LicencesRealEstatePremiumConcurrent > 0;
                        node.HasRealEstateInteractiveLicence = account.UnlimitedLicencesRealEstateInteractive || account.LicencesRealEstateInteractive > 0 || account.LicencesRealEstateInteractiveConcurrent > 0;
                    }
                    node.DaysRemaining = AccountGroup.GetDaysRemaining(account.ExpirationDate, account.Active);
                    node.IsActive = account.Active;
                    parentNode.Add(node);
                }
            }
        }

        /// <summary>
        /// IgnorePermissions short-circuits to true; otherwise the claim value must equal
        /// permission exactly, with case-sensitive ordinal string equality.
        /// </summary>
        public override bool CheckPermission(string permission, JalbeNorAuthorizationRequirement requirement)
        {
            return requirement.IgnorePermissions || User.Claims.Any(c => c.Type == ClaimType && c.Value == permission);
        }

        /// <summary>
        /// Same claim match without a requirement, so IgnorePermissions never applies here.
        /// </summary>
        public bool CheckPermission(string permission)
        {
            return User.Claims.Any(c => c.Type == ClaimType && c.Value == permission);
        }

        /// <summary>
        /// When the resource is this same user, IgnorePermissions is set on the requirement before
        /// the base handler runs, so any CheckPermission with that requirement passes.
        /// </summary>
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUser resource)
        {
            if (resource.Id == this.Id)
            {
                // Ignoring rights for own user, it doesn't need allow Own role.
                requirement.IgnorePermissions = true;
            }

            return base.HandleRequirementAsync(context, requirement, resource);
        }

        /// <summary>
        /// Edition operations without Templates.EditTemplate fail. Read, Create and CreateOrUpdate
        /// of a new font (Id 0) succeed; &amp;&amp; binds tighter than ||, so the Id test applies
        /// only to CreateOrUpdate. In ASP.NET Core a Fail call outweighs Succeed, so a failed edit
        /// stays failed even if it also matches. Other operations call neither and leave the
        /// outcome to other handlers.
        /// </summary>
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontStretch resource)
        {
            if (IsEditionOperation(requirement.Operation) && !this.CheckPermission("Templates.EditTemplate", requirement))
            {
                context.Fail();
            }
            if (requirement.Operation == Operations.Read || requirement.Operation == Operations.Create || requirement.Operation == Operations.CreateOrUpdate && resource.Id == 0)
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Same rules as the FontStretch handler, applied to FontStyle.
        /// </summary>
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontStyle resource)
        {
            if (IsEditionOperation(requirement.Operation) && !this.CheckPermission("Templates.EditTemplate", requirement))
            {
                context.Fail();
            }
            if (requirement.Operation == Operations.Read || requirement.Operation == Operations.Create || requirement.Operation == Operations.CreateOrUpdate && resource.Id == 0)
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Same rules as the FontStretch handler, applied to FontWeight.
        /// </summary>
        public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontWeight resource)
        {
            if (IsEditionOperation(requirement.Operation) && !this.CheckPermission("Templates.EditTemplate", requirement))
            {
                context.Fail();
            }
            if (requirement.Operation == Operations.Read || requirement.Operation == Operations.Create || requirement.Operation == Operations.CreateOrUpdate && resource.Id == 0)
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Projection target for the single user query in GetAccessGraphAsync; Permissions is later
        /// replaced by the merged or admin-wide list.
        /// </summary>
        private class UserWithAccountGroupAndPermissions
        {
            public long Id { get; set; }
            public GroupAccount GroupAccount { get; set; }
            public string UserName { get; set; }
            public IEnumerable<UserObjectSpecialPermission> UserObjectSpecialPermissions { get; set; }
            public IEnumerable<WebPermission> Permissions { get; set; }
            public bool PlaylistClipsOpenedByDefault { get; set; }
            public bool PlaylistFilterExpiredClipsByDefault { get; set; }
            public bool PlaylistFilterDisabledClipsByDefault { get; set; }
            public bool TermsAndConditionAccepted { get; set; }
            public string Timezone { get; set; }
            public PlayerAlertUserPreferences PlayerAlertUserPreferences { get; set; }
        }

        /// <summary>
        /// Equality by ToString(), so two permissions with the same string form match even if their
        /// Ids differ.
        /// </summary>
        private class PermissionComparer : IEqualityComparer<WebPermission>
        {
            public static readonly PermissionComparer Instance = new PermissionComparer();
            public bool Equals(WebPermission x, WebPermission y)
            {
                // The hash comes from the same string as Equals, keeping the two consistent, as
                // Union needs for deduplication.
                return x.ToString() == y.ToString();
            }

            public int GetHashCode(WebPermission obj)
            {
                return obj.ToString().GetHashCode();
            }
        }
    }
}
