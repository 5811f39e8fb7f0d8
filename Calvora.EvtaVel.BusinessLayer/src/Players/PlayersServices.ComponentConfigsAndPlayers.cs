using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.Identity;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Transport;
using Calvora.EvtaVel.TextToSpeech;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using PlayerDisplayOnOffSchedule = Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule;
using PlayerUpgradeSchedule = Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule;
using PlayerPassword = Calvora.EvtaVel.Products.Player.PlayerPassword;
using Site = Calvora.EvtaVel.Products.Site;
using ScheduleEntry = Calvora.EvtaVel.Data.Schedule.ScheduleEntry;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    using Schedule = Calvora.EvtaVel.Data.Schedule.Schedule;
    public partial class PlayersServices : EvvavioBaseServices
    {
        /// <summary>
        /// Zips of log files go under the player's folder of the LogFiles store, one per upload.
        /// </summary>
        private const string LOG_FILES_CONTAINER_NAME_FORMAT = "players/{0}/LogFiles {0} {1:yyyy-MM-dd HHmmss}.zip";

        public async Task<MotionDetectionComponent> GetMotionDetectionComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            var mdComponentId = await _context.MotionDetectionComponentConfigs
                .Where(c => c.ComponentId == targetComponentId
                    && c.DisplayTemplateId == targetDisplayModelId)
                .Select(c => c.Id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            if (mdComponentId > 0)
            {
                return await GetMotionDetectionComponentConfigurationAsync(mdComponentId).ConfigureAwait(false);
            }

            return null;
        }
        public async Task<TextToSpeechComponent> GetTextToSpeechComponentConfigurationAsync(long id)
        {
            await CheckAccessToEntityAsync(new TextToSpeechComponent { Id = id }, Operations.Read).ConfigureAwait(false);

            var tts = await _repositoryProvider.GetRepository(typeof(TextToSpeechComponent))
                .GetAsync(id).ConfigureAwait(false);

            return tts as TextToSpeechComponent;
        }
        public async Task<TextToSpeechComponent> GetTextToSpeechComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            var ttsComponentId = await _context.TextToSpeechComponentConfigs
                .Where(c => c.ComponentId == targetComponentId
                    && c.DisplayTemplateId == targetDisplayModelId)
                .Select(c => c.Id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            if (ttsComponentId > 0)
            {
                return await GetTextToSpeechComponentConfigurationAsync(ttsComponentId).ConfigureAwait(false);
            }

            return null;
        }
        public async Task<TransportComponent> GetTransportComponentConfigurationAsync(long id)
        {
            await CheckAccessToEntityAsync(new TransportComponent { Id = id }, Operations.Read).ConfigureAwait(false);

            var transport = await _repositoryProvider.GetRepository(typeof(TransportComponent))
                .GetAsync(id).ConfigureAwait(false);

            return transport as TransportComponent;
        }
        public async Task<TransportComponent> GetTransportComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            var transportComponentId = await _context.TransportComponentConfigs
                .Where(c => c.ComponentId == targetComponentId
                    && c.DisplayTemplateId == targetDisplayModelId)
                .Select(c => c.Id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            if (transportComponentId > 0)
            {
                return await GetTransportComponentConfigurationAsync(transportComponentId).ConfigureAwait(false);
            }

            return null;
        }
        public async Task<WebFrameComponent> GetWebComponentConfigurationAsync(long id)
        {
            await CheckAccessToEntityAsync(new WebFrameComponent { Id = id }, Operations.Read).ConfigureAwait(false);

            var webComponent = await _repositoryProvider.GetRepository(typeof(WebFrameComponent))
                .GetAsync(id).ConfigureAwait(false);

            return webComponent as WebFrameComponent;
        }
        public async Task<DirectoryComponent> GetDirectoryComponentConfigurationAsync(long id)
        {
            await CheckAccessToEntityAsync(new DirectoryComponent { Id = id }, Operations.Read).ConfigureAwait(false);

            var directoryComponent = await _repositoryProvider.GetRepository(typeof(DirectoryComponent))
                .GetAsync(id).ConfigureAwait(false);

            return directoryComponent as DirectoryComponent;
        }
        public async Task<WebFrameComponent> GetWebComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            var webComponentId = await _context.WebComponentConfigs
                .Where(c => c.ComponentId == targetComponentId
                    && c.DisplayTemplateId == targetDisplayModelId)
                .Select(c => c.Id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            if (webComponentId > 0)
            {
                return await GetWebComponentConfigurationAsync(webComponentId).ConfigureAwait(false);
            }

            return null;
        }
        public async Task<DirectoryComponent> GetDirectoryComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            var directoryComponentId = await _context.DirectoryComponentConfig
                .Where(c => c.ComponentId == targetComponentId
                    && c.DisplayTemplateId == targetDisplayModelId)
                .Select(c => c.Id)
                .FirstOrDefaultAsync()
                .ConfigureAwait(false);

            if (directoryComponentId > 0)
            {
                return await GetDirectoryComponentConfigurationAsync(directoryComponentId).ConfigureAwait(false);
            }

            return null;
        }
        public async Task<IEnumerable<DisplayDefinition>> GetDisplaysForPlayerAsync(long playerId)
        {
            await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

            var mappedDisplays = await _repositoryProvider
                .GetRepositoryRelated(typeof(PlayerDefinition), typeof(List<DisplayDefinition>))
                .GetAsync(playerId).ConfigureAwait(false) as IEnumerable<DisplayDefinition>;

            return mappedDisplays;
        }
