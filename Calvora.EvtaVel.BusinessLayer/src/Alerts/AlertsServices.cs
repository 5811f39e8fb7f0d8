/*
 * Serves alert data and alert-threshold configuration for the current identity, which comes from
 * the base class. It reads and acknowledges stored alerts after checking the caller's player and
 * account-group access. It reads, saves and deletes threshold configurations and their thresholds
 * through repositories from the repository provider, running the base-class access check before
 * each repository call. It works out a player's effective thresholds by ranking every
 * configuration that applies to the player and keeping the first threshold found for each alert
 * code and sub code. It also merges a player's database alerts with alerts logged in the file
 * store, and fills in hierarchy paths for alert resource names.
 */
using AutoMapper;
using Azure.Core;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Hierarchy;
using Calvora.DAL.Entities;
using Calvora.DAL.Utils;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AccountGroup = Calvora.Common.AccountGroup;
using PlayerDefinition = Calvora.EvtaVel.Products.Player.PlayerDefinition;
using Site = Calvora.EvtaVel.Products.Site;
using ThresholdsConfiguration = Calvora.EvtaVel.Alerts.ThresholdsConfiguration;
using ThresholdsConfigurationThreshold = Calvora.EvtaVel.Alerts.ThresholdsConfigurationThreshold;

namespace Calvora.EvtaVel.BusinessLayer.Alerts
{
    using Player = Calvora.DAL.Entities.Player;
    /// <summary>
    /// Depends on the database context, the mapper, the repository provider and the file store
    /// manager, all handed to the base class; other base constructor arguments are passed as null.
    /// </summary>
    public class AlertsServices : EvvavioBaseServices
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsServices"/> class.
        /// </summary>
        /// <param name="context">Database context. Cannot be <c>null</c>.</param>
        /// <param name="authorizationService">The <see cref="IAuthorizationService"/></param>
        /// <param name="repositoryProvider">The <see cref="IRepositoryProvider"/></param>
        /// <param name="mapper">The <see cref="IMapper"/></param>
        /// <param name="fileStoreManager">The <see cref="IFileStoreManager"/></param>
        public AlertsServices(
            IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IFileStoreManager fileStoreManager
        ) : base(context, authorizationService, mapper, null, fileStoreManager, repositoryProvider, null, null, null)
        {
        }

        /// <summary>
        /// Gets the alert by identifier.
        /// </summary>
        /// <param name="alertId">The alert identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <exception cref="Calvora.EvtaVel.BusinessLayer.Authorizations.AuthorizationException">
        /// {nameof(Player)} - {dbAlert.PlayerId.ToString()} - {Operations.Read.ToString()}
        /// or
        /// {nameof(AccountGroup)} - {dbAlert.GroupAccountId.ToString()} - {Operations.Read.ToString()}
        /// </exception>
        public async Task<BaseAlert> GetAlertById(long alertId)
        {
            // Alert reads are limited to user identities; a player identity or any other identity
            // type gets NotSupportedException.
            if (this.Identity is not UserIdentity)
            {
                throw new NotSupportedException();
            }

            var __ = (this.Identity as UserIdentity).Id;
            // Looks the alert up by id only; FirstOrDefaultAsync yields null when no row matches.
            var dbAlert = await _context.Alerts
                .Where(a => a.Id == alertId)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            // A missing id returns null before any permission check is made.
            if (dbAlert == null)
            {
                return null;
            }

            // Holders of the "EVVAVIOAdmin.AllPermissions" permission skip both the player check
            // and the group check below.
            if (!(this.Identity as UserIdentity).CheckPermission("EVVAVIOAdmin.AllPermissions"))
            {
                // Short-circuit evaluation means the accessible-player set is fetched only for
                // alerts that carry a PlayerId; the alert's player must be in that set.
                if (dbAlert.PlayerId.HasValue && !(await HierarchyUtils.GetAllAccessiblePlayersAsync(this.Identity, this._context).ConfigureAwait(false)).Contains(dbAlert.PlayerId.Value))
                {
                    throw new AuthorizationException(typeof(PlayerDefinition), dbAlert.PlayerId.ToString(), Operations.Read);
                }

                if (dbAlert.GroupAccountId.HasValue)
                {
                    // A group missing from the access graph, or a node that is not an
                    // AccessObjectNode, leaves node null; null?.CanRead is then not true, so the
                    // caller is refused. An alert with both a player and a group must pass both
                    // checks.
                    var node = this.Identity.GetAccessGraph().SearchById(dbAlert.GroupAccountId.Value, typeof(AccountGroup)) as AccessObjectNode;
                    if (node?.CanRead != true)
                    {
                        throw new AuthorizationException(typeof(AccountGroup), dbAlert.GroupAccountId.ToString(), Operations.Read);
                    }
                }
            }

            // Copies the entity into the alert model through AutoMapper.
            return this._mapper.Map<BaseAlert>(dbAlert);
        }

