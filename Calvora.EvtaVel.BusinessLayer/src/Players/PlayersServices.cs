using AutoMapper;
using AutoMapper.QueryableExtensions;
using Ical.Net;
using Ical.Net.DataTypes;
using Calvora.Common;
using Calvora.Common.Hierarchy;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Licences;
using Calvora.EvtaVel.BusinessLayer.Components;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Calvora.ServerFileStore;
using Calvora.Weather;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static Calvora.EvtaVel.BusinessLayer.Util.HierarchyUtils;
using PlayerDisplay = Calvora.DAL.Entities.PlayerDisplay;
using Task = System.Threading.Tasks.Task;
using CommonUtils = Calvora.Common.Utils.CommonUtils;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public partial class PlayersServices : EvvavioBaseServices
    {
        private readonly IServiceProvider serviceProvider;

        public PlayersServices(Calvora.DAL.Entities.IxraNix context, Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService, Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider, IMapper mapper, IServiceProvider serviceProvider, HierarchyServices hierarchyServices = null, IFileStoreManager fileStoreManager = null)
            : base(context, authorizationService, mapper, hierarchyServices, fileStoreManager, repositoryProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public PlaylistServices _playlistServices
        {
            get
            {
                // PlaylistServices is resolved from the provider on every read, not kept in a
                // field. Each read returns whatever instance its registered lifetime gives.
                return serviceProvider.GetRequiredService<PlaylistServices>();
            }
        }

        /// <summary>
        /// Gets the stats for a player (displays used, api calls, etc.) for a given period
        /// </summary>
        /// <param name="from">The start of the period (inclusive)</param>
        /// <param name="to">The end of the period (exclusive)</param>
        /// <param name="playerIds">The players against which to fetch the stats</param>
        /// <returns>A list of stats with datetimes</returns>
        public async Task<List<PlayerUsageHistory>> GetPlayersUsageHistoryForPeriodAsync(
            DateTimeOffset from,
            DateTimeOffset to,
            IEnumerable<long> playerIds)
        {
            // The half-open range [from, to) lets back-to-back periods share a boundary without
            // counting a row twice. playerIds.Contains becomes a SQL IN list, and an empty id list
            // yields an empty result.
            var playerUsages = await _context.PlayerUsageHistory
                //filter on db level
                .Where(p => playerIds.Contains(p.PlayerId) && p.DateTime >= from && p.DateTime < to)
                //then convert to list
                .ToListAsync()
                .ConfigureAwait(false);

            var history = new List<PlayerUsageHistory>();
            foreach (var pUsage in playerUsages)
            {
                var usage = _mapper.Map<PlayerUsageHistory>(pUsage);
                history.Add(usage);
            }

            return history;
        }

        /// <summary>
        /// Checks if a player is active
        /// </summary>
        /// <param name="playerId">The id of the player to check the status of</param>
        /// <param name="validateLicence">A valid licence for the player is required and the licence must not be the default one</param>
        /// <returns>True, if the player is active, false otherwise</returns>
        public async Task<bool> IsPlayerActiveAsync(long playerId, bool validateLicence = false, bool mustHaveDedicatedLicence = false)
        {
            // Access is checked first. The internal variant skips this check but still reaches the
            // one in GetPlayerMainAccountGroupAsync once the player row passes.
            await this.CheckAccessToPlayer(playerId, Operations.Read).ConfigureAwait(false);
            return await _IsPlayerActiveAsync(playerId, validateLicence, mustHaveDedicatedLicence).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the last entity update since a date, or all of them. Be carefull as the 1st call does not provide
        /// a since and, as such, can be quite a big payload
        /// </summary>
        /// <param name="playerId">The player Id to fetch the updates for</param>
        /// <param name="since">An optional since parameter (if set, new updates only will be returned)</param>
        /// <returns>An enumerable of EntityUpdate</returns>
        public async Task<IEnumerable<EntityUpdate>> GetLastEntityUpdatesForPlayerAsync(long playerId, DateTimeOffset? since = null)
        {
            await CheckAccessToPlayer(playerId, Operations.Read).ConfigureAwait(false);
            return await _GetLastEntityUpdatesForPlayerAsync(playerId, since).ConfigureAwait(false);
        }

        internal async Task<IEnumerable<EntityUpdate>> _GetLastEntityUpdatesForPlayerAsync(long playerId, DateTimeOffset? since = null)
        {
            // Updates are matched through the player link table, and their related entries are
            // loaded in the same query.
            IQueryable<Calvora.DAL.Entities.EntityUpdate> query = _context.EntityUpdates
                .Include(u => u.EntityUpdateRelated)
                .Where(u => u.PlayerEntityUpdates.Any(p => p.PlayerId == playerId));

            //The since date is the date on which we process the updates so it should
            //make sense to filter on the last update (event > since)
            if (since != null)
            {

                var sinceWithBuffer = since.Value.AddHours(-1);

                // Updates with LastUpdate up to one hour before since are kept as well, so an update
                // stamped late by processing delay is still returned.
                query = query.Where(u => u.LastUpdate > sinceWithBuffer);
            }

            var updates = await query
                .ToListAsync()
                .ConfigureAwait(false);

            // Delete events are dropped from the first full load (no since) but kept on
            // incremental loads.
            if (since == null)
            {
                //Remove the delete events, as they no longer make sense to the client...
                updates = updates.Where(u => u.Operation != (byte)Calvora.Common.EntityState.Deleted).ToList();
            }

            var toReturn = new List<EntityUpdate>();
            foreach (var update in updates)
            {
                var u = _mapper.Map<EntityUpdate>(update);
                // Identifier is copied from the entity after mapping, so the result always holds
                // the stored value whatever the mapping does with that member.
                u.Identifier = update.Identifier;
                toReturn.Add(u);
            }

            return toReturn;
        }

        internal async Task<bool> _IsPlayerActiveAsync(long playerId, bool validateLicence = false, bool mustHaveDedicatedLicence = false)
        {
            // Every condition is added to the query before AnyAsync, so the whole test runs in the
            // database and no player row is loaded or tracked.
            var player = _context.Players.AsNoTracking().Where(p => p.Id == playerId && p.Active == 1);

            //Only use PlayerPK in the query, the rest becomes conditional database-side.

            if (validateLicence)
            {
                // A licence type id of zero or below fails the licence check.
                player = player.Where(p => p.LicenceTypeId > 0);
            }

            if (mustHaveDedicatedLicence)
            {
                player = player.Where(p => p.UseDedicatedLicence);
            }


            var active = await player.AnyAsync().ConfigureAwait(false);

            if (!active)
            {
                return false;
            }


            //Account for the site local cut-off date
            var groupAccount = await GetPlayerMainAccountGroupAsync(playerId).ConfigureAwait(false);

            if (!groupAccount.Active) return false;
            // A null expiration date means the group never expires.
            if (groupAccount.ExpirationDate == null) return true;

            // An expiration equal to the current time counts as expired.
            return groupAccount.ExpirationDate > DateTimeOffset.Now;
        }

        public async Task<DisplayDefinition> GetDisplayAsync(long displayId)
        {
            // The access check gets a stub that carries only the id. It runs before the repository
            // is touched.
            await this.CheckAccessToEntityAsync(new DisplayDefinition() { Id = displayId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider
                .GetRepository(typeof(DisplayDefinition))
                .GetAsync(displayId)
                .ConfigureAwait(false) as DisplayDefinition;
        }

        public async Task<DisplayDefinitionBrightSignConfigurations> GetDisplayBrightSignConfigurationsAsync(long displayId)
        {
            // Access is checked on the display, and the BrightSign configuration is then fetched
            // under the same id.
            await this.CheckAccessToEntityAsync(new DisplayDefinition() { Id = displayId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider
                .GetRepository(typeof(DisplayDefinitionBrightSignConfigurations))
                .GetAsync(displayId)
                .ConfigureAwait(false) as DisplayDefinitionBrightSignConfigurations;
        }


        /// <summary>
        /// Returns the Group for a specified player.
        /// The player must belong to a site and the site to a group; simply to ensure the group can do its setup.
        /// </summary>
        /// <param name="playerId">The player Id to fetch the group for</param>
        /// <returns>A group if it exists</returns>
        public async Task<AccountGroup> GetPlayerMainAccountGroupAsync(long playerId)
        {
            // Checked against a stub player that holds only the id, before the hierarchy query
            // runs.
            PlayerDefinition player = new PlayerDefinition() { Id = playerId };
            await this.CheckAccessToEntityAsync(player, Operations.Read).ConfigureAwait(false);

            // The recursive query walks upward from the player's site group through ParentGroup
            // and keeps only groups whose parent is CommonUtils.EvvavioGroupId or null. ORDER BY
            // ParentGroup DESC puts NULL last in SQL Server, so a group directly under EvvavioGroupId
            // wins over a parentless root. Example: site group C has parent B, B has parent
            // EvvavioGroupId, and that group has no parent; B and the EvvavioGroupId group both qualify,
            // and B is returned. The interpolated values become SQL parameters, not inlined text.
            // Players are read from the products table.
            var groupAccounts = await _context
                .GroupAccounts
                .FromSql(
                $@"
                WITH AccountGroupHierarchy
                AS
                (
                -- Anchor member definition	
	                SELECT g.*
	                FROM products as p
	                INNER JOIN sites as s ON s.Id = p.SiteId
	                INNER JOIN GroupAccounts AS g ON s.GroupAccountId = g.Id
	                WHERE p.Id = {playerId}
	                UNION ALL
                -- Recursive member definition
	                SELECT e.*
	                FROM dbo.GroupAccounts AS e    
	                INNER JOIN AccountGroupHierarchy AS d
		                ON e.Id = d.ParentGroup
                )
	
                SELECT TOP(1) *
                FROM AccountGroupHierarchy
                WHERE(ParentGroup = {CommonUtils.EvvavioGroupId} OR ParentGroup IS NULL)
				ORDER By ParentGroup DESC")
                .ToListAsync()
                .ConfigureAwait(false);

            // The inner joins yield no row when the player has no site or the site has no group,
            // so the method then returns null.
            if (!groupAccounts.Any())
            {
                return null;
            }

            return _mapper.Map<AccountGroup>(groupAccounts.First());
        }

        /// <summary>
        /// Returns the Group for a specified player.
        /// The player must belong to a site and the site to a group; simply to ensure the group can do its setup.
        /// </summary>
        /// <param name="playerId">The player Id to fetch the group for</param>
        /// <returns>A group if it exists</returns>
        public async Task<AccountGroup> GetPlayerAccountGroupAsync(long playerId)
        {
            PlayerDefinition player = new PlayerDefinition() { Id = playerId };
            await this.CheckAccessToEntityAsync(player, Operations.Read).ConfigureAwait(false);

            return await HierarchyUtils.GetAccountGroupForPlayerAsync(_context, _mapper, playerId).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the status maintenance from a player
        /// </summary>
        /// <param name="playerId">The player Id to fetch the status from</param>
        /// <returns>An IEnumerable</returns>
        public async Task<IEnumerable<PlayerStatusMaintenance>> GetStatusMaintenanceByPlayerAsync(long playerId)
        {
            PlayerDefinition player = new PlayerDefinition() { Id = playerId };
            await this.CheckAccessToEntityAsync(player, Operations.Read).ConfigureAwait(false);

            // The related repository returns the player's maintenance status list keyed by the
            // player id.
            return await _repositoryProvider
                .GetRepositoryRelated(typeof(PlayerDefinition), typeof(List<PlayerStatusMaintenance>))
                .GetAsync(playerId)
                .ConfigureAwait(false) as IEnumerable<PlayerStatusMaintenance>;
        }

        /// <summary>
        /// Fetches all the displays using a given playlist
        /// </summary>
        /// <param name="playlistId">The playlist to fetch the displays using it</param>
        /// <returns>A digest of the displays using (or about to use) the playlist</returns>
        public async Task<IEnumerable<DisplayDefinition>> GetDisplaysUsingPlaylistAsync(long playlistId)
        {
            //Check access to playlist
            await this.CheckAccessToEntityAsync(new PlaylistDefinition() { Id = playlistId }, Operations.Read).ConfigureAwait(false);

            // Distinct is needed because one display can show the same playlist in several zones
            // and would otherwise appear once per zone.
            List<PlayerDisplay> playerDisplays = await _context
                .DisplayPlaylistsZones
                .Where(p => p.PlaylistId == playlistId)
                .Select(p => p.Display.Display)
                .Distinct()
                .ToListAsync()
                .ConfigureAwait(false);

            return _mapper.Map<List<DisplayDefinition>>(playerDisplays);
        }

        /// <summary>
        /// Deletes a display definition. It can only be done if that display is not in use anywhere.
        /// This is exception based: if anything goes wrong, it will throw an exception
        /// If everything went well, no exception will be thrown ( the result's hierachy is there for... hierarchy )
        /// </summary>
        /// <param name="displayId">The display to delete</param>
        /// <returns>A DeleteResult object</returns>
        public async Task<DeleteResult> DeletePlayerDisplayAsync(long displayId)
        {
            DisplayDefinition display = new DisplayDefinition() { Id = displayId };
            // Delete rights are checked before the repository is reached. Per the summary above,
            // failures surface as exceptions, not through the returned result.
            await this.CheckAccessToEntityAsync(display, Operations.Delete).ConfigureAwait(false);

            Calvora.Common.DataHandler.IRepository<IBaseEntity> playerDisplayRepo = _repositoryProvider.GetRepository(typeof(DisplayDefinition));

            return await playerDisplayRepo.DeleteAsync(display, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches an IwatchPlayerConfig (Configuration) given a player Id
        /// </summary>
        /// <param name="playerId">The player Id to fetch the configuration for</param>
        /// <returns>An IwatchPlayerConfig</returns>
        public async Task<IwatchPlayerConfig> GetIwatchConfigForPlayerAsync(long playerId)
        {

            PlayerDefinition player = new PlayerDefinition() { Id = playerId };
            await this.CheckAccessToEntityAsync(player, Operations.Read).ConfigureAwait(false);

            // The configuration is fetched under the player's id, not an id of its own.
            return await _repositoryProvider
                .GetRepository(typeof(IwatchPlayerConfig))
                .GetAsync(playerId)
                .ConfigureAwait(false) as IwatchPlayerConfig;
        }

        /// <summary>
        /// Check if user has a license limit of at least 1 (or unlimited licences) for a given service
        /// </summary>
        /// <param name="siteId">Site identifier</param>
        /// <param name="licenceTypeId">Requested enum</param>
        /// <returns>True or False</returns>
        public async Task<bool> IsSelectedLicenceValid(int siteId, int licenceTypeId)
        {
            var site = await GetSiteByIdAsync(siteId).ConfigureAwait(false);

            var graph = Identity.GetAccessGraph().FlatHierarchy.Where(e => e.NodeType == typeof(AccountGroup) && e.CanRead).Where(g => Convert.ToInt64(g.ObjectId) == site.AccountGroupId).FirstOrDefault();

            // Climbs until the node's parent sits directly under the graph root or has no parent.
            // This gives the highest readable account group above the site in the caller's access
            // graph. Only groups the caller can read are searched at all.
            while (graph.Parent?.Parent != null && graph.Parent.Parent != graph.Root)
            {
                graph = graph.Parent;
            }

            string licenceType = System.Enum.GetName(typeof(LicenceTypes), licenceTypeId);

            var account = await _hierarchyServices.GetAccountGroupAsync(Convert.ToInt64(graph.ObjectId), true).ConfigureAwait(false);

            // Property names are built from the enum name with underscores removed and matched
            // case-insensitively. Example: a licence type named A_B looks up LicencesAB and
            // UnlimitedLicencesAB on the account group.
            var counter = account.GetType().GetProperty("Licences" + licenceType.Replace("_", ""), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)?.GetValue(account, null);
            var unlimited = account.GetType().GetProperty("UnlimitedLicences" + licenceType.Replace("_", ""), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)?.GetValue(account, null);

            // A count of at least one is enough. The unlimited flag is only unboxed when the count
            // is below one, because || short-circuits.
            return ((int)counter >= 1 || (bool)unlimited);
        }

        /// <summary>
        /// Get a list of display that is using specified TemplateDefinition Id in live display
        /// </summary>
        /// <param name="templateId">The template Id</param>
        /// <returns>A list of Display</returns>
        public async Task<IEnumerable<DisplayDefinition>> GetDisplayUsingTemplateDefinitionAsync(long templateId)
        {
            //Check access to template
            await this.CheckAccessToEntityAsync(new TemplateDefinition() { Id = templateId }, Operations.Read).ConfigureAwait(false);

            // Displays flagged as deleted are excluded. A display matches if any of its template
            // links uses the template.
            List<PlayerDisplay> playerDisplays = await _context
                .PlayerDisplay
                .Where(d => d.Deleted == false && d.PlayerDisplayTemplates.Any(dt => dt.TemplateId == templateId))
                .ToListAsync()
                .ConfigureAwait(false);

            return _mapper.Map<List<DisplayDefinition>>(playerDisplays);
        }

        /// <summary>
        /// Get a list of display that is using specified ColorTheme Id in live display
        /// </summary>
        /// <param name="colorThemeId">The color theme Id</param>
        /// <returns>A list of Display</returns>
        public async Task<IEnumerable<DisplayDefinition>> GetDisplayUsingColorThemeAsync(long colorThemeId)
        {
            //Check access to color theme
            await this.CheckAccessToEntityAsync(new ColorTheme() { Id = colorThemeId }, Operations.Read).ConfigureAwait(false);

            // A display matches when any template on it has a colour theme link with this id.
            // Deleted displays are excluded.
            List<PlayerDisplay> playerDisplays = await _context
                .PlayerDisplay
                .Where(d => d.Deleted == false && d.PlayerDisplayTemplates.Any(dt => dt.PlayerDisplayTemplateColorThemes.Any(tc => tc.ColorThemeId == colorThemeId)))
                .ToListAsync()
                .ConfigureAwait(false);

            return _mapper.Map<List<DisplayDefinition>>(playerDisplays);
        }

        /// <summary>
        /// Get all the players accessible to the current identity
        /// </summary>
        /// <returns>A list of PlayerDefinition</returns>
        public async Task<List<PlayerDefinition>> GetAllAccessiblePlayerAsync(bool includeDisplays = false)
        {
            // The search starts at the caller's own account group, so only players under it are
            // returned.
            return await HierarchyUtils.GetAllPlayersBelowAccountGroupAsync(Identity, _context, _mapper, Identity.AccountGroupId, false, includeDisplays, false, false, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Get a DisplayTemplateLink by linkId
        /// </summary>
        /// <param name="linkId">DisplayTemplateLink ID to get</param>
        /// <returns>DisplayTemplateLink</returns>
        public async Task<DisplayTemplateLink> GetDisplayTemplateLinkAsync(long linkId)
        {
            DisplayTemplateLink displayTemplateLink = new DisplayTemplateLink() { Id = linkId };
            await this.CheckAccessToEntityAsync(displayTemplateLink, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider
                .GetRepository(typeof(DisplayTemplateLink))
                .GetAsync(displayTemplateLink.Id)
                .ConfigureAwait(false) as DisplayTemplateLink;
        }

        /// <summary>
        /// Get all DisplayTemplateLink by displayId
        /// </summary>
        /// <param name="displayId">Display ID to get the links for</param>
        /// <returns>DisplayTemplateLink</returns>
        public async Task<IEnumerable<DisplayTemplateLink>> GetDisplayTemplateLinksAsync(long displayId)
        {
            DisplayDefinition display = new DisplayDefinition() { Id = displayId };
            await this.CheckAccessToEntityAsync(display, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider
                .GetRepositoryRelated(typeof(DisplayDefinition), typeof(List<DisplayTemplateLink>))
                .GetAsync(display.Id)
                .ConfigureAwait(false) as IEnumerable<DisplayTemplateLink>;
        }

        /// <summary>
        /// Deletes a display template link.
        /// This is exception based: if anything goes wrong, it will throw an exception
        /// If everything went well, no exception will be thrown ( the result's hierachy is there for... hierarchy )
        /// </summary>
        /// <param name="linkId">Link ID to delete</param>
        /// <returns>A DeleteResult object</returns>
        public async Task<DeleteResult> DeleteDisplayTemplateLinkAsync(long linkId)
        {
            DisplayTemplateLink link = new DisplayTemplateLink() { Id = linkId };
            // Delete rights on the link are checked before the repository delete runs.
            await this.CheckAccessToEntityAsync(link, Operations.Delete).ConfigureAwait(false);

            Calvora.Common.DataHandler.IRepository<IBaseEntity> displayTemplateLinkRepository = _repositoryProvider.GetRepository(typeof(DisplayTemplateLink));

            return await displayTemplateLinkRepository.DeleteAsync(link, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Get External Data Component Configuration
        /// </summary>
        /// <param name="id">External Data Configuration ID</param>
        /// <returns>External Data Configuration</returns>
        public async Task<ExternalDataComponent> GetExternalDataComponentConfigurationAsync(long id)
        {

            ExternalDataComponent externalDataComponent = new ExternalDataComponent() { Id = id };
            await this.CheckAccessToEntityAsync(externalDataComponent, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider
                .GetRepository(typeof(ExternalDataComponent))
                .GetAsync(externalDataComponent.Id)
                .ConfigureAwait(false) as ExternalDataComponent;
        }

        /// <summary>
        /// Get External Data Component Configuration
        /// </summary>
        /// <param name="targetDisplayModelId">Display Model ID to get the Configuration for</param>
        /// <param name="targetComponentId">Component ID to get the Configuration for</param>
        /// <returns>External Data Configuration</returns>
        public async Task<ExternalDataComponent> GetExternalDataComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            // FirstOrDefaultAsync on a long id yields 0 when no configuration matches, and that
            // case returns null. The access check only happens in the id overload, once a
            // configuration is found.
            var configId = await _context.ExternalDataComponentConfigs.Where(c => c.ComponentId == targetComponentId && c.DisplayTemplateId == targetDisplayModelId).Select(c => c.Id).FirstOrDefaultAsync().ConfigureAwait(false);

            if (configId > 0)
            {
                return await GetExternalDataComponentConfigurationAsync(configId).ConfigureAwait(false);
            }

            return null;
        }

        /// <summary>
        /// Get Motion Detection Component Configuration
        /// </summary>
        /// <param name="id">Motion detection component ID</param>
        /// <returns>Motion detection component config</returns>
        public async Task<MotionDetectionComponent> GetMotionDetectionComponentConfigurationAsync(long id)
        {
            MotionDetectionComponent motionDetectionComponent = new MotionDetectionComponent() { Id = id };
            await this.CheckAccessToEntityAsync(motionDetectionComponent, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider
                .GetRepository(typeof(MotionDetectionComponent))
                .GetAsync(motionDetectionComponent.Id)
                .ConfigureAwait(false) as MotionDetectionComponent;
        }
    }
}
