/*
 * Reads and writes player monitoring data: display screenshots, health readings, advanced details,
 * and external-data components matched by URL. Most public methods first authorize the caller,
 * either through the authorization service with a requirement built for one operation or through
 * CheckAccessToEntityAsync, then query the database context or a repository and map entities to
 * product models with the mapper. The multi-player methods share one path: GetPlayersIdsListAsync
 * turns an account group, site or player filter into player ids, and the list overloads pass those
 * ids as a JSON array into raw SQL that picks the latest rows per player or display. Reading the
 * latest health also writes each player's Status back to the Players table.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Calvora.ServerFileStore;

using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.Common;
using Calvora.DAL.Utils;

using Calvora.DAL;
using System.Transactions;
using Calvora.EvtaVel.Utils;
using Calvora.Common.DataHandler;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Authorization;
using PlayerAdvanceDetails = Calvora.EvtaVel.Products.Player.PlayerAdvanceDetails;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    using Players = Calvora.EvtaVel.Products.Player;

    public partial class PlayersServices : EvvavioBaseServices
    {
        #region CARGAR DATOS EXTERNOS

        #region GETS
        /// <summary>
        /// Finds every component whose external-data configuration uses exactly this URL. No access
        /// check is made here, unlike most methods below.
        /// </summary>
        public async Task<IEnumerable<TemplateComponentConfiguration>> GetComponentsUsingUrlAsync(string url)
        {
            List<TemplateComponentConfiguration> components = new List<TemplateComponentConfiguration>();

            // The generic repository resolved for ExternalDataComponent loads each full component;
            // the context query below only supplies the ids.
            var repo = _repositoryProvider.GetRepository(typeof(ExternalDataComponent));
            // Distinct ensures a component with several matching configurations is loaded and
            // returned once.
            var componentIds = await _context.ExternalDataComponentConfigs.Where(c => c.Url == url).Select(c => c.Id).Distinct().ToListAsync().ConfigureAwait(false);
            foreach (var cId in componentIds)
            {
                // One repository round trip per id. Results that are null or not an
                // ExternalDataComponent fail the pattern match and are skipped, so the returned
                // list can be shorter than the id list.
                if (await repo.GetAsync(cId).ConfigureAwait(false) is ExternalDataComponent component)
                {
                    components.Add(component);
                }
            }

            return components;
        }
        #endregion
        #endregion



        #region SCREENSHOTS DISPLAYS
        #region SAVES
        /// <summary>
        /// Authorization runs against the screenshot itself with the Create operation; on failure
        /// an AuthorizationException carrying the screenshot id is thrown and nothing is saved.
        /// </summary>
        public async Task<SaveResult> SavePlayerDisplayScreenshotAsync(Players.PlayerDisplayScreenshot screenshot)
        {
            if (!(await _authorizationService.AuthorizeAsync(Identity.User, screenshot, GetJalbeNorAuthorizationRequirement(Operations.Create)).ConfigureAwait(false)).Succeeded)
            {
                throw new AuthorizationException(nameof(Players.PlayerDisplayScreenshot), screenshot.Id.ToString(), Operations.Create);
            }
            return await _SavePlayerDisplayScreenshotAsync(screenshot).ConfigureAwait(false);
        }
        #endregion


        #region GETS
        /// <summary>
        /// Access is checked on a stub link holding only the id, with ignorePermissions set, before
        /// any data is loaded.
        /// </summary>
        public async Task<IEnumerable<DisplayTemplateDynamicField>> GetDynamicFieldsForTemplateLink(long linkId)
        {
            await CheckAccessToEntityAsync(new DisplayTemplateLink() { Id = linkId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);

            // The related repository is keyed by the pair of types, link and list of dynamic
            // fields, so GetAsync(linkId) returns the fields belonging to that link.
            var repo = _repositoryProvider.GetRepositoryRelated(typeof(DisplayTemplateLink), typeof(List<DisplayTemplateDynamicField>));

            // The as cast yields null when the repository returns something that is not a sequence
            // of dynamic fields.
            return await repo.GetAsync(linkId).ConfigureAwait(false) as IEnumerable<DisplayTemplateDynamicField>;
        }

        /// <summary>
        /// The authorization check is made on a stub screenshot that carries only the id, so the
        /// requirement is evaluated before the screenshot is loaded.
        /// </summary>
        public async Task<Players.PlayerDisplayScreenshot> GetPlayerDisplayScreenshotAsync(long id)
        {
            if (!(await _authorizationService.AuthorizeAsync(Identity.User, new Players.PlayerDisplayScreenshot() { Id = id }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded)
            {
                throw new AuthorizationException(nameof(Players.PlayerDisplayScreenshot), id.ToString(), Operations.Read);
            }
            return await _GetPlayerDisplayScreenshotAsync(id).ConfigureAwait(false);
        }

        /// <summary>
        /// Devuelve el id de la cuenta de grupo a la que pertenece el display
        /// </summary>
        public async Task<long> GetGroupAccountOfDisplayAsync(long displayId)
        {
            // Yields 0 both when the display has no player and, through FirstOrDefaultAsync, when
            // no display has this id, so callers cannot tell these cases apart.
            return await _context.PlayerDisplay
                .Where(p => p.Id == displayId)
                .Select(d => d.PlayerId.HasValue ? d.Player.Site.GroupAccountId : 0)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Same Read check as GetPlayerDisplayScreenshotAsync on a stub screenshot; only the
        /// content stream and its type are returned.
        /// </summary>
        public async Task<StreamWithType> GetPlayerDisplayScreenshotContentAsync(long id)
        {
            if (!(await _authorizationService.AuthorizeAsync(Identity.User, new Players.PlayerDisplayScreenshot() { Id = id }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded)
            {
                throw new AuthorizationException(nameof(Players.PlayerDisplayScreenshot), id.ToString(), Operations.Read);
            }
            return await _GetPlayerDisplayScreenshotContentAsync(id);
        }

        /// <summary>
        /// Returns up to maxNumber screenshots for one player, newest first by Id. For example,
        /// with ids 3, 7 and 9 and maxNumber 2, the result holds 9 then 7.
        /// </summary>
        public async Task<IEnumerable<Players.PlayerDisplayScreenshot>> GetPlayerDisplayScreenshotsAsync(long playerId, int maxNumber = 10)
        {
            await CheckAccessToEntityAsync(new Players.PlayerDefinition { Id = playerId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);

            var playerDisplayScreenshots = new List<Players.PlayerDisplayScreenshot>();
            // Ordering by Id rather than by a timestamp treats a higher id as a more recent
            // screenshot. Take is applied in the database, so at most maxNumber rows are read.
            var dbScreenshots = await _context.PlayerDisplayScreenshots.Where(s => s.PlayerId == playerId).OrderByDescending(s => s.Id).Take(maxNumber).ToListAsync().ConfigureAwait(false);
            foreach (var dbScreenshot in dbScreenshots)
            {
                var screenshot = _mapper.Map<Players.PlayerDisplayScreenshot>(dbScreenshot);
                playerDisplayScreenshots.Add(screenshot);
            }

            return playerDisplayScreenshots;
        }
        #endregion
        #endregion

        #region HEALTH
        /// <summary>
        /// Returns the latest maxNumber health rows of one player, highest Id first, after a Read
        /// check on a stub player definition.
        /// </summary>
        public async Task<IEnumerable<PlayerHealth>> GetPlayerHealths(long playerId, int maxNumber = 10)
        {
            await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);

            var playerHealths = new List<PlayerHealth>();
            var dbHealths = await _context.Playerhealth.Where(h => h.PlayerId == playerId).OrderByDescending(h => h.Id).Take(maxNumber).ToListAsync().ConfigureAwait(false);
            foreach (var dbHealth in dbHealths)
            {
                playerHealths.Add(_mapper.Map<PlayerHealth>(dbHealth));
            }

            return playerHealths;
        }

        /// <summary>
        /// Time-range variant: after the same access check it delegates the range query to
        /// GetPlayerStatusAsync.
        /// </summary>
        public async Task<IEnumerable<PlayerHealth>> GetPlayerHealths(long playerId, DateTime from, DateTime to)
        {
            await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);

            var playerHealths = await GetPlayerStatusAsync(playerId, from, to).ConfigureAwait(false);

            return playerHealths;
        }
        #endregion

        #region AGRUPADOS DE VARIOS PLAYERS

        /// <summary>
        /// Resolves a scope to player ids. The most specific positive argument wins: playerId, then
        /// siteId, then accountGroupId. For example, (accountGroupId 5, siteId 3, playerId 0) takes
        /// the site branch. When all three are 0 or negative, no branch runs and the list is empty.
        /// </summary>
        public async Task<List<long>> GetPlayersIdsListAsync(long accountGroupId = 0, long siteId = 0, long playerId = 0)
        {
            // Primero cogemos la lista de IDs de players
            List<long> playerIds = new List<long>();
            if (playerId > 0)
            {
                // Si nos dicen el player ID, lo cargamos y comprobamos qué tiene acceso de lectura a él
                await CheckAccessToEntityAsync(new Players.PlayerDefinition { Id = playerId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);
                // The single-player branch does not look the player up; the id is returned as
                // given once the access check has passed.
                playerIds.Add(playerId);
            }
            else if (siteId > 0)
            {
                // Si no nos indican el player pero sí el sitio, cargamso los players para ese sitio
                await CheckAccessToEntityAsync(new global::Calvora.EvtaVel.Products.Site { Id = siteId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);
                // Players flagged Deleted are excluded from the site scope.
                playerIds = await _context.Players.Where(p => !p.Deleted && p.SiteId == siteId).Select(p => p.Id).ToListAsync().ConfigureAwait(false);
            }
            else if (accountGroupId > 0)
            {
                // Si no nos indican el sitio ni el player, cargamos todos los dispositivos de la cuenta de grupo
                await CheckAccessToAccountGroup(accountGroupId, Operations.Read).ConfigureAwait(false);
                // Players below the account group, including those in nested groups when the
                // helper walks them, are gathered by the DAL utility after the group-level Read
                // check.
                playerIds = await DALUtils.GetAllPlayersIdsBelowAccountGroupAsync(_context, accountGroupId).ConfigureAwait(false);
            }
            return playerIds;
        }

        /// <summary>
        /// Same scope rules as GetPlayersIdsListAsync, but it returns mapped player definitions
        /// loaded through PlayerDefinitionRepository's query.
        /// </summary>
        public async Task<List<Players.PlayerDefinition>> GetPlayersListAsync(long accountGroupId = 0, long siteId = 0, long playerId = 0, bool includeSiteName = false)
        {
            // Primero cogemos la lista de IDs de players
            var dbPlayers = new List<global::Calvora.DAL.Entities.Player>();
            if (playerId > 0)
            {
                // Si nos dicen el player ID, lo cargamos y comprobamso qué tiene acceso de lectura a él
                await CheckAccessToEntityAsync(new Players.PlayerDefinition { Id = playerId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);
                // Even with a single id, the result is a list: empty if the query finds no player.
                dbPlayers = await PlayerDefinitionRepository.GetQuery(_context).Where(p => p.Id == playerId).ToListAsync().ConfigureAwait(false);
            }
            else if (siteId > 0)
            {
                // Si no nos indican el player pero sí el sitio, cargamso los players para ese sitio
                await CheckAccessToEntityAsync(new global::Calvora.EvtaVel.Products.Site { Id = siteId }, Operations.Read, ignorePermissions: true).ConfigureAwait(false);
                // The site branch filters only by SiteId here, leaving any other filtering to the
                // repository query.
                dbPlayers = await PlayerDefinitionRepository.GetQuery(_context).Where(p => p.SiteId == siteId).ToListAsync().ConfigureAwait(false);
            }
            else if (accountGroupId > 0)
            {
                // Si no nos indican el sitio ni el player, cargamos todos los dispositivos de la cuenta de grupo
                await CheckAccessToAccountGroup(accountGroupId, Operations.Read).ConfigureAwait(false);
                var playerIds = await DALUtils.GetAllPlayersIdsBelowAccountGroupAsync(_context, accountGroupId).ConfigureAwait(false);
                // Contains over the in-memory id list becomes a SQL IN clause, so the
                // account-group case needs two queries: ids first, then players.
                dbPlayers = await PlayerDefinitionRepository.GetQuery(_context).Where(p => playerIds.Contains(p.Id)).ToListAsync().ConfigureAwait(false);
            }

            // Remains null unless site names are requested; the loop below reads it only in that
            // case.
            Dictionary<long, string> sitesNames = null;
            if (includeSiteName)
            {
                var siteIds = dbPlayers.Select(p => p.SiteId).Distinct().ToList();
                // Site names are fetched in one query for all distinct site ids of the loaded
                // players instead of one query per player.
                sitesNames = await _context.Sites.Where(s => siteIds.Contains(s.Id)).ToDictionaryAsync(s => s.Id, s => s.Name).ConfigureAwait(false);
            }

            List<Players.PlayerDefinition> playerDefinitions = new List<Players.PlayerDefinition>();
            foreach (var dbPlayer in dbPlayers)
            {
                var playerDef = _mapper.Map<Players.PlayerDefinition>(dbPlayer);
                // The && short-circuit keeps sitesNames from being read while it is null. A player
                // whose site is not found keeps SiteName unset.
                if (includeSiteName && sitesNames.TryGetValue(playerDef.SiteId, out var siteName))
                {
                    playerDef.SiteName = siteName;
                }
                playerDefinitions.Add(playerDef);
            }

            return playerDefinitions;
        }

        /// <summary>
        /// Devuelve los IDs de los displays que esten asociados a los players cuyos ids se pasan en la lista
        /// </summary>
        public async Task<List<long>> GetDisplaysIdsForPlayersAsync(List<long> players)
        {
            // Displays with no player are skipped by the HasValue test before their PlayerId is
            // compared with the list.
            return await _context.PlayerDisplay.Where(pd => pd.PlayerId.HasValue && players.Contains(pd.PlayerId.Value)).Select(pd => pd.Id).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Retorna las ultimas lecturas de salud de los players de la cuenta de grupo, sitio o player indicado
        /// </summary>
        public async Task<IEnumerable<PlayerHealth>> GetPlayerHealthsForPlayers(long accountGroupId = 0, long siteId = 0, long playerId = 0, bool includePlayerNames = false)
        {
            // Authorization happens inside GetPlayersIdsListAsync; the list overload does no
            // checks of its own and relies on callers passing ids they may read.
            var playerIds = await GetPlayersIdsListAsync(accountGroupId, siteId, playerId).ConfigureAwait(false);

            return await GetPlayerHealthsForPlayers(playerIds, includePlayerNames);
        }

        /// <summary>
        /// Returns the most recent health row per player. An empty id list returns at once, without
        /// running the SQL.
        /// </summary>
        public async Task<IEnumerable<PlayerHealth>> GetPlayerHealthsForPlayers(List<long> playerIds, bool includePlayerNames = false)
        {
            var playerHealths = new List<PlayerHealth>();
            if (playerIds.Count == 0)
            {
                return playerHealths;
            }

            // The interpolated FromSql turns the hole into a parameter, so the whole JSON array
            // string such as "[4,8]" is passed as one value and OPENJSON splits it into rows. The
            // batch stores the max-Id row per player in @list, updates Players.Status wherever
            // that row's non-null Status differs, then returns the stored rows whose Deleted is 0.
            // For example, with rows 10 and 12 for player 4, only row 12 is kept and its Status is
            // copied to player 4.
            var dbHealths = await _context.Playerhealth.FromSql(
                $@"declare @list listOfIds
                    declare @maxid bigint = (select max(id) from playerhealth) + 1
                    INSERT INTO @list
                    select h.* 
                    from 
                        (select PlayerId, max(id) [MaxId] from Playerhealth where id < @maxid and PlayerID in (
                        SELECT [value]
                        FROM OPENJSON({"[" + string.Join(",", playerIds.Select(pd => pd.ToString()).ToList()) + "]"})
                        ) group by PlayerId) as a
                    LEFT JOIN Playerhealth As h ON h.PlayerId = a.PlayerId and h.Id = a.MaxId

                    update p set p.Status = h.Status from Players p inner join @list h on (h.PlayerId = p.Id and h.Status !=  p.Status and h.Status is not null)

                    SELECT * FROM @list WHERE Deleted = 0
            ").ToListAsync().ConfigureAwait(false);

            // Null when names are not requested, and the loop checks for null before using it.
            Dictionary<long, string> playerNames = null;
            if (includePlayerNames)
            {
                var playerIdsInHealth = dbHealths.Select(h => h.PlayerId).Distinct().ToList();
                playerNames = await _context.Players.Where(p => playerIdsInHealth.Contains(p.Id)).ToDictionaryAsync(p => p.Id, p => p.Description).ConfigureAwait(false);
            }

            foreach (var dbHealth in dbHealths)
            {
                var health = _mapper.Map<PlayerHealth>(dbHealth);
                // Names are looked up only for players that have a returned reading; a missing
                // Players row leaves PlayerDescription unset.
                if (playerNames != null && playerNames.TryGetValue(health.PlayerId, out var playerName))
                {
                    health.PlayerDescription = playerName;
                }
                playerHealths.Add(health);
            }

            return playerHealths;
        }

        /// <summary>
        /// Retorna las ultimas screenshots de los players de la cuenta de grupo, sitio o player indicado
        /// </summary>
        public async Task<IEnumerable<Players.PlayerDisplayScreenshot>> GetPlayerDisplayScreenshotsForPlayersAsync(long accountGroupId = 0, long siteId = 0, long playerId = 0, int maximum = 1, bool includePlayerNames = false)
        {
            // Scope resolution and access checks are the same as in GetPlayerHealthsForPlayers;
            // maximum caps the screenshots per player, not the total.
            var playerIds = await GetPlayersIdsListAsync(accountGroupId, siteId, playerId).ConfigureAwait(false);

            return await GetPlayerDisplayScreenshotsForPlayersAsync(playerIds, maximum, includePlayerNames).ConfigureAwait(false);
        }

        /// <summary>
        /// With an empty id list it returns at once, without running the SQL.
        /// </summary>
        public async Task<IEnumerable<Players.PlayerDisplayScreenshot>> GetPlayerDisplayScreenshotsForPlayersAsync(List<long> playerIds, int maximum = 1, bool includePlayerNames = false)
        {
            var playerDisplayScreenshots = new List<Players.PlayerDisplayScreenshot>();
            if (playerIds.Count == 0)
            {
                return playerDisplayScreenshots;
            }

            // ROW_NUMBER partitions the non-deleted screenshots by player and numbers them from
            // the highest Id down, and the join keeps rows with Row <= maximum. For example, with
            // maximum 2 and ids 10, 11 and 12 for one player, rows 12 and 11 are returned. maximum
            // is also passed as a SQL parameter.
            var dbScreenshots = await _context.PlayerDisplayScreenshots.FromSql(
                $@"declare @list listOfIds
                    INSERT INTO @list
                    select ds.* 
                    from 
                        (select Id, PlayerId, ROW_NUMBER() OVER(PARTITION BY PlayerId ORDER BY ID DESC) as [Row] from PlayerDisplayScreenshots where PlayerID in (
                        SELECT [value]
                        FROM OPENJSON({"[" + string.Join(",", playerIds.Select(pd => pd.ToString()).ToList()) + "]"})
                        ) and Deleted = 0) as a
                    INNER JOIN PlayerDisplayScreenshots As ds ON ds.Id = a.Id and [Row] <= {maximum}

                    SELECT * FROM @list
            ").ToListAsync().ConfigureAwait(false);

            // Names are fetched only for players that actually have a returned screenshot.
            Dictionary<long, string> playerNames = null;
            if (includePlayerNames)
            {
                var playerIdsInScreeenshots = dbScreenshots.Select(s => s.PlayerId).Distinct().ToList();
                playerNames = await _context.Players.Where(p => playerIdsInScreeenshots.Contains(p.Id)).ToDictionaryAsync(p => p.Id, p => p.Description).ConfigureAwait(false);
            }

            foreach (var dbScreenshot in dbScreenshots)
            {
                var screenshot = _mapper.Map<Players.PlayerDisplayScreenshot>(dbScreenshot);
                // Players missing from the Players table leave PlayerDescription unset instead of
                // failing.
                if (playerNames != null && playerNames.TryGetValue(screenshot.PlayerId, out var playerName))
                {
                    screenshot.PlayerDescription = playerName;
                }
                playerDisplayScreenshots.Add(screenshot);
            }

            return playerDisplayScreenshots;
        }

        /// <summary>
        /// Retorna las ultimas screenshots de los play displays indicados
        /// </summary>
        public async Task<IEnumerable<Players.PlayerDisplayScreenshot>> GetPlayerDisplayScreenshotsForDisplaysAsync(List<long> displayIds, int maximum = 1)
        {
            var playerDisplayScreenshots = new List<Players.PlayerDisplayScreenshot>();
            if (!displayIds.Any())
            {
                return playerDisplayScreenshots;
            }

            // CROSS APPLY takes, for each display, the top maximum screenshot ids ordered by
            // DateTime descending, unlike the per-player query, which orders by Id. The join on
            // the OPENJSON values limits this to the requested displays. The final select loads
            // the full screenshot rows for the collected ids.
            var dbScreenshots = await _context.PlayerDisplayScreenshots.FromSql(
                $@"
declare @list listOfIds

INSERT INTO @list
select ds.* 
from PlayerDisplay as pd
cross apply 
    (select top({maximum}) Id
     from PlayerDisplayScreenshots 
     where PlayerDisplayId = pd.Id
     order by DateTime desc) as ds
JOIN OpenJson({"[" + string.Join(",", displayIds.Select(d => d.ToString())) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = pd.Id

SELECT v.* from @list l INNER JOIN PlayerDisplayScreenshots v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false);

            // Base URLs are fetched once for all storage instances of the Screenshots container,
            // then looked up per screenshot by StorageInstanceId.
            var storageURLs = await _fileStoreManager.GetBaseUrlForAllInstances(FileStoreBaseContainersName.Screenshots).ConfigureAwait(false);
            foreach (var dbScreenshot in dbScreenshots)
            {
                var screenshot = _mapper.Map<Players.PlayerDisplayScreenshot>(dbScreenshot);
                // ContentUrl is built as that instance's base URL combined with the screenshot's
                // file name. The other screenshot queries in this class do not set it.
                screenshot.ContentUrl = WebUtils.CombineUrl(storageURLs[screenshot.StorageInstanceId], screenshot.GetFileName());
                playerDisplayScreenshots.Add(screenshot);
            }

            return playerDisplayScreenshots;
        }
        #endregion

        #region HEALTH
        /// <summary>
        /// The check is made against the health object with CreateOrUpdate. playerId only appears
        /// in the exception message; the player the saved row belongs to comes from playerHealth
        /// through the mapping.
        /// </summary>
        public async Task<PlayerHealth> SaveHealthAsync(long playerId, PlayerHealth playerHealth)
        {
            if (!(await _authorizationService.AuthorizeAsync(Identity.User, playerHealth, GetJalbeNorAuthorizationRequirement(Operations.CreateOrUpdate)).ConfigureAwait(false)).Succeeded)
            {
                throw new AuthorizationException(nameof(Players.PlayerHealth), "player", playerId.ToString(), Operations.CreateOrUpdate);
            }

            var dbHealth = _mapper.Map<Playerhealth>(playerHealth);
            _context.Playerhealth.Add(dbHealth);
            // The row is always inserted as new through Add, so each call adds a health reading
            // and never updates an existing one.
            await _context.SaveChangesAsync().ConfigureAwait(false);

            // Mapping back from the saved entity returns its state after SaveChangesAsync rather
            // than the caller's object.
            return _mapper.Map<PlayerHealth>(dbHealth);
        }

        #endregion

        #region ADVANCE DETAILS
        /// <summary>
        /// Obtiene los detalles avanzados de un player
        /// </summary>
        public async Task<PlayerAdvanceDetails> GetAdvanceDetailsAsync(long playerId)
        {
            // A stub holding only the id is enough for the access check, which runs with
            // ignorePermissions set.
            var player = new Players.PlayerDefinition() { Id = playerId };
            await CheckAccessToEntityAsync(player, Operations.Read, ignorePermissions: true).ConfigureAwait(false);

            // The result is null if the repository returns nothing or an object of another type.
            return await _repositoryProvider.GetRepository(typeof(PlayerAdvanceDetails)).GetAsync(playerId).ConfigureAwait(false) as PlayerAdvanceDetails;
        }

        public async Task<SaveResult> SaveAdvanceDetailsAsync(PlayerAdvanceDetails playerAdvanceDetails)
        {
            // Checks CreateOrUpdate access on the details object itself before the repository
            // persists it, and returns the repository's SaveResult as is.
            await CheckAccessToEntityAsync(playerAdvanceDetails, Operations.CreateOrUpdate, ignorePermissions: true).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(PlayerAdvanceDetails)).PersistAsync(playerAdvanceDetails).ConfigureAwait(false);
        }
        #endregion
    }
}