        /// <summary>
        /// Acknowledges the alert.
        /// </summary>
        /// <param name="alertId">The alert id.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <exception cref="Calvora.EvtaVel.BusinessLayer.Authorizations.AuthorizationException">
        /// {nameof(Player)} - {dbAlert.PlayerId.ToString()} - {Operations.Read.ToString()}
        /// or
        /// {nameof(AccountGroup)} - {dbAlert.GroupAccountId.ToString()} - {Operations.Read.ToString()}
        /// </exception>
        public async Task<DateTimeOffset?> AcknowledgeAlertAsync(long alertId)
        {
            // Only user identities can acknowledge, because the user's Id is stored as the
            // acknowledger.
            if (this.Identity is not UserIdentity)
            {
                throw new NotSupportedException();
            }

            var userId = (this.Identity as UserIdentity).Id;
            // AsTracking makes the property changes below visible to SaveChangesAsync. The filter
            // on unacknowledged alerts means a second call for the same alert finds nothing and
            // returns null instead of the first acknowledgement date.
            var dbAlert = await _context.Alerts
                .AsTracking()
                .Where(a => a.Id == alertId && !a.AcknowledgedByUserId.HasValue)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            if (dbAlert == null)
            {
                return null;
            }

            // Uses the same permission rules as GetAlertById, except the accessible-player set is
            // loaded even when the alert has no PlayerId.
            if (!(this.Identity as UserIdentity).CheckPermission("EVVAVIOAdmin.AllPermissions"))
            {
                var accessiblePlayers = await HierarchyUtils.GetAllAccessiblePlayersAsync(this.Identity, this._context).ConfigureAwait(false);

                if (dbAlert.PlayerId.HasValue)
                {
                    if (!accessiblePlayers.Contains(dbAlert.PlayerId.Value))
                    {
                        throw new AuthorizationException(typeof(PlayerDefinition), dbAlert.PlayerId.ToString(), Operations.Read);
                    }
                }
                if (dbAlert.GroupAccountId.HasValue)
                {
                    var node = this.Identity.GetAccessGraph().SearchById(dbAlert.GroupAccountId.Value, typeof(AccountGroup)) as AccessObjectNode;
                    if (node?.CanRead != true)
                    {
                        throw new AuthorizationException(typeof(AccountGroup), dbAlert.GroupAccountId.ToString(), Operations.Read);
                    }
                }
            }

            // DateTimeOffset.Now records server local time together with its offset.
            dbAlert.AcknowledgedDate = DateTimeOffset.Now;
            dbAlert.AcknowledgedByUserId = userId;
            // The acknowledgement is saved only after every access check has passed; the returned
            // value is the date that was just stored.
            await _context.SaveChangesAsync().ConfigureAwait(false);

            return dbAlert.AcknowledgedDate;
        }

        /// <summary>
        /// Gets the thresholds configuration by group identifier.
        /// </summary>
        /// <param name="accountGroupId">The account group identifier.</param>
        /// <param name="validateAccess">if set to <c>true</c> [validate access].</param>
        /// <returns></returns>
        public async Task<IEnumerable<ThresholdsConfiguration>> GetThresholdsConfigurationByGroupIdAsync(long accountGroupId, bool validateAccess)
        {
            // With validateAccess set, the base-class read check runs on a stub AccountGroup that
            // carries only the Id.
            if (validateAccess)
            {
                await this.CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);
            }

