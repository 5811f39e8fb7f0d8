/*
 * Turns changed entities into per-display player update packages and pushes them to the running
 * screens. Both public update paths first invalidate the definition cache, then send each entity
 * through _UpdateEntityByReferenceAsync, which adds it to a shared UpdatePackageCreator or
 * collects it as a file or file group. UpdateScreensAsync then builds one update per display, adds
 * fresh datasources and data providers, attaches files and sends any update that is not empty.
 * UpdateExternalDataAsync handles a change to an external URL or path: it finds the clips using
 * it, walks up the playlists that embed them, and sends datasource-only updates to the displays
 * involved.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Iplayer.Update;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Update
{
    class UpdateNotifier : IUpdateNotifierService, IIclientUpdateNotifierService
    {
        #region "Fields"

        /// <summary>
        /// Entities that carry a refresh rate are registered here whenever they are updated.
        /// </summary>
        private ExternalDataUpdateTracker _UpdateTracker;

        private IScreenStarter _ScreenStarter;
        private IDefinitionProvider _DefinitionProvider;
        private PlaylistServices _PlaylistServices;

        /// <summary>
        /// Passed to FilterFileGroupVersions so that each display only receives file group versions
        /// these capabilities allow.
        /// </summary>
        private readonly IMediaCapabilities mediaCapabilities;

        private readonly ILogger logger;

        #endregion

        #region "Constructors"

        public UpdateNotifier(ExternalDataUpdateTracker updateTracker,
            IScreenStarter screenStarter, IDefinitionProvider definitionProvider,
            PlaylistServices playlistServices, IMediaCapabilities mediaCapabilities, ILogger logger)
        {
            _UpdateTracker = updateTracker;
            _ScreenStarter = screenStarter;
            _DefinitionProvider = definitionProvider;
            _PlaylistServices = playlistServices;
            this.mediaCapabilities = mediaCapabilities;
            this.logger = logger;
        }

        #endregion

        #region "IUpdateNotifierService"

        public Task UpdateEntityAsync(string entityName, object entityIdentifier)
        {
            return UpdateEntityAsync(entityName, entityIdentifier, parentName: null);
        }

        public Task UpdateEntityAsync(string entityName, object entityIdentifier, string parentName = null, object parentIdentifier = null, IEvvavioIdentity identity = null, string serializedContent = null, EntityState entityState = default, DateTimeOffset? lastUpdate = null)
        {
            return Task.CompletedTask;
        }

        #endregion

        #region "IIclientUpdateNotifierService"

        /// <summary>
        /// Updates a single entity. The cache is invalidated before any package is built, so later
        /// definition lookups do not read stale data.
        /// </summary>
        public async Task UpdateEntityByReferenceAsync(IBaseEntity entity, IEvvavioIdentity identity = null)
        {
            await _DefinitionProvider.InvalidateCacheAsync()
                .ConfigureAwait(false);

            var packageCreator = new UpdatePackageCreator();

            // No file lists are passed here, so a File or FileGroup entity is not queued by
            // itself; only the entity's related files gathered below reach the screens.
            await _UpdateEntityByReferenceAsync(entity, packageCreator)
                .ConfigureAwait(false);

            var files = (EntitiesCrawler.GetAllRelatedEntities(entity, true)
                .Select(f => f.Key as File)).ToList();
            // Fonts are reloaded only when the entity implements IEntityWithFonts and reports that
            // it contains fonts.
            await UpdateScreensAsync(packageCreator, entity is IEntityWithFonts && CheckIfMustReloadFonts(entity as IEntityWithFonts), files)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The refresh-rate and upgrade-schedule checks run for any matching entity, independent of
        /// the type chain below, in which at most one branch runs. Files and file groups are
        /// collected only when the caller supplies the lists.
        /// </summary>
        private async Task _UpdateEntityByReferenceAsync(IBaseEntity entity, UpdatePackageCreator packageCreator, List<File> files = null, List<FileGroup> fileGroups = null)
        {
            if (entity is IEntityWithRefreshRate)
            {
                _UpdateTracker.AddOrUpdate(entity as IEntityWithRefreshRate);
            }

            if (entity is PlayerUpgradeSchedule)
            {
                await IclientCore.Container.GetRequiredService<VersionUpdateManager>().UpdateSchedule().ConfigureAwait(false);
            }

            if (entity is Clip)
            {
                await packageCreator.AddClipUpdate(entity as Clip).ConfigureAwait(false);
            }
            else if (entity is PlaylistDefinition)
            {
                await packageCreator.AddPlaylistUpdate(entity as PlaylistDefinition).ConfigureAwait(false);
            }
            else if (entity is TemplateDefinition)
            {
                await packageCreator.AddTemplateUpdate(entity as TemplateDefinition).ConfigureAwait(false);
            }
            else if (entity is DisplayTemplateLink)
            {
                await packageCreator.AddTemplateLinkUpdate(entity as DisplayTemplateLink).ConfigureAwait(false);
            }
            else if (entity is WebFrameComponent)
            {
                await packageCreator.AddWebComponentUpdate(entity as WebFrameComponent).ConfigureAwait(false);
            }
            else if (entity is ColorTheme)
            {
                await packageCreator.AddColorThemeUpdate(entity as ColorTheme).ConfigureAwait(false);
            }
            else if (entity is DisplayDefinition)
            {
                await packageCreator.AddDisplayUpdate(entity as DisplayDefinition).ConfigureAwait(false);
            }
            else if (entity is UrgentMessageConfig)
            {
                await packageCreator.AddUrgentMessageUpdate(entity as UrgentMessageConfig).ConfigureAwait(false);
            }
            else if (entity is File)
            {
                files?.Add(entity as File);
            }
            else if (entity is FileGroup)
            {
                fileGroups?.Add(entity as FileGroup);
            }
            else if (entity is PlayerDefinition)
            {
                // Player settings switch font smoothing on or off for the whole player, rather
                // than adding anything to the package.
                if ((entity as PlayerDefinition).EnableFontSmoothing)
                    await FontConfigManager.EnableFontSmoothingAsync(logger).ConfigureAwait(false);
                else if (!(entity as PlayerDefinition).EnableFontSmoothing)
                    await FontConfigManager.DisableFontSmoothingAsync(logger).ConfigureAwait(false);
            }    
        }

        /// <summary>
        /// Updates a batch of entities into one shared package creator, so each display receives a
        /// single combined update.
        /// </summary>
        public async Task UpdateEntitiesListAsync(IEnumerable<UpdateObject> list, IEvvavioIdentity identity = null)
        {
            // An empty list returns before the cache is invalidated and before any screen is
            // touched.
            if (list.Count() == 0)
            {
                return;
            }
            await _DefinitionProvider.InvalidateCacheAsync().ConfigureAwait(false);

            var packageCreator = new UpdatePackageCreator();

            var reloadFonts = false;

            var files = new List<File>();
            var fileGroups = new List<FileGroup>();

            foreach (var update in list)
            {
                await _UpdateEntityByReferenceAsync(update.Entity, packageCreator, files, fileGroups)
                    .ConfigureAwait(false);

                // Once true, this stays true. Any entity that contains fonts, or any update marked
                // Added, forces a reload. For example, with three updates where only the second is
                // Added, every display gets ReloadFonts = true.
                reloadFonts = reloadFonts || CheckIfMustReloadFonts(update.Entity as IEntityWithFonts) || update.Added;
                // The exact type comparison keeps only entities whose runtime type is File itself,
                // so subclasses of File are skipped.
                files.AddRange(EntitiesCrawler.GetAllRelatedEntities(update.Entity, true)
                    .Where(e => e.Key.GetType() == typeof(File)).Select(f => f.Key as File).ToList());
            }
            await UpdateScreensAsync(packageCreator, reloadFonts, files, fileGroups)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Every running display is visited, including displays that have no entry in the package
        /// creator, because datasource changes can still apply to them.
        /// </summary>
        private async Task UpdateScreensAsync(UpdatePackageCreator packageCreator, bool reloadFonts, List<File> files = null, List<FileGroup> fileGroups = null)
        {
            var updates = packageCreator.GetUpdatesByDisplay().ToList();

            foreach (IScreenInstance display in _ScreenStarter.Displays)
            {
                // A display with no package entry starts from an empty IplayerUpdate.
                var update = updates.FirstOrDefault(u => u.DisplayId == display.DisplayId)?.Update ?? new IplayerUpdate();
                if (update is not null)
                {
                    // The same font flag is applied to every display's update.
                    update.ReloadFonts = reloadFonts;

                    // Each display gets its own DI scope, so the datasources and data providers
                    // are read through a fresh IDefinitionProvider instance.
                    using (var scope = IclientCore.Container.CreateScope())
                    {
                        var definitionsData = await scope.ServiceProvider.GetRequiredService<IDefinitionProvider>().GetPlayerDataUpdatesAsync(display.DisplayId, IclientCore.FilePath).ConfigureAwait(false);

                        update.AddDatasources(definitionsData.Item1);
                        update.AddDataProviders(definitionsData.Item2);
                    }

                    // The emptiness check comes after datasources are added. A display with no
                    // entity changes is still sent an update if its data changed, and it is
                    // skipped otherwise.
                    if (!update.IsEmpty)
                    {
                        if (files is not null)
                        {
                            // Files and file groups are attached only to updates that are going to
                            // be sent.
                            packageCreator.UpdateFiles(files, update);
                        }

                        if (fileGroups is not null)
                        {
                            packageCreator.UpdateFileGroups(fileGroups, update);
                        }

                        // Filtering happens last, after all file groups have been attached, so
                        // that none escape it.
                        await packageCreator.FilterFileGroupVersions(update, mediaCapabilities).ConfigureAwait(false);

                        await display.SendPackageUpdateAsync(update).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a change in the external content at info.UrlOrPath. The scoped services run
        /// under GodIdentity.
        /// </summary>
        public async Task UpdateExternalDataAsync(ExternalDataUpdateInfo info)
        {
            using var scope = IclientCore.Container.CreateScope();
            var playlistServices = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
            playlistServices.AttachIdentity(new GodIdentity());

            var playerServices = scope.ServiceProvider.GetRequiredService<PlayersServices>();
            playerServices.AttachIdentity(new GodIdentity());

            var definitionProvider = scope.ServiceProvider.GetRequiredService<IDefinitionProvider>();

            var fetchRepository = scope.ServiceProvider.GetRequiredService<IRepositoryProvider>();

            var clips = await playlistServices.GetClipsUsingUrlAsync(info.UrlOrPath).ConfigureAwait(false);
            var webFrameComponents = await playerServices.GetComponentsUsingUrlAsync(info.UrlOrPath).ConfigureAwait(false);

            var entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
            // The crawler works only from its cache and from what is loaded below: it does not
            // fetch, it tolerates repositories it cannot find, and it excludes disabled entities.
            entitiesCrawler.IgnoreMissingRepositories = true;
            entitiesCrawler.AllowFetch = false;
            entitiesCrawler.AllowDisabled = false;

            foreach (Clip clip in clips)
            {
                entitiesCrawler.AddToCache(clip, true);
            }

            // If any web frame component uses the URL, or no clip uses it, every screen gets a
            // generic refresh instead. That refresh has an empty package, no fonts and no files,
            // so only changed datasources and data providers are sent.
            if (webFrameComponents.Count() > 0 || clips.Count() <= 0)
            {
                await UpdateScreensAsync(new UpdatePackageCreator(), false)
                    .ConfigureAwait(false);
                return;
            }

            var clipsByDisplay = new Dictionary<long, List<Clip>>();

            foreach (var clip in clips)
            {
                await entitiesCrawler.LoadRelatedEntitiesAsync(clip, fetchRepository, false, default(List<Type>), false, false).ConfigureAwait(false);

                // Collects the clip's own playlist plus every playlist that embeds it, directly or
                // indirectly.
                var playlistIds = new List<long> { clip.PlaylistId };
                var playlistClips = (await playlistServices.GetPlaylistClipsUsingPlaylistAsync(clip.PlaylistId).ConfigureAwait(false)).ToList();

                // Breadth-first expansion. Each round looks up the clips that reference the
                // playlists found in the previous round. For example, if the clip sits in playlist
                // 5, and a clip in playlist 9 references playlist 5, then 9 is added and searched
                // next. The Contains check stops repeats and cycles, so the loop ends once a round
                // finds no new playlists.
                while (playlistClips.Count > 0)
                {

                    var _playlistClips = playlistClips;
                    playlistClips = new List<Clip>();
                    foreach (var c in _playlistClips)
                    {
                        if (!playlistIds.Contains(c.PlaylistId))
                        {
                            playlistIds.Add(c.PlaylistId);
                            playlistClips.AddRange(await playlistServices.GetPlaylistClipsUsingPlaylistAsync(c.PlaylistId));
                        }
                    }
                }

                // Display ids can repeat across playlists, so they are deduplicated before the
                // clip is recorded for each display.
                var displays = new List<long>();
                foreach (long playlistId in playlistIds)
                {
                    displays.AddRange((await playerServices.GetDisplaysUsingPlaylistAsync(playlistId).ConfigureAwait(false)).Select(d => d.Id));
                }

                foreach (long id in displays.Distinct())
                {
                    if (!clipsByDisplay.ContainsKey(id))
                    {
                        clipsByDisplay.Add(id, new List<Clip>());
                    }
                    clipsByDisplay[id].Add(clip);
                }
            }

            // Each display gets its clips' data recomputed in one call. Displays that are not
            // running, where Get returns null, are skipped.
            foreach (long displayId in clipsByDisplay.Keys)
            {
                var updateResult = await definitionProvider.UpdateClipsDataAsync(displayId, clipsByDisplay[displayId]).ConfigureAwait(false);
                var display = _ScreenStarter.Get(displayId);
                if (display is not null)
                {
                    await display.SendPackageUpdateAsync(IplayerUpdate.CreateUpdateWithDatasources(updateResult)).ConfigureAwait(false);
                }
            }
        }
        /// <summary>
        /// A null argument returns false. This is what the other methods get when an entity does
        /// not implement IEntityWithFonts and the as-cast yields null.
        /// </summary>
        private bool CheckIfMustReloadFonts(IEntityWithFonts entity)
        {
            if (entity is not null && entity.ContainFonts == true)
                return true;

            return false;
        }

        #endregion
    }
}
