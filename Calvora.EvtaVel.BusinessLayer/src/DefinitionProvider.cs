/*
 * Supplies a caching base provider with display definitions, player schedules, player commands and
 * account groups. Displays are read from repositories, and player data comes from PlayersServices
 * and PlayerCommandsServices. Loading a display also copies its player id into the shared
 * PlayerInfo and loads its related entities. Preview displays can be put straight into the
 * inherited DisplayCache. A static helper trims file group versions to those a set of media
 * capabilities can show.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer
{
    public class DefinitionProvider : BaseDefinitionProviderWithCache
    {
        IRepositoryProvider _repositoryProvider;
        readonly PlayersServices playersServices;
        readonly PlayerCommandsServices playerCommandsServices;
        /// <summary>
        /// A shared object passed in by the caller. GetDisplayAsync overwrites its PlayerId each
        /// time, so it holds the player of the most recently loaded display.
        /// </summary>
        PlayerInfo _playerInfo;

        /// <summary>
        /// Filename provider, service provider and logger go to the base class, and the rest is
        /// kept here.
        /// </summary>
        public DefinitionProvider(IRepositoryProvider repositoryProvider, IFilenameProvider filenameProvider,
           PlayerInfo playerInfo,
            IServiceProvider serviceProvider,
            PlayersServices playersServices, PlayerCommandsServices playerCommandsServices, ILogger? logger = null) : base(filenameProvider, serviceProvider, logger)
        {

            this._repositoryProvider = repositoryProvider;
            this._playerInfo = playerInfo;
            this.playersServices = playersServices;
            this.playerCommandsServices = playerCommandsServices;

        }


        protected override async Task<DisplayDefinition?> GetDisplayAsync(long displayId)
        {
            var displayRepo = _repositoryProvider.GetRepository(typeof(DisplayDefinition));
            var playerRepo = _repositoryProvider.GetRepository(typeof(PlayerDefinition));
            // The "as" cast yields null if the repository returns nothing or another type, and the
            // method then returns null without touching PlayerInfo.
            var display = await displayRepo.GetAsync(displayId).ConfigureAwait(false) as DisplayDefinition;

            if (display != null)
            {
                // Player may end up null if the player repository has no entry for PlayerId.
                display.Player = await playerRepo.GetAsync(display.PlayerId).ConfigureAwait(false) as PlayerDefinition;
                _playerInfo.PlayerId = display.PlayerId;

                // Loads the display's related entities from the same repositories. Missing
                // repositories are skipped instead of failing the load.
                var entitiesCrawler = new EntitiesCrawler();
                entitiesCrawler.IgnoreMissingRepositories = true;
                entitiesCrawler.AllowFetch = false;
                entitiesCrawler.AllowDisabled = false;

                await entitiesCrawler.LoadRelatedEntitiesAsync(display, _repositoryProvider, false).ConfigureAwait(false);

                return display;
            }
            return null;
        }

        public async Task SaveDisplayInCache(IPreviewDisplay previewDisplay)
        {
            // An entry already cached under the dummy id is kept as is, even if this preview has a
            // newer LastUpdate.
            if (!DisplayCache.ContainsKey(previewDisplay.DummyDisplayId))
            {
                var cache = new IplayerDefinitionAndData()
                {
                    DisplayDefinition = previewDisplay.GetDisplayDefinition(),
                    LastUpdateTicks = previewDisplay.LastUpdate.UtcTicks
                };
                // Only a missing player with a positive id is looked up, so a PlayerId of 0 leaves
                // Player null.
                if (cache.DisplayDefinition.Player == null && cache.DisplayDefinition.PlayerId > 0)
                    cache.DisplayDefinition.Player = await playersServices.GetPlayerAsync(cache.DisplayDefinition.PlayerId, false).ConfigureAwait(false);


                DisplayCache.Add(previewDisplay.DummyDisplayId, cache);
            }
        }

        protected override async Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffSchedule(long playerId)
        {
            return await playersServices.GetPlayerDisplayOnOffScheduleAsync(playerId).ConfigureAwait(false);
        }

        protected override async Task<PlayerUpgradeSchedule> GetPlayerUpgradeSchedule(long playerId)
        {
            var schedule = await playersServices.GetPlayerUpgradeScheduleAsync(playerId, true).ConfigureAwait(false);
            // A missing schedule, or one with no entries, is replaced by the default, so callers
            // never receive null.
            if (schedule == null ||
                schedule.Entries.Count == 0)
            {
                schedule = PlayerUpgradeSchedule.GetDefault();
            }
            return schedule;
        }

        protected override async Task<List<PlayerCommand>> GetPlayerCommands(long playerId)
        {
            // Borrows the players service identity when the commands service has none, so both
            // query under the same identity. This changes the injected service for later callers
            // too.
            if (playerCommandsServices.Identity == null)
                playerCommandsServices.AttachIdentity(playersServices.Identity);
            return await playerCommandsServices.GetIwatchCommandsForPlayerAsync(playerId, true).ConfigureAwait(false);
        }

        protected override async Task<AccountGroup?> GetPlayerAccountGroup(long playerId)
        {
            return await playersServices.GetPlayerMainAccountGroupAsync(playerId).ConfigureAwait(false);
        }

        /// <summary>
        /// Drops from each group the versions the player cannot show: videos it cannot decode, and
        /// images or PDFs it does not accept. Versions of other types are kept.
        /// </summary>
        public static async Task FilterFileGroupVersions(List<FileGroup> fileGroups, IMediaCapabilities mediaCapabilities)
        {
            // Works in place: each group's Versions is replaced, and fileGroups keeps every group.
            foreach (var fileGroup in fileGroups)
            {
                var playable = new List<FileGroupVersion>();
                foreach (var version in fileGroup.Versions)
                {
                    if (version.FileType == FileType.Video)
                    {
                        // Videos are checked one at a time with an awaited decoding query built
                        // from the version's properties.
                        var result = await mediaCapabilities.DecodingInfo(MediaCapabilitiesUtils.FileGroupVersionToMediaDecodingConfiguration(version)).ConfigureAwait(false);
                        // A null result, or Supported being false or null, drops the version.
                        if (result?.Supported != true) continue;
                    }
                    else if ((version.FileType == FileType.Image || version.FileType == FileType.Pdf) && !mediaCapabilities.ValidateFileVersion(version))
                        continue;
                    playable.Add(version);
                }
                // A group whose versions are all unplayable is left with an empty list rather than
                // being removed. For example, versions {unsupported video, valid image, audio}
                // become {valid image, audio}.
                fileGroup.Versions = playable;
            }
        }
    }
}
