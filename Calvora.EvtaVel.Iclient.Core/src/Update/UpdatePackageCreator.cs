/*
 * Builds one update package per display for an iplayer. Each Add*Update method starts from a
 * changed entity, such as a clip, playlist, template, template link, color theme, web frame
 * component, urgent message or display, works out which displays it affects, and records it in
 * each display's IplayerUpdate. All packages live in one dictionary keyed by display id, so
 * successive calls on the same instance accumulate. The files and file groups the entity reaches
 * are added through UpdateFiles, and GetUpdatesByDisplay hands the collected packages out at the
 * end.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Iplayer.Update;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.DependencyInjection;
using RepositoryProvider = Calvora.EvtaVel.Iclient.Core.Repositories.RepositoryProvider;

namespace Calvora.EvtaVel.Iclient.Core.Update
{
    internal class UpdatePackageCreator
    {
        /// <summary>
        /// Keyed by display id and filled lazily by GetUpdateForDisplay, so every Add* method that
        /// touches the same display writes into the same IplayerUpdate.
        /// </summary>
        private Dictionary<long, IplayerUpdate> Updates = new Dictionary<long, IplayerUpdate>();
        /// <summary>
        /// Finds the playlist closest to the clip and adds the clip to every display that uses that
        /// playlist. It then recurses over that playlist's clips and over every clip that
        /// references this one. When originalClip is given, that clip is added to the displays
        /// instead of clip, and the playlist recursion passes it on. The outer call therefore
        /// decides which clip ends up in the packages.
        /// </summary>
        public async Task AddClipUpdate(Clip clip, Clip originalClip = null)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                RepositoryProvider repositoryProvider = new RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                EntitiesCrawler entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                // These three crawler settings are repeated before each crawler use in this class,
                // so GetClosestAsync and LoadRelatedEntitiesAsync behave the same in every method.
                entitiesCrawler.IgnoreMissingRepositories = true;
                entitiesCrawler.AllowFetch = false;
                entitiesCrawler.AllowDisabled = false;
                // A null result skips the display and playlist-clip steps, but the reference-clip
                // step below still runs.
                PlaylistDefinition playlist = await entitiesCrawler.GetClosestAsync<PlaylistDefinition>(clip, repositoryProvider).ConfigureAwait(false);
                PlaylistServices playlistServices = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
                // The identity is attached before the playlist check because playlistServices is
                // used after the branch as well, in GetClipReferences.
                playlistServices.AttachIdentity(new GodIdentity());
                if (playlist != null)
                {
                    PlayersServices playersServices = scope.ServiceProvider.GetRequiredService<PlayersServices>();
                    playersServices.AttachIdentity(new GodIdentity());

                    IEnumerable<DisplayDefinition> displays = await playersServices.GetDisplaysUsingPlaylistAsync(playlist.Id).ConfigureAwait(false);
                    foreach (DisplayDefinition display in displays)
                    {
                        // Returns the existing package when this display has already been touched,
                        // so clips from several calls merge into one update per display.
                        IplayerUpdate update = GetUpdateForDisplay(display.Id);
                        if (originalClip != null)
                        {
                            update.AddClip(originalClip);
                            UpdateFiles(originalClip, update);
                        }
                        else
                        {
                            update.AddClip(clip);
                            UpdateFiles(clip, update);
                        }
                    }
                    // Each clip of the playlist goes through the whole method again, so its own
                    // playlist's displays and its references are visited too.
                    IEnumerable<Clip> playlistClips = await playlistServices.GetPlaylistClipsUsingPlaylistAsync(playlist.Id).ConfigureAwait(false);
                    foreach (Clip playlistClip in playlistClips)
                    {
                        if (originalClip != null) await AddClipUpdate(playlistClip, originalClip).ConfigureAwait(false);
                        else await AddClipUpdate(playlistClip, clip).ConfigureAwait(false);
                    }
                }

                // Runs whether or not a playlist was found. The references are looked up by the id
                // of clip, not originalClip.
                List<Clip> referenceClips = await playlistServices.GetClipReferences(clip.Id).ConfigureAwait(false);
                // Related entities are loaded on the whole list before the recursion, so each
                // reference clip arrives with its graph already populated.
                await entitiesCrawler.LoadRelatedEntitiesAsync(referenceClips, repositoryProvider).ConfigureAwait(false);
                foreach (Clip referenceClip in referenceClips)
                {
                    // No originalClip is passed, so each referencing clip is itself the clip added
                    // to its displays.
                    await AddClipUpdate(referenceClip).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Resolves displays through the generic resource-usage lookup limited to
        /// DisplayDefinition, rather than through PlayersServices as the clip path does.
        /// </summary>
        public async Task AddPlaylistUpdate(PlaylistDefinition playlist)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                IRepositoryProvider repositories = scope.ServiceProvider.GetRequiredService<IRepositoryProvider>();
                IList<TypeWithIdentifier> displays = await CommonUtils.GetEntitiesUsingResourceAsync(new TypeWithIdentifier()
                {
                    EntityType = typeof(PlaylistDefinition),
                    Identifier = playlist.Id
                }, repositories, new List<Type>()
                {
                    typeof(DisplayDefinition)
                }).ConfigureAwait(false);
                // Each Identifier is converted with Convert.ToInt64. For example, a boxed int 12
                // or the string "12" both become display id 12L.
                foreach (long displayId in displays.Select(t => Convert.ToInt64(t.Identifier)))
                {
                    IplayerUpdate update = GetUpdateForDisplay(displayId);
                    update.AddPlaylist(playlist);
                    UpdateFiles(playlist, update);
                }
            }
        }

        /// <summary>
        /// A component whose TemplateLinkId has no matching link adds nothing.
        /// </summary>
        public async Task AddWebComponentUpdate(WebFrameComponent webFrameComponent)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                PlayersServices playersServices = scope.ServiceProvider.GetRequiredService<PlayersServices>();
                DisplayTemplateLink displayTemplateLink = await playersServices.GetDisplayTemplateLinkAsync(webFrameComponent.TemplateLinkId).ConfigureAwait(false);
                if (displayTemplateLink != null)
                {
                    RepositoryProvider repositoryProvider = new RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                    EntitiesCrawler entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                    entitiesCrawler.IgnoreMissingRepositories = true;
                    entitiesCrawler.AllowFetch = false;
                    entitiesCrawler.AllowDisabled = false;
                    // The link's related entities are loaded here so that AddTemplateLinkUpdate
                    // can walk from the link to its display. That method throws when no display is
                    // reachable.
                    await entitiesCrawler.LoadRelatedEntitiesAsync(displayTemplateLink, repositoryProvider).ConfigureAwait(false);
                    await AddTemplateLinkUpdate(displayTemplateLink).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Completes synchronously. The target display comes straight from urgentMessage.DisplayId,
        /// so no lookup is needed.
        /// </summary>
        public Task AddUrgentMessageUpdate(UrgentMessageConfig urgentMessage)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                scope.ServiceProvider.GetRequiredService<PlayersServices>().AttachIdentity(new GodIdentity());
                IplayerUpdate update = GetUpdateForDisplay(urgentMessage.DisplayId);
                update.AddUrgentMessage(urgentMessage);
                UpdateFiles(urgentMessage, update);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds a update for all displays
        /// </summary>
        public async Task AddTemplateUpdate(TemplateDefinition template)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                PlayersServices playersServices = scope.ServiceProvider.GetRequiredService<PlayersServices>();
                playersServices.AttachIdentity(new GodIdentity());
                IEnumerable<DisplayDefinition> displays = await playersServices.GetDisplayUsingTemplateDefinitionAsync(template.Id).ConfigureAwait(false);
                // The clip fallback runs only when no display uses the template. A template used
                // both by displays and by clips takes just this display branch.
                if (displays.Count() > 0)
                {
                    RepositoryProvider repositoryProvider = new RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                    EntitiesCrawler entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                    IDefinitionProvider definitionProvider = scope.ServiceProvider.GetRequiredService<IDefinitionProvider>();
                    entitiesCrawler.IgnoreMissingRepositories = true;
                    entitiesCrawler.AllowFetch = false;
                    entitiesCrawler.AllowDisabled = false;
                    foreach (DisplayDefinition display in displays)
                    {
                        IplayerUpdate update = GetUpdateForDisplay(display.Id);
                        // Loading is done per display before TemplateLinks is read, so the link
                        // collection is populated for the match below.
                        await entitiesCrawler.LoadRelatedEntitiesAsync(display, repositoryProvider).ConfigureAwait(false);
                        foreach (DisplayTemplateLink displayTemplateLink in display.TemplateLinks)
                        {
                            // Only links of this template are added. A display with three links,
                            // one of which uses the template, gets just that one.
                            if (displayTemplateLink.TemplateId == template.Id)
                            {
                                update.AddDisplayLink(displayTemplateLink);
                            }
                        }
                        // Runs once per display, even when none of its links matched. The package
                        // gets the template's files and file groups either way.
                        UpdateFiles(template, update);
                    }
                }
                else
                {
                    PlaylistServices playlistServices = scope.ServiceProvider.GetRequiredService<PlaylistServices>();
                    playlistServices.AttachIdentity(new GodIdentity());
                    IEnumerable<Clip> clips = await playlistServices.GetClipsByTemplateDefinitionAsync(template.Id).ConfigureAwait(false);
                    if (clips.Count() > 0)
                    {
                        RepositoryProvider repositoryProvider = new RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                        EntitiesCrawler entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                        entitiesCrawler.IgnoreMissingRepositories = true;
                        entitiesCrawler.AllowFetch = false;
                        entitiesCrawler.AllowDisabled = false;
                        foreach (Clip clip in clips)
                        {
                            // Each clip is loaded before AddClipUpdate so that the playlist lookup
                            // and the file walk there see its related entities.
                            await entitiesCrawler.LoadRelatedEntitiesAsync(clip, repositoryProvider).ConfigureAwait(false);
                            await AddClipUpdate(clip).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a update for the display of the templatelink
        /// </summary>
        public async Task AddTemplateLinkUpdate(DisplayTemplateLink templateLink)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                RepositoryProvider repositoryProvider = new RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                EntitiesCrawler entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                IDefinitionProvider definitionProvider = scope.ServiceProvider.GetRequiredService<IDefinitionProvider>();
                entitiesCrawler.IgnoreMissingRepositories = true;
                entitiesCrawler.AllowFetch = false;
                entitiesCrawler.AllowDisabled = false;

                // The crawler walks from the link to the nearest DisplayDefinition using only
                // entities already loaded.
                DisplayDefinition display = await entitiesCrawler.GetClosestAsync<DisplayDefinition>(templateLink, repositoryProvider).ConfigureAwait(false);
                if (display == null)
                {
                    // Callers must supply a link whose display can be reached. Otherwise the whole
                    // call fails rather than skipping the link.
                    throw new InvalidOperationException($"Could not find display with templateLink {templateLink.Id}");
                }
                IplayerUpdate update = GetUpdateForDisplay(display.Id);
                update.AddDisplayLink(templateLink);
                UpdateFiles(templateLink, update);
            }
        }

        /// <summary>
        /// Needs no scope or lookup, because the display id is on the entity itself. It completes
        /// synchronously.
        /// </summary>
        public Task AddDisplayUpdate(DisplayDefinition display)
        {
            IplayerUpdate update = GetUpdateForDisplay(display.Id);
            update.AddDisplay(display);
            UpdateFiles(display, update);
            return Task.CompletedTask;
        }

        public async Task AddColorThemeUpdate(ColorTheme colorTheme)
        {
            using (IServiceScope scope = IclientCore.Container.CreateScope())
            {
                PlayersServices playersServices = scope.ServiceProvider.GetRequiredService<PlayersServices>();
                playersServices.AttachIdentity(new GodIdentity());
                IEnumerable<DisplayDefinition> displays = await playersServices.GetDisplayUsingColorThemeAsync(colorTheme.Id).ConfigureAwait(false);
                if (displays.Count() > 0)
                {
                    RepositoryProvider repositoryProvider = new RepositoryProvider(IclientCore.RepositoriesAssemblies, scope);
                    EntitiesCrawler entitiesCrawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                    IDefinitionProvider definitionProvider = scope.ServiceProvider.GetRequiredService<IDefinitionProvider>();
                    entitiesCrawler.IgnoreMissingRepositories = true;
                    entitiesCrawler.AllowFetch = false;
                    entitiesCrawler.AllowDisabled = false;
                    foreach (DisplayDefinition display in displays)
                    {
                        IplayerUpdate update = GetUpdateForDisplay(display.Id);
                        await entitiesCrawler.LoadRelatedEntitiesAsync(display, repositoryProvider).ConfigureAwait(false);
                        // LoadRelatedEntitiesAsync on the line above fills TemplateLinks and their
                        // ColorThemes before this walk.
                        foreach (DisplayTemplateLink displayTemplateLink in display.TemplateLinks)
                        {
                            foreach (DisplayTemplateLinkColorTheme colorThemeLink in displayTemplateLink.ColorThemes)
                            {
                                // The break stops after the first matching theme entry, so a link
                                // listing the same theme twice is added once by this loop. This
                                // path makes no UpdateFiles call, so only the links go into the
                                // package.
                                if (colorThemeLink.ColorThemeId == colorTheme.Id)
                                {
                                    update.AddDisplayLink(displayTemplateLink);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// fileGroups from entity. If entity contains file, the filegroup is added, because it's the parent of the file
        /// </summary>
        private void UpdateFiles(IBaseEntity entity, IplayerUpdate update)
        {
            // GetAllRelatedEntities returns every entity reachable from entity, as dictionary
            // keys. Only those keys are used here, filtered by exact runtime type, so a type
            // derived from File or FileGroup would not match.
            Dictionary<IBaseEntity, List<IBaseEntity>> relatedEntities = EntitiesCrawler.GetAllRelatedEntities(entity, true);
            foreach (File file in relatedEntities.Where(e => e.Key.GetType() == typeof(File)).Select(f => f.Key as File).ToList())
            {
                // Deduplication is by Id, not by reference. Two File objects with Id 5 yield one
                // entry, and the first one added wins.
                if (!update.Files.Any(f => f.Id == file.Id))
                {
                    update.Files.Add(file);
                }
            }
            foreach (FileGroup fileGroup in relatedEntities.Where(e => e.Key.GetType() == typeof(FileGroup)).Select(f => f.Key as FileGroup).ToList())
            {
                if (!update.FileGroups.Any(f => f.Id == fileGroup.Id))
                {
                    update.FileGroups.Add(fileGroup);
                }
            }
        }

        /// <summary>
        /// Takes an explicit file list instead of crawling. Each file's own FileGroup is added too,
        /// when it is set on the file.
        /// </summary>
        public void UpdateFiles(List<File> files, IplayerUpdate update)
        {
            foreach (File file in files)
            {
                if (!update.Files.Any(f => f.Id == file.Id))
                {
                    update.Files.Add(file);
                }
                // The duplicate test compares FileGroupId with the ids already present, while the
                // object added is file.FileGroup.
                if (file.FileGroup != null && !update.FileGroups.Any(g => g.Id == file.FileGroupId))
                {
                    update.FileGroups.Add(file.FileGroup);
                }
            }
        }

        /// <summary>
        /// Adds each group whose Id is not already in the package. Groups already present are kept
        /// as they are.
        /// </summary>
        public void UpdateFileGroups(List<FileGroup> fileGroups, IplayerUpdate update)
        {
            foreach (FileGroup fileGroup in fileGroups)
            {
                if (!update.FileGroups.Any(g => g.Id == fileGroup.Id))
                {
                    update.FileGroups.Add(fileGroup);
                }
            }
        }

        /// <summary>
        /// This works only on the groups already collected in update, so it belongs after all Add*
        /// and UpdateFiles calls for that package. The groups and the capabilities are passed on
        /// together.
        /// </summary>
        public async Task FilterFileGroupVersions(IplayerUpdate update, IMediaCapabilities mediaCapabilities)
        {
            await DefinitionProvider.FilterFileGroupVersions(update.FileGroups, mediaCapabilities).ConfigureAwait(false);
        }

        /// <summary>
        /// Get-or-create. The first call for display 7 stores a new IplayerUpdate, and later calls
        /// for display 7 return that same instance.
        /// </summary>
        private IplayerUpdate GetUpdateForDisplay(long displayId)
        {
            Updates.TryGetValue(displayId, out IplayerUpdate update);
            if (update == null)
            {
                update = new IplayerUpdate();
                Updates.Add(displayId, update);
            }
            return update;
        }

        public IEnumerable<UpdatesByDisplay> GetUpdatesByDisplay()
        {
            // ToList creates new UpdatesByDisplay wrappers, but each Update refers to the live
            // package, so additions made after this call still show in the returned objects.
            return Updates.Select(u => new UpdatesByDisplay() { DisplayId = u.Key, Update = u.Value }).ToList();
        }
    }
}
