/*
 * Builds the data a player shows for one display. It walks the display's template links to collect
 * clips that use data, including those reached through reference clips and nested playlists, and
 * components that use data. It then fetches data for each and adds it to a PlayerData. For each
 * clip or component, a data provider is taken from its own configuration or, failing that, from
 * the first known provider that declares its type. The provider is resolved from the service
 * provider and called by reflection. Subclasses supply the abstract fetch and cache members and
 * share the override time set through SetOverrideCurrentTime.
 */
using System.Collections;
using System.Reflection;
using System.Text.Json.Nodes;

using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.External;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Transport;

using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iplayer
{
    /// <summary>
    /// Concrete providers decide where definitions and data come from and whether caching applies.
    /// The protected helpers here fill an existing PlayerData in place.
    /// </summary>
    public abstract class BaseDefinitionProvider : IDefinitionProvider
    {
        private readonly IFilenameProvider _filenameProvider;
        protected readonly ILogger? _logger;
        protected readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Null means data providers keep their own notion of now. Once set, it is passed to every
        /// later clip data provider, since this class only ever assigns it.
        /// </summary>
        private DateTime? overrideCurrentTime = null;

        public BaseDefinitionProvider(
            IFilenameProvider filenameProvider,
            IServiceProvider serviceProvider,
            ILogger? logger = null)
        {
            _filenameProvider = filenameProvider;
            _logger = logger;
            _serviceProvider = serviceProvider;
        }

        public abstract bool SupportsCache { get; }
        public abstract Task<IplayerDefinition> GetPlayerDefinitionAsync(long displayId, IplayerFilePath filePath);
        public abstract Task<PlayerData> GetPlayerDataAsync(long displayId, bool isUpdate, IplayerFilePath filePath);
        public abstract Task<ValueTuple<IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>?>> UpdateClipDataAsync(long displayId, Clip clip);
        public abstract Task<ValueTuple<IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>?>> UpdateClipsDataAsync(long displayId, IEnumerable<Clip> clips);
        public abstract Task<ValueTuple<IEnumerable<PlayerData.Datasource>, IEnumerable<DataProviderConfiguration>?>> GetPlayerDataUpdatesAsync(long displayId, IplayerFilePath filePath);
        public abstract Task InvalidateCacheAsync();

        /// <summary>
        /// When true, clips whose provider type is marked SupportedOnIplayer get configuration-only
        /// placeholder entries in UpdateClipDataAsync instead of fetched data.
        /// </summary>
        public bool SupportsLocalDataProvider { get; set; }

        public void SetOverrideCurrentTime(DateTime overrideTime) =>
            overrideCurrentTime = overrideTime;

        /// <summary>
        /// Order matters: clips are fetched before components, then urgent messages, then empty
        /// entries are pruned against the same clip and component lists, and player info comes
        /// last. An exception from a component stops the whole update, while clip errors are only
        /// logged.
        /// </summary>
        protected async Task UpdatePlayerDataAsync(DisplayDefinition display, PlayerData playerData, IplayerFilePath? filePath = null, bool isUpdate = false)
        {
            // The list is shared across every link and playlist, so a clip used on several links
            // is fetched only once.
            var specialClips = new List<Clip>();
            var components = new List<KeyValuePair<TemplateComponentConfiguration, DisplayTemplateLink>>();
            foreach (var link in display.TemplateLinks)
            {
                foreach (var playlist in link.Playlists)
                    specialClips = GetSpecialClipInPlaylist(specialClips, playlist.Playlist);

                foreach (var component in link.Components.Where(c => c.UseData))
                {
                    // A component shared by several links is fetched once, with the first link
                    // that contains it. Each kind has its own ids, so the kind is compared too.
                    if (components.Any(c => c.Key.Id == component.Id && c.Key.GetType() == component.GetType()))
                        continue;

                    components.Add(new KeyValuePair<TemplateComponentConfiguration, DisplayTemplateLink>(component, link));
                    // The data source link is resolved by matching the template data source name
                    // to the component's template component name. It is set to null when that name
                    // is null or empty.
                    if (component is ExternalDataComponent externalDataComponent)
                        externalDataComponent.TemplateDataSourceLink = string.IsNullOrEmpty(component?.TemplateComponent?.Name) ? null : link.Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == component.TemplateComponent.Name);
                }

                // Only data sources whose provider type is Live are registered here. Other data
                // sources get their entries through the clip and component fetches below.
                foreach (var ds in link.Template.DataSources)
                {
                    if (ds.DataSource != null && ds.DataSource.ProviderType == Template.DatasourceProviderType.Live)
                        playerData.AddLiveDatasource(ds.ModelDsName, ds.DataSource);
                }
            }

            // The returned PlayerData is the same instance that was passed in, so the result is
            // ignored.
            foreach (var clip in specialClips)
                await UpdateClipDataAsync(display.Id, clip, playerData).ConfigureAwait(false);

            foreach (var component in components)
                await UpdateComponentDataAsync(component.Key, component.Value, playerData).ConfigureAwait(false);

            // Urgent message data always lands under "items", the same key used for message clips
            // without a provider.
            foreach (var clip in display.UrgentMessage)
            {
                var data = await clip.GetDataAsync(_filenameProvider).ConfigureAwait(false);
                if (data != null)
                    playerData.Add("items", data, status: DataSourceStatus.Available);
            }

            // The clip, component and urgent message lists are handed over so PlayerData can
            // decide which entries to drop.
            playerData.RemoveEmpty(specialClips, components.Select(c => c.Key).ToList(), display.UrgentMessage);

            // On a full load filePath must be non-null; the null-forgiving operator only silences
            // the compiler.
            if (!isUpdate)
                playerData.AddComponent("_PlayerInfo", new PlayerInfoDataSource(display, filePath!));
        }

        /// <summary>
        /// Fills and returns the same list instance, skipping inactive clips and any clip whose Id
        /// is already present. Unlike components, clips are compared by Id alone. It recurses into
        /// playlists reached directly or through reference clips, so data clips at any depth are
        /// gathered.
        /// </summary>
        private List<Clip> GetSpecialClipInPlaylist(List<Clip> specialClips, PlaylistDefinition playlist)
        {
            foreach (var clip in playlist.Clips.Where(c => c.UseData && c.IsActive))
            {
                if (!specialClips.Any(c => c.Id == clip.Id))
                    specialClips.Add(clip);
            }

            // A reference clip contributes its target only when the target itself uses data. The
            // reference clip's own UseData is not checked in this pass.
            foreach (var clip in playlist.Clips.Where(c => c.ClipType == PlaylistClipType.ReferenceClip && c.IsActive && c is ReferenceClip r && r.TargetClip != null && r.TargetClip.UseData))
            {
                // Duplicates are checked against the target's Id, so two references to one clip
                // add it once.
                if (!specialClips.Any(c => c.Id == ((ReferenceClip)clip).TargetClip!.Id))
                    specialClips.Add(((ReferenceClip)clip).TargetClip!);
            }

            foreach (var clip in playlist.Clips.Where(c => c.ClipType == PlaylistClipType.ReferenceClip && c.IsActive && c is ReferenceClip && ((ReferenceClip)c).TargetClip != null && ((ReferenceClip)c).TargetClip!.ClipType == PlaylistClipType.Playlist))
                specialClips = GetSpecialClipInPlaylist(specialClips, ((PlaylistClip)((ReferenceClip)clip).TargetClip!).PlaylistClipPlaylist!);

            foreach (var clip in playlist.Clips.Where(c => c.IsActive && c.ClipType == PlaylistClipType.Playlist && c is PlaylistClip p && p.PlaylistClipPlaylist != null))
                specialClips = GetSpecialClipInPlaylist(specialClips, ((PlaylistClip)clip).PlaylistClipPlaylist!);

            return specialClips;
        }

        /// <summary>
        /// Fetches one component's data and adds it to playerData under the template component
        /// name. Any failure is wrapped in a new Exception and rethrown. The link may be null when
        /// this is called for transport data found in clip results.
        /// </summary>
        protected async Task UpdateComponentDataAsync(TemplateComponentConfiguration comp, DisplayTemplateLink? link, PlayerData playerData)
        {
            try
            {
                Type? dataProviderType = null;
                if (comp.DataProvider == null)
                {
                    // With no explicit provider, the first known provider listing this component
                    // type is used. If none matches, the component loads its own data in the final
                    // branch.
                    var defaultDataProvider = BaseDataProvider.GetKnownDataProviders(false, true).FirstOrDefault(d => d.GetComponentsTypes().Contains(comp.ComponentType));
                    if (defaultDataProvider != null)
                        dataProviderType = defaultDataProvider.GetDataProviderType();
                }
                else
                {
                    dataProviderType = comp.DataProvider.GetDataProviderType();
                }

                // This repeats the link lookup done while gathering components. That is needed
                // because this method is also reached from the clip path, which does not go
                // through that gathering step.
                if (comp is ExternalDataComponent externalDataComponent)
                    externalDataComponent.TemplateDataSourceLink = string.IsNullOrEmpty(comp?.TemplateComponent?.Name) ? null : link!.Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == comp.TemplateComponent.Name);

                if (dataProviderType != null)
                {
                    var dataProvider = _serviceProvider.GetService(dataProviderType) as IDataProvider;
                    if (dataProvider != null)
                    {
                        // The component's own configuration is passed here, which is null when a
                        // default provider was chosen above.
                        dataProvider.SetConfiguration(comp.DataProvider);
                        // The method is looked up by the component's runtime type, so a provider
                        // must declare an overload for that exact type. The result is a task,
                        // awaited through dynamic because its result type is only known at run
                        // time.
                        var method = dataProviderType.GetMethod("GetDataForComponentAsync", [comp.GetType(), typeof(DisplayTemplateLink), typeof(IServiceProvider)])!;
                        var result = method.Invoke(dataProvider, [comp, link, _serviceProvider]);
                        var data = (await ((dynamic)result).ConfigureAwait(false)) as IDatasourceData;
                        // External data also records its Url on the entry; other data is added
                        // without one.
                        if (data is Data.External.ExternalData)
                        {
                            var externalData = data as Data.External.ExternalData;
                            playerData.AddComponent(comp.TemplateComponent!.Name, externalData!, comp.UniqueIdentifier!, externalData!.Url, comp.DataProviderId);
                        }
                        else
                        {
                            playerData.AddComponent(comp.TemplateComponent!.Name, data!, comp.UniqueIdentifier!, null, comp.DataProviderId);
                        }
                    }
                    else
                        throw new InvalidOperationException($"Could not resolve dataProvider {dataProviderType.Name}");
                }
                else
                {
                    // Without any provider, the component produces its own data from files. A null
                    // result adds nothing.
                    var componentData = await comp.GetDataAsync(_filenameProvider).ConfigureAwait(false);
                    if (componentData != null)
                        playerData.AddComponent(comp.TemplateComponent!.Name, componentData);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error geting playerdata", ex);
            }
        }

        /// <summary>
        /// Fetches a clip's data into playerData and returns the same instance. Exceptions are
        /// logged rather than thrown, so entries added before a failure stay in place.
        /// </summary>
        protected async Task<PlayerData> UpdateClipDataAsync(long displayId, Clip clip, PlayerData playerData)
        {
            try
            {
                Type? dataProviderType = null;
                DataProviderConfiguration? defaultDataProvider = null;
                if (clip.DataProvider == null)
                {
                    // A default provider must match both the clip type and the clip subtype. For
                    // example, a provider listing the pair (Message, X) does not match a Message
                    // clip whose subtype is Y.
                    defaultDataProvider = BaseDataProvider.GetKnownDataProviders(false, true).FirstOrDefault(d => d.GetClipTypes().Any(dc => dc.Key == clip.ClipType && dc.Value == clip.ClipSubType));
                    if (defaultDataProvider != null)
                    {
                        dataProviderType = defaultDataProvider.GetDataProviderType();
                        // This is called as a static method (null target), and only if the
                        // provider type declares it. It lets the default configuration be filled
                        // in before use.
                        var setDataProviderTypeConfig = dataProviderType.GetMethod("SetBaseDataProviderConfigurationValues", [typeof(DataProviderConfiguration), typeof(IServiceProvider)]);
                        if (setDataProviderTypeConfig != null)
                            setDataProviderTypeConfig?.Invoke(null, [defaultDataProvider, _serviceProvider]);
                    }
                }
                else
                    dataProviderType = clip.DataProvider.GetDataProviderType();

                var attribute = dataProviderType != null ? dataProviderType.GetCustomAttribute<DataProviderDefinitionAttribute>() : null;
                // The local path requires an explicit provider id or a provider type whose
                // attribute marks it as Base.
                if (clip.UseData && clip.IsActive && (clip.DataProviderId != null || attribute?.Base == true))
                {
                    // In local mode nothing is fetched. Each template data source that has an
                    // entry in DataUniqueIdentifiers gets a NoValue placeholder carrying the
                    // provider configuration, refresh settings and unique identifier, and the
                    // method then returns early.
                    if (SupportsLocalDataProvider && (attribute?.SupportedOnIplayer == true))
                    {
                        foreach (TemplateDataSourceLink ds in clip.Template!.DataSources)
                        {
                            if (clip.DataUniqueIdentifiers.TryGetValue(ds.ModelDsName, out string? name))
                            {
                                playerData.Add(ds.ModelDsName, null, null, null, DataSourceStatus.NoValue, null,
                                    (clip as IEntityWithRefreshRate)?.RefreshRate ?? 0, (clip as IEntityWithRefreshRate)?.RefreshOnDateChange ?? false, (byte)30, clip.DataProvider ?? defaultDataProvider,
                                    attribute?.Guid, null, null, null, null, null, name, true);
                            }
                        }

                        return playerData;
                    }
                }


                if (clip.UseData && clip.IsActive)
                {
                    // Data is stored under the first template data source name, or "items" when
                    // the clip has no template or no data sources. External data items can
                    // override this with their own Name.
                    var name = "items";
                    if (clip.Template != null && clip.Template.DataSources != null && clip.Template.DataSources.Count > 0)
                        name = clip.Template.DataSources.FirstOrDefault()!.ModelDsName;

                    if (dataProviderType != null)
                    {
                        var dataProvider = _serviceProvider.GetService(dataProviderType) as IDataProvider;
                        if (dataProvider != null)
                        {
                            dataProvider.SetConfiguration(clip.DataProvider ?? defaultDataProvider);
                            if (overrideCurrentTime != null)
                                dataProvider.SetOverrideCurrentTime(overrideCurrentTime.Value);

                            // As for components, the overload is found by the clip's runtime type.
                            // The awaited result is enumerated, and each item is one data source.
                            var method = dataProviderType.GetMethod("GetDatasForClipAsync", [clip.GetType(), typeof(IServiceProvider)])!;
                            var result = method.Invoke(dataProvider, [clip, _serviceProvider]);
                            foreach (var data in (await ((dynamic)result).ConfigureAwait(false)) as IEnumerable)
                            {
                                // Items without a status are treated as Available.
                                var status = (data as IDatasourceDataWithStatus)?.Status ?? DataSourceStatus.Available;
                                IDatasourceData ds = (data as IDatasourceData)!;
                                var url = (data as Data.External.ExternalData)?.Url;
                                var fileId = data is Data.External.ExternalData ? ((Data.External.ExternalData)data).FileId : null;
                                var dsName = (data as Data.External.ExternalData)?.Name ?? name;

                                // A load error keeps the entry but replaces its data with an empty
                                // one. The empty data carries the same unique identifier, last
                                // update and entities in use.
                                if (status == DataSourceStatus.LoadError)
                                    ds = new EmptyDatasourceData(ds.UniqueIdentifier, ds.LastUpdate, ds.GetEntitiesInUse());

                                if (clip is ExternalDataClip)
                                {
                                    var ext = clip as ExternalDataClip;
                                    // First throws when no settings match dsName. The catch below
                                    // then logs the error, and any items already added remain.
                                    var settings = ext!.ExternalDataSettings.First(s => s.ModelDsName == dsName);
                                    var refreshRate = settings.RefreshRate;
                                    var requestTimeout = settings.RequestTimeout;
                                    var dataProcessor = settings.DataProcessor;
                                    var dataProcessorParameter = settings.DataProcessorParameter;
                                    var headers = settings.RequestHeaders;
                                    var dataType = settings.DataType;

                                    // Excel and CSV settings are looked up by the same data source
                                    // name. Each is null unless the template data source is of
                                    // that kind.
                                    TemplateExcelDataSource? excel = clip.Template!.DataSources.FirstOrDefault(d => d.ModelDsName == dsName)?.DataSource as TemplateExcelDataSource;
                                    TemplateCsvDataSource? csv = clip.Template!.DataSources.FirstOrDefault(d => d.ModelDsName == dsName)?.DataSource as TemplateCsvDataSource;
                                    playerData.Add(dsName, ds, url, fileId, status, dataType,
                                                   refreshRate, false, requestTimeout, clip.DataProvider,
                                                   null, headers, dataProcessor, dataProcessorParameter, excel, csv);
                                }
                                else
                                {
                                    // Non-external clips use the clip's refresh settings, with 0
                                    // and false when the clip has none.
                                    playerData.Add(dsName, ds, url, fileId, status, null,
                                                   (clip as Playlist.Clips.IEntityWithRefreshRate)?.RefreshRate ?? 0, (clip as Playlist.Clips.IEntityWithRefreshRate)?.RefreshOnDateChange ?? false, (byte)30, clip.DataProvider);
                                }
                            }

                            // This scans every entry in playerData, not just those added for this
                            // clip. Any transport data with a matching provider id and the given
                            // unique identifier prefix has its component fetched, so entries from
                            // an earlier clip with the same provider id are fetched again.
                            foreach (var datasource in playerData.DataWrapper)
                            {
                                if (datasource.DataProviderId == clip.DataProviderId
                                    && datasource.UniqueIdentifier != null
                                    && datasource.UniqueIdentifier.StartsWith("ExternalService_TransportComponentData")
                                    && datasource.Data != null)
                                {
                                    var transportData = datasource.Data as TransportComponentData;
                                    await UpdateComponentDataAsync(transportData!.Component, null, playerData).ConfigureAwait(false);
                                }
                            }
                        }
                        else
                            throw new InvalidOperationException($"Could not resolve dataProvider {dataProviderType.Name}");
                    }
                    else if (clip.ClipType == PlaylistClipType.Message)
                    {
                        var data = await clip.GetDataAsync(_filenameProvider).ConfigureAwait(false);
                        if (data != null)
                            playerData.Add("items", data, status: DataSourceStatus.Available);
                    }
                    else
                    {
                        var data = await clip.GetDataAsync(_filenameProvider).ConfigureAwait(false);
                        if (data != null)
                            playerData.Add(name, data, status: DataSourceStatus.Available);
                    }
                }
            }
            catch (Exception ex)
            {
                // The clip's ToString is used to identify it in the log message.
                _logger?.LogError(ex, "Failed to get data for {Clip}", (clip as Clip).ToString());
            }

            return playerData;
        }
    }
}