#if OTHER_VARIANT // a repeat of GetPlayerAsync in PlayersServices.ActivationPinAndGetPlayer.cs; one copy is built
        public async Task<PlayerDefinition> GetPlayerAsync(long playerId, bool includeDisplays = false, bool includeMaintenances = false, bool includeSpecs = false, bool includeThresholdsConfiguration = false, bool includeSite = false)
        {
            var mappedPlayer = await _repositoryProvider.GetRepository(typeof(PlayerDefinition))
                .GetAsync(id: playerId).ConfigureAwait(false) as PlayerDefinition;

            if (mappedPlayer is not null)
            {
                await CheckAccessToEntityAsync(mappedPlayer, Operations.Read).ConfigureAwait(false);
            }

            if (includeDisplays)
            {
                var mappedDisplays = (await _repositoryProvider
                    .GetRepositoryRelated(typeof(PlayerDefinition), typeof(List<DisplayDefinition>))
                    .GetAsync(id: playerId).ConfigureAwait(false) as IEnumerable<DisplayDefinition>).ToList();

                if (mappedPlayer is not null)
                {
                    mappedPlayer.Displays = mappedDisplays;
                }
            }

            if (includeSite)
            {
                var site = await GetSiteByPlayerAsync(playerId).ConfigureAwait(false);
                if (mappedPlayer is not null)
                {
                    mappedPlayer.Site = site;
                    mappedPlayer.SiteId = site?.Id;
                }
            }

            if (includeMaintenances)
            {
                await SetPlayerMaintenancesAsync(mappedPlayer).ConfigureAwait(false);
            }

            if (includeSpecs)
            {
                var specs = _mapper.Map<PlayerAdvanceDetails>(await _context.PlayerAdvanceDetails
                    .Where(d => d.PlayerId == playerId)
                    .FirstOrDefaultAsync().ConfigureAwait(false));

                if (mappedPlayer is not null)
                {
                    mappedPlayer.Specs = specs;
                    mappedPlayer.PotentialUpgradeDate = specs?.PotentialUpgradeDate;
                }
            }

            if (includeThresholdsConfiguration)
            {
                var thresholdsConfig = _mapper.Map<PlayerThresholdsConfiguration>(await _context.PlayerThresholdsConfigurations
                    .Where(d => d.PlayerId == playerId)
                    .FirstOrDefaultAsync().ConfigureAwait(false));

                if (mappedPlayer is not null)
                {
                    mappedPlayer.ThresholdsConfig = thresholdsConfig;
                }
            }

            return mappedPlayer;
        }