            // Uses the related repository keyed by AccountGroup and List<ThresholdsConfiguration>,
            // queried with the group id. The as cast yields null if the repository returns some
            // other type.
            return await this._repositoryProvider
                .GetRepositoryRelated(typeof(AccountGroup), typeof(List<ThresholdsConfiguration>))
                .GetAsync(accountGroupId)
                .ConfigureAwait(false) as IEnumerable<ThresholdsConfiguration>;
        }

        /// <summary>
        /// Deletes the thresholds configuration.
        /// </summary>
        /// <param name="thresholdsConfigurationId">The thresholds configuration identifier.</param>
        /// <returns></returns>
        public async Task<DeleteResult> DeleteThresholdsConfigurationAsync(long thresholdsConfigurationId)
        {
            // A stub holding only the Id is enough for both the access check and the repository
            // delete.
            var thresholdsConfiguration = new ThresholdsConfiguration { Id = thresholdsConfigurationId };
            // The delete check runs before DeleteAsync, so an exception from it prevents the
            // deletion.
            await this.CheckAccessToEntityAsync(thresholdsConfiguration, Operations.Delete).ConfigureAwait(false);
            return await this._repositoryProvider
                .GetRepository(typeof(ThresholdsConfiguration))
                .DeleteAsync(thresholdsConfiguration)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the thresholds configuration asynchronous.
        /// </summary>
        /// <param name="thresholdsConfiguration">The thresholds configuration.</param>
        /// <param name="resourcesToDelete">The resources to delete.</param>
        /// <returns></returns>
        public async Task<SaveResult> SaveThresholdsConfigurationAsync(
            ThresholdsConfiguration thresholdsConfiguration,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // Checks create-or-update rights on the configuration and delete rights on
            // resourcesToDelete before PersistAsync receives both. resourcesToDelete defaults to
            // null.
            await this.CheckAccessToEntityAsync(thresholdsConfiguration, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await this._repositoryProvider.GetRepository(typeof(ThresholdsConfiguration)).PersistAsync(thresholdsConfiguration, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Saves the thresholds configuration threshold asynchronous.
        /// </summary>
        /// <param name="thresholdsConfigurationThreshold">The thresholds configuration threshold.</param>
        /// <param name="resourcesToDelete">The resources to delete.</param>
        /// <returns></returns>
        public async Task<SaveResult> SaveThresholdsConfigurationThresholdAsync(
            ThresholdsConfigurationThreshold thresholdsConfigurationThreshold,
            IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // Uses the same two-step check as SaveThresholdsConfigurationAsync, applied to a
            // single threshold and its related deletions.
            await this.CheckAccessToEntityAsync(thresholdsConfigurationThreshold, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await this._repositoryProvider.GetRepository(typeof(ThresholdsConfigurationThreshold)).PersistAsync(thresholdsConfigurationThreshold, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the thresholds configuration threshold asynchronous.
        /// </summary>
        /// <param name="thresholdsConfigurationThresholdId">The thresholds configuration threshold identifier.</param>
        /// <returns></returns>
        public async Task<DeleteResult> DeleteThresholdsConfigurationThresholdAsync(long thresholdsConfigurationThresholdId)
        {
            var thresholdsConfigurationThreshold = new ThresholdsConfigurationThreshold { Id = thresholdsConfigurationThresholdId };
            // The access check runs before DeleteAsync, so an exception from it prevents the
            // deletion.
            await this.CheckAccessToEntityAsync(thresholdsConfigurationThreshold, Operations.Delete).ConfigureAwait(false);
            return await this._repositoryProvider
                .GetRepository(typeof(ThresholdsConfigurationThreshold))
                .DeleteAsync(thresholdsConfigurationThreshold)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the thresholds configuration by identifier.
        /// </summary>
        /// <param name="thresholdsConfigurationId">The thresholds configuration identifier.</param>
        /// <param name="validateAccess">if set to <c>true</c> [validate access].</param>
        /// <returns></returns>
        public async Task<ThresholdsConfiguration> GetThresholdsConfigurationById(long thresholdsConfigurationId, bool validateAccess = true)
        {

            // validateAccess defaults to true here, unlike
            // GetThresholdsConfigurationByGroupIdAsync, where it must be passed.
            if (validateAccess)
            {
                await this.CheckAccessToEntityAsync(new ThresholdsConfiguration { Id = thresholdsConfigurationId }, Operations.Read).ConfigureAwait(false);
            }

            // The as cast gives null if the repository returns nothing or a different type.
            return await this._repositoryProvider
                .GetRepository(typeof(ThresholdsConfiguration))
                .GetAsync(thresholdsConfigurationId)
                .ConfigureAwait(false) as ThresholdsConfiguration;
        }


        /// <summary>
        /// Gets the thresholds configuration threshold by identifier.
        /// </summary>
        /// <param name="thresholdsConfigurationThresholdId">The thresholds configuration threshold identifier.</param>
        /// <param name="validateAccess">if set to <c>true</c> [validate access].</param>
        /// <returns></returns>
        public async Task<ThresholdsConfigurationThreshold> GetThresholdsConfigurationThresholdById(long thresholdsConfigurationThresholdId, bool validateAccess = true)
        {

            // The read check runs on a stub threshold that carries only the Id.
            if (validateAccess)
            {
                await this.CheckAccessToEntityAsync(new ThresholdsConfigurationThreshold { Id = thresholdsConfigurationThresholdId }, Operations.Read).ConfigureAwait(false);
            }

            // The as cast gives null if the repository returns nothing or a different type.
            return await this._repositoryProvider
                .GetRepository(typeof(ThresholdsConfigurationThreshold))
                .GetAsync(thresholdsConfigurationThresholdId)
                .ConfigureAwait(false) as ThresholdsConfigurationThreshold;
        }

        /// <summary>
        /// Gets the thresholds for player asynchronous.
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <returns>Deduplicated, priority-ordered threshold list for the player
        /// (most specific source wins per alert code / sub code).</returns>
        /// <exception cref="System.NotSupportedException">Only a player can request its effective thresholds</exception>
        public async Task<List<ThresholdsConfigurationThreshold>> GetThresholdsForPlayerAsync(long playerId)
        {
            // Requires a player identity; the playerId argument is not compared with that identity
            // here.
            if (this.Identity is not PlayerIdentity)
            {
                throw new NotSupportedException("Only a player can request its effective thresholds");
            }

            // Keyed by alert code and sub code, where a null SubCode is a separate key from any
            // value. The first threshold stored under a key wins, so insertion order decides
            // precedence.
            var thresholds = new Dictionary<(int AlertCode, int? SubCode), ThresholdsConfigurationThreshold>();

            // Projects only the three fields the filter and ranking need. A missing player raises
            // KeyNotFoundException rather than returning an empty list.
            var playerInfo = await _context.Players
                .Where(p => p.Id == playerId)
                .Select(p => new Player
                {
                    ThresholdsConfigurationId = p.ThresholdsConfigurationId,
                    MainPowerSource = p.MainPowerSource,
                    ProductType = p.ProductType
                })
                .FirstOrDefaultAsync().ConfigureAwait(false) ?? throw new KeyNotFoundException($"Player {playerId} not found");

            // Walks from the identity's own account group up through Parent links, stopping at a
            // null node or the node whose ObjectId is -1. For group 42 under group 7 under that
            // top node, the list becomes [42, 7], nearest group first.
            AccessGraphNode currentNode = this.Identity.GetAccessGraph().SearchById(this.Identity.AccountGroupId);
            var accountGroupIds = new List<long>();

            while (currentNode != null && !currentNode.ObjectId.Equals(-1))
            {
                accountGroupIds.Add(Convert.ToInt64(currentNode.ObjectId));
                currentNode = currentNode.Parent;
            }

            // Candidates are the configuration assigned to the player, plus default configurations
            // of any group in the chain. A default qualifies only if its power-source and
            // player-type lists are empty, meaning they apply to all, or contain the player's
            // value.
            var allConfigs = await _context.ThresholdsConfigurations
                .Where(c => c.Id == playerInfo.ThresholdsConfigurationId ||
                            (accountGroupIds.Contains(c.GroupAccountId) &&
                             c.IsDefault &&
                             (c.PlayerPowerSources.Count == 0 || c.PlayerPowerSources.Contains(playerInfo.MainPowerSource)) &&
                             (c.PlayerTypes.Count == 0 || c.PlayerTypes.Contains((int)playerInfo.ProductType))))
                 .ToListAsync().ConfigureAwait(false);

            var alphaNumComparer = new AlphanumComparator();

            // Ranks the candidates in this order: the player's assigned configuration (true sorts
            // first under descending); then the nearest group, by lower index; then matches on
            // both power source and type, then power source only, then type only; then name in
            // alphanumeric order; then Id as the last tie-break. Example: default B of group 42
            // ranks ahead of default A of group 7 because index 0 is lower than index 1.
            var thresholdsConfigurationsIds = allConfigs
              .OrderByDescending(t => t.Id == playerInfo.ThresholdsConfigurationId)
              .ThenBy(t => accountGroupIds.IndexOf(t.GroupAccountId))
              .ThenByDescending(t => t.PlayerPowerSources.Contains(playerInfo.MainPowerSource) && t.PlayerTypes.Contains((int)playerInfo.ProductType))
              .ThenByDescending(t => t.PlayerPowerSources.Contains(playerInfo.MainPowerSource))
              .ThenByDescending(t => t.PlayerTypes.Contains((int)playerInfo.ProductType))
              .ThenBy(t => t.Name, alphaNumComparer)
              .ThenBy(t => t.Id).Select(t => t.Id).ToList();

            // Loads thresholds for all ranked configurations in one query. Row order from the
            // database is not relied on, which is why the loop regroups them.
            var sortedThreshold = await _context.ThresholdsConfigurationThresholds
                 .Where(t => thresholdsConfigurationsIds.Contains(t.ThresholdsConfigurationId))
                 .ToListAsync()
                 .ConfigureAwait(false);

            // Groups the thresholds by configuration and visits the groups in rank order, so
            // thresholds from higher-ranked configurations are offered to the dictionary first.
            foreach (var threshold in sortedThreshold
                .GroupBy(t => t.ThresholdsConfigurationId)
                .OrderBy(t => thresholdsConfigurationsIds.IndexOf(t.Key))
                .SelectMany(t => t))
            {
                // Example: the assigned configuration defines (5, null) and a group default
                // defines (5, null) and (5, 2). The result keeps the assigned (5, null) and the
                // default's (5, 2).
                var key = (threshold.AlertCode, threshold.SubCode);
                if (thresholds.ContainsKey(key))
                {
                    continue;
                }

                // Stores a mapped copy rather than the queried entity.
                thresholds.Add(key, this._mapper.Map<ThresholdsConfigurationThreshold>(threshold));
            }

            return thresholds.Values.ToList();
        }

        /// <summary>
        /// Gets the alert configuration by user asynchronous.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public async Task<PlayerAlertUserPreference> GetAlertsConfigForUserAsync(long id)
        {
            // Matches the preference row's own Id; null is returned when no row exists.
            var alertConfiguration = await _context.PlayerAlertUserPreferences
                .Where(a => a.Id == id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
            if (alertConfiguration == null)
            {
                return null;
            }

            return this._mapper.Map<PlayerAlertUserPreference>(alertConfiguration);
        }

        /// <summary>
        /// Gets the alerts for player asynchronous.
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <returns></returns>
        public async Task<ICollection<BaseAlert>> GetAlertsForPlayerAsync(long playerId)
        {
            // Read access to the player is checked before any alert data is loaded.
            await this.CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

            var dbAlerts = await _context.Alerts.Where(a => a.PlayerId == playerId).ToListAsync().ConfigureAwait(false);
            // Alerts that map to UnknownAlert are dropped. Keying by Id lets the log-file merge
            // below detect alerts that are already present.
            var result = dbAlerts.Select(a => this._mapper.Map<BaseAlert>(a)).Where(a => a is not UnknownAlert).ToDictionary(keySelector: a => a.Id, elementSelector: a => a);
            // Loads one player summary, including site and group ids, and the same instance is
            // attached to every database alert.
            var player = await this._context.Players.Where(p => p.Id == playerId).Select(p => new PlayerDefinition
            {
                Id = p.Id,
                Description = p.Description,
                ReferenceNumber = p.ReferenceNumber,
                Site = new Site { Id = p.SiteId.Value, AccountGroupId = p.Site.GroupAccountId },
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            foreach (var alert in result)
            {
                (alert.Value as PlayerAlert).Player = player;
            }

            // When no log-files container exists, only the database alerts are returned.
            var logFilesContainer = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
            if (logFilesContainer != null)
            {
                // Looks for the per-player alert log at players/{playerId}/Alerts.txt; a null
                // result means there is no log for this player.
                var pahtFile = await logFilesContainer.GetFileAsync($@"players/{playerId}/Alerts.txt", true).ConfigureAwait(false);
                if (pahtFile != null)
                {
                    using (var stream = await pahtFile.GetStreamAsync().ConfigureAwait(false))
                    using (var reader = new StreamReader(stream, Encoding.UTF8, true, -1, true))
                    {
                        string line;
                        // Each line holds one JSON-serialised alert.
                        while ((line = await reader.ReadLineAsync()) != null)
                        {
                            // Malformed lines are skipped. A line that deserialises to null makes
                            // logAlert.Id throw, and that exception is caught here too.
                            try
                            {
                                var logAlert = JsonConvert.DeserializeObject<BaseAlert>(line);
                                // Alerts already taken from the database, or from an earlier line,
                                // win over later log entries with the same Id.
                                if (result.ContainsKey(logAlert.Id))
                                {
                                    continue;
                                }

                                result.Add(logAlert.Id, logAlert);
                            }
                            catch (Exception)
                            {
                                //ignore
                            }
                        }
                    }
                }
            }

            // Returns the dictionary's values without sorting them.
            return result.Values;
        }

        /// <summary>
        /// Gets the alerts for playerS.
        /// </summary>
        /// <param name="players">The player identifiers.</param>
        /// <param name="activeOnly">if set to <c>true</c> only active alerts are returned.</param>
        /// <returns></returns>
        public async Task<List<BaseAlert>> GetAlertsForPlayers(IEnumerable<long> players, bool activeOnly = true)
        {
            // The query is composed lazily, and the player ids are translated into the SQL filter
            // when ToListAsync runs.
            var dbAlerts = this._context.Alerts.Where(a => a.PlayerId.HasValue && players.Contains(a.PlayerId.Value));
            if (activeOnly)
            {
                // Compares against the byte value of AlertStatus.Active, as stored in the column.
                dbAlerts = dbAlerts.Where(a => a.AlertStatus == (byte)AlertStatus.Active);
            }
            // Rows are loaded first and mapped in memory. Unlike GetAlertsForPlayerAsync,
            // UnknownAlert results are not filtered out here.
            return (await dbAlerts.ToListAsync().ConfigureAwait(false)).Select(a => this._mapper.Map<BaseAlert>(a)).ToList();
        }

        /// <summary>
        /// Format the name of the alert resource to the format Main Group > Subgroup > ... > Subgroup > Alert Resource Name.
        /// </summary>
        /// <param name="context">The <see cref="IxraNix"/></param>
        /// <param name="alerts">The alert collection.</param>
        /// <param name="accessGraph">The <see cref="AccessGraph"/></param>
        /// <returns></returns>
        public static async Task FormatAlertResourceNames(IxraNix context, ICollection<BaseAlert> alerts, AccessGraph accessGraph = null)
        {
            // Only player alerts with a non-negative PlayerId get a breadcrumb, and the
            // breadcrumbs are fetched once for the distinct ids.
            var playerAlerts = alerts.Where(a => a is PlayerAlert pa && pa.PlayerId >= 0).ToList();
            var playerInfo = await DALUtils.GetPlayersBreadcrumbs(context, playerAlerts.Select(a => (a as PlayerAlert).PlayerId).Distinct()).ConfigureAwait(false);
            foreach (var playerAlert in playerAlerts)
            {
                // Takes the Hierarchy of the first breadcrumb that matches the player; it stays
                // null when none matches.
                playerAlert.AlertResourceNameWithPath = playerInfo
                    .Where(P => P.Id == (playerAlert as PlayerAlert).PlayerId)
                    .Select(p => p.Hierarchy)
                    .FirstOrDefault();
            }

            // Group alerts with a non-negative AccountGroupId are resolved either in memory from a
            // supplied access graph or from the database.
            var accountGroupAlerts = alerts.Where(a => a is AccountGroupAlert aga && aga.AccountGroupId >= 0).ToList();
            if (accessGraph != null)
            {
                foreach (var groupAlert in accountGroupAlerts)
                {
                    // Builds the path from the access graph, joining the group chain and the
                    // alert's resource name with " > ".
                    groupAlert.AlertResourceNameWithPath = HierarchyUtils.GetGroupPath(
                        accessGraph,
                        (groupAlert as AccountGroupAlert).AccountGroupId,
                        groupAlert.AlertResourceName,
                        " > ");
                }
            }
            else
            {
                // Without an access graph, group breadcrumbs are loaded in one query for the
                // distinct group ids, and each breadcrumb's Name becomes the path.
                var accountGroupInfo = await DALUtils.GetAccountGroupsBreadcrumbs(context, accountGroupAlerts.Select(a => (a as AccountGroupAlert).AccountGroupId).Distinct()).ConfigureAwait(false);
                foreach (var groupAlert in accountGroupAlerts)
                {
                    groupAlert.AlertResourceNameWithPath = accountGroupInfo
                        .Where(P => P.Id == (groupAlert as AccountGroupAlert).AccountGroupId)
                        .Select(p => p.Name)
                        .FirstOrDefault();
                }
            }

            // handle the cases when we don't have a name for the alert resource
            foreach (var alert in alerts.Where(a => string.IsNullOrEmpty(a.AlertResourceNameWithPath)).ToList())
            {
                // Alerts skipped above, because they are another type or have a negative id, and
                // alerts whose lookup found nothing fall back to the plain AlertResourceName.
                // ToList takes a snapshot of the matching alerts before the loop changes the
                // property that the filter tests.
                alert.AlertResourceNameWithPath = alert.AlertResourceName;
            }
        }
    }
}