#endif
        public async Task<List<PlayerDefinition>> GetPlayersByAccountGroupAsync(long accountId)
        {
            return await HierarchyUtils.GetAllPlayersBelowAccountGroupAsync(Identity, _context, _mapper, accountId).ConfigureAwait(false);
        }
        public async Task<List<PlayerDefinition>> GetPlayersBySiteAsync(long siteId, bool includeSpecs = false)
        {
            await CheckAccessToEntityAsync(new Site { Id = siteId }, Operations.Read).ConfigureAwait(false);

            var mappedPlayers = new List<PlayerDefinition>();
            var playerQuery = _context.Players
                .Include(p => p.PlayerStatusMaintenances)
                .Include(p => p.PlayerUpgradeSchedule)
                .Include(p => p.IwatchPlayerConfig)
                .Where(p => p.SiteId == siteId && p.Deleted == false);

            if (includeSpecs)
            {
                playerQuery = playerQuery.Include(p => p.PlayerAdvanceDetails);
            }

            var players = await playerQuery.ToListAsync()
                .ConfigureAwait(false);

            foreach (var player in players)
            {
                mappedPlayers.Add(_mapper.Map<PlayerDefinition>(player));
            }

            return mappedPlayers;
        }
        public async Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffScheduleAsync(long playerId)
        {
            await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

            var schedule = await _context.PlayerDisplayOnOffSchedules
                .Where(p => p.PlayerId == playerId)
                .FirstOrDefaultAsync().ConfigureAwait(false);

            if (schedule == null)
            {
                return null;
            }

            var mappedSchedule = await _repositoryProvider
                .GetRepository(typeof(Schedule))
                .GetAsync(schedule.ScheduleId).ConfigureAwait(false);

            var playerDisplayOnOffSchedule = mappedSchedule as PlayerDisplayOnOffSchedule;

            playerDisplayOnOffSchedule.Entries = (await _repositoryProvider
                .GetRepositoryRelated(typeof(Schedule), typeof(List<ScheduleEntry>))
                .GetAsync(playerDisplayOnOffSchedule.Id).ConfigureAwait(false) as IEnumerable<ScheduleEntry>).ToList();

            return playerDisplayOnOffSchedule;
        }
        public async Task<PlayerUpgradeSchedule> GetPlayerUpgradeScheduleAsync(long playerId, bool includeEvents = false)
        {
            await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

            var schedule = await _context.PlayerUpgradeSchedules
                .Where(p => p.PlayerId == playerId)
                .FirstOrDefaultAsync().ConfigureAwait(false);

            if (schedule == null)
            {
                return null;
            }

            var mappedSchedule = await _repositoryProvider
                .GetRepository(typeof(Schedule))
                .GetAsync(schedule.ScheduleId).ConfigureAwait(false);

            var playerUpgradeSchedule = mappedSchedule as PlayerUpgradeSchedule;

            if (includeEvents)
            {
                playerUpgradeSchedule.Entries = (await _repositoryProvider
                    .GetRepositoryRelated(typeof(Schedule), typeof(List<ScheduleEntry>))
                    .GetAsync(playerUpgradeSchedule.Id).ConfigureAwait(false) as IEnumerable<ScheduleEntry>).ToList();
            }

            return playerUpgradeSchedule;
        }
        public async Task<IEnumerable<PlayerPassword>> GetPlayerPasswordsAsync(long playerId)
        {
            await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

            var playerPasswords = await _repositoryProvider.GetRepositoryRelated(typeof(PlayerDefinition), typeof(List<PlayerPassword>))
                .GetAsync(playerId).ConfigureAwait(false) as IEnumerable<PlayerPassword>;

            return playerPasswords;
        }
        public async Task<PlayerPassword> GetPlayerPasswordAsync(long passwordId)
        {
            await CheckAccessToEntityAsync(new PlayerPassword { Id = passwordId }, Operations.Read).ConfigureAwait(false);
            var playerPassword = await _repositoryProvider
                .GetRepository(typeof(PlayerPassword))
                .GetAsync(passwordId).ConfigureAwait(false) as PlayerPassword;

            return playerPassword;
        }
        public async Task<SaveResult> SavePlayerPasswordAsync(PlayerPassword playerPassword)
        {
            await CheckAccessToEntityAsync(playerPassword, Operations.CreateOrUpdate).ConfigureAwait(false);

            var persistResult = await _repositoryProvider
                .GetRepository(typeof(PlayerPassword))
                .PersistAsync(playerPassword, null, true).ConfigureAwait(false);

            return persistResult;
        }
        public async Task<DeleteResult> DeletePlayerPasswordAsync(long passwordId)
        {
            var password = new PlayerPassword { Id = passwordId };

            await CheckAccessToEntityAsync(password, Operations.Delete).ConfigureAwait(false);

            var deleteResult = await _repositoryProvider
                .GetRepository(typeof(PlayerPassword))
                .DeleteAsync(password, true).ConfigureAwait(false);

            return deleteResult;
        }
        public async Task<SaveResult> SaveLogFilesAsync(long playerId, Stream zipFileStream)
        {
            if (zipFileStream.Length > 0)
            {
                var containerName = string.Format(LOG_FILES_CONTAINER_NAME_FORMAT, playerId, DateTimeOffset.Now).Replace("toDelete_", string.Empty);

                var container = await _fileStoreManager.GetContainerByName(Calvora.ServerFileStore.FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
                await container.UploadStreamAsync(zipFileStream, containerName, "application/zip").ConfigureAwait(false);
            }

            return new SaveResult { Result = SaveResultTypes.Created };
        }
        public async Task<DeleteResult> DeletePlayerAsync(long playerId)
        {
            var player = new PlayerDefinition { Id = playerId };

            await CheckAccessToEntityAsync(player, Operations.Delete).ConfigureAwait(false);

            var deleteResult = await _repositoryProvider
                .GetRepository(typeof(PlayerDefinition))
                .DeleteAsync(player, true).ConfigureAwait(false);

            return deleteResult;
        }
        public async Task<DeleteResult> DeleteSiteAsync(long siteId)
        {
            var site = new Site { Id = siteId };

            await CheckAccessToEntityAsync(site, Operations.Delete).ConfigureAwait(false);

            var deleteResult = await _repositoryProvider
                .GetRepository(typeof(Site))
                .DeleteAsync(site, true).ConfigureAwait(false);

            return deleteResult;
        }
        public async Task<List<DisplayTemplateLinkPlaylist>> GetPlaylistsForLinkAsync(long linkId, bool includePlaylist = true)
        {
            await CheckAccessToDislayTemplateLink(linkId, Operations.Read)
                .ConfigureAwait(false);

            return await _GetPlaylistsForLinkAsync(linkId, includePlaylist)
                .ConfigureAwait(false);
        }
        public async Task<IEnumerable<TemplateComponentConfiguration>> GetComponentsForLinkAsync(long linkId)
        {
            await CheckAccessToEntityAsync(new DisplayTemplateLink { Id = linkId }, Operations.Read).ConfigureAwait(false);
            var components = await _repositoryProvider
                .GetRepositoryRelated(typeof(DisplayTemplateLink), typeof(List<TemplateComponentConfiguration>))
                .GetAsync(linkId).ConfigureAwait(false) as IEnumerable<TemplateComponentConfiguration>;

            return components;
        }
    }
}
