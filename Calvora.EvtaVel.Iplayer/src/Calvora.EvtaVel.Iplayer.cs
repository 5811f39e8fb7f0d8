/*
 * Keeps a player's datasources and data-provider configurations in memory and builds the
 * JSON-serializable description of a display. Each add method locks DataWrapper and matches an
 * incoming entry to an existing one by key and identifier. It updates the entry in place, or
 * appends a new one whose Id comes from the shared idIterator counter. Between BeginTransaction
 * and EndTransaction, each entry or provider that was created or changed is recorded once, and
 * EndTransaction hands those records back. IplayerDefinition, ScreenSize and ScreenContent turn a
 * DisplayDefinition into screen size, model configuration, playlist and related files, file groups
 * and font families for serialization.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Display;
using Calvora.Common;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Files;
using Calvora.Common.DataHandler;
using Calvora.Common.Fonts;

namespace Calvora.EvtaVel.Iplayer
{
    /// <summary>
    /// Datasource entries for one player. The DataWrapper list is the lock object for every method
    /// that reads or changes it. Because Monitor locks are reentrant, the add methods can call the
    /// locking lookup methods while already holding the lock.
    /// </summary>
    public class PlayerData
    {
        public List<Datasource> DataWrapper { get; set; } = new List<Datasource>();

        public List<DataProviderConfiguration> DataProviders { get; set; } = new List<DataProviderConfiguration>();

        /// <summary>
        /// Changed entries for the open transaction, compared by reference through List.Contains.
        /// Datasource does not override Equals here, so the same object is recorded only once
        /// however many times it changes.
        /// </summary>
        private List<Datasource> changesInTransaction = new List<Datasource>();
        private List<DataProviderConfiguration> dataProvidersChangesInTransaction = new List<DataProviderConfiguration>();

        /// <summary>
        /// Next Id to hand out. Standard, live and component entries all draw from this one
        /// counter, starting at 0. It is incremented only after a new entry is appended, so Ids
        /// follow creation order.
        /// </summary>
        private long idIterator = 0;

        public bool TrackingChanges { get; private set; }
        /// <summary>
        /// Only sets the flag and does not clear the pending lists. A second call while a
        /// transaction is open simply keeps tracking.
        /// </summary>
        public void BeginTransaction()
        {
            TrackingChanges = true;
        }

        /// <summary>
        /// Throws if BeginTransaction was not called first. Datasources come back sorted by Id,
        /// which is creation order: changes to entries 5 and then 2 return as 2, 5. Providers come
        /// back in the order they were recorded. Both pending lists are replaced with new ones, so
        /// later tracking never alters the returned collections.
        /// </summary>
        public (IEnumerable<Datasource> datasources, IEnumerable<DataProviderConfiguration> dataProviders) EndTransaction()
        {
            if (!TrackingChanges) throw new InvalidOperationException("No active transaction");
            TrackingChanges = false;

            var datasourcesChanges = changesInTransaction.OrderBy(i => i.Id).ToList();
            var dataProvidersChanges = dataProvidersChangesInTransaction;

            changesInTransaction = new List<Datasource>();
            dataProvidersChangesInTransaction = new List<DataProviderConfiguration>();

            return (datasourcesChanges, dataProvidersChanges);
        }

        /// <summary>
        /// Returns a new list built under the lock. Callers get a snapshot, and later adds do not
        /// change it.
        /// </summary>
        public List<Datasource> GetComponentDatasourceByKey(string key)
        {
            lock (DataWrapper)
            {
                return DataWrapper.Where(d => d.DataSourceKey == key && d.IsComponent).ToList();
            }

        }

        public List<Datasource> GetLiveDatasourceByKey(string key)
        {
            lock (DataWrapper)
            {
                return DataWrapper.Where(d => d.DataSourceKey == key && d.Type == DatasourceProviderType.Live).ToList();
            }
        }

        /// <summary>
        /// Called from inside Add's lock; a fresh caller also takes the lock itself.
        /// </summary>
        private Datasource GetDatasourceByUniqueIdentifier(string key, string uniqueIdentifier)
        {
            lock (DataWrapper)
            {
                // Entries that hold data match on the data's identifier; entries with null Data
                // match on their stored identifier. Live sources are never returned.
                return DataWrapper.FirstOrDefault(d => d.DataSourceKey == key && d.Type != DatasourceProviderType.Live && (d.Data != null ? d.Data.UniqueIdentifier : d.UniqueIdentifier) == uniqueIdentifier);
            }
        }

        /// <summary>
        /// Upserts a standard datasource by key plus identifier. The identifier is the data's own
        /// UniqueIdentifier when data is present, otherwise the uniqueIdentifier argument. The
        /// Excel and CSV settings are flattened first so they can be compared with and stored on
        /// the entry.
        /// </summary>
        public void Add(string key, IDatasourceData data, string URL = null, long? fileId = null, DataSourceStatus status = DataSourceStatus.Available,
            ExternalDataTypes? externalDataType = null,
            int refreshRate = 0,
            bool refreshOnDateChange = false,
            byte requestTimeout = 30,
            DataProviderConfiguration dataProvider = null,
            Guid? dataProviderGuid = null,
            string requestHeaders = null,
            string dataProcessor = null,
            string dataProcessorParameters = null,
            TemplateExcelDataSource excelSettings = null,
            TemplateCsvDataSource csvSettings = null,
            string uniqueIdentifier = null,
            bool includeDataProviderConfiguration = false
        )
        {
            var excelSheetName = excelSettings?.ExcelRangeSheet;
            var excelRangeName = excelSettings?.ExcelRangeName;
            var excelRangePoint1 = excelSettings?.ExcelRangePoint1;
            var excelRangePoint2 = excelSettings?.ExcelRangePoint2;
            var excelTransposeData = excelSettings?.TransposeData ?? false;

            var csvHasHeaders = csvSettings?.HasHeaders ?? false;
            var csvDelimiter = csvSettings?.Delimiter;

            lock (DataWrapper)
            {
                var existing = GetDatasourceByUniqueIdentifier(key, data?.UniqueIdentifier ?? uniqueIdentifier);

                if (existing != null)
                {
                    // The data is replaced when the entry has none, when the incoming LastUpdate
                    // is newer, or when DataIdentifier differs. If data is null and the entry
                    // already holds data, the data is kept and only a status change is applied.
                    // Equal LastUpdate with the same DataIdentifier also keeps the old data.
                    if (existing.Data == null || (data != null && (existing.Data.LastUpdate < data.LastUpdate || existing.Data.DataIdentifier != data.DataIdentifier)))
                    {
                        existing.Data = data;
                        existing.Status = status;
                        // Falls back to an empty dictionary, so entries updated here never get a
                        // null EntitiesInUse.
                        existing.EntitiesInUse = data?.GetEntitiesInUse() ?? new Dictionary<string, ICollection<object>>();

                        if (TrackingChanges)
                        {
                            AddToChanges(existing);
                        }
                    }
                    else if (existing.Status != status)
                    {
                        existing.Status = status;

                        if (TrackingChanges)
                        {
                            AddToChanges(existing);
                        }
                    }

                    // If every refresh, provider, processor, header, Excel and CSV setting already
                    // matches, nothing else is written. URL and FileId are not part of this check
                    // and are only set when an entry is first created.
                    if (
                        existing.RefreshRate == refreshRate &&
                        existing.RefreshOnDateChange == refreshOnDateChange &&
                        existing.RequestTimeout == requestTimeout &&
                        existing.DataProviderId == dataProvider?.Id &&
                        existing.DataProviderGuid == dataProviderGuid &&
                        existing.DataProcessor == dataProcessor &&
                        existing.DataProcessorParameters == dataProcessorParameters &&
                        existing.ExternalDataType == externalDataType &&
                        existing.RequestHeaders == requestHeaders &&
                        existing.ExcelSheetName == excelSheetName &&
                        existing.ExcelRangeName == excelRangeName &&
                        existing.ExcelRangePoint1 == excelRangePoint1 &&
                        existing.ExcelRangePoint2 == excelRangePoint2 &&
                        existing.ExcelTransposeData == excelTransposeData &&
                        existing.CsvDelimiter == csvDelimiter &&
                        existing.CsvHasHeaders == csvHasHeaders
                    )
                    {
                        // The provider is still checked on this early return, so a newer provider
                        // configuration is stored even when the datasource settings are unchanged.
                        if (dataProvider != null && includeDataProviderConfiguration)
                        {
                            ValidateDataProvider(dataProvider);
                        }
                        return;
                    }

                    existing.RefreshRate = refreshRate;
                    existing.RefreshOnDateChange = refreshOnDateChange;
                    existing.RequestTimeout = requestTimeout;
                    existing.DataProviderId = dataProvider?.Id;
                    existing.DataProviderGuid = dataProviderGuid;
                    existing.DataProcessor = dataProcessor;
                    existing.DataProcessorParameters = dataProcessorParameters;
                    existing.ExternalDataType = externalDataType;
                    existing.RequestHeaders = requestHeaders;

                    existing.ExcelSheetName = excelSheetName;
                    existing.ExcelRangeName = excelRangeName;
                    existing.ExcelRangePoint1 = excelRangePoint1;
                    existing.ExcelRangePoint2 = excelRangePoint2;
                    existing.ExcelTransposeData = excelTransposeData;

                    existing.CsvDelimiter = csvDelimiter;
                    existing.CsvHasHeaders = csvHasHeaders;

                    // Recorded whenever the settings differ, even if the data branch above already
                    // recorded this entry; AddToChanges keeps it to one record.
                    if (TrackingChanges)
                    {
                        AddToChanges(existing);
                    }
                }
                else
                {
                    // New entries keep the defaults Type Standard and IsComponent false, so the
                    // live and component lookups never return them.
                    var datasource = new Datasource
                    {
                        Id = idIterator,
                        Data = data,
                        DataSourceKey = key,
                        URL = URL,
                        FileId = fileId,
                        Status = status,
                        UniqueIdentifier = data?.UniqueIdentifier ?? uniqueIdentifier,
                        RefreshRate = refreshRate,
                        RequestTimeout = requestTimeout,
                        RefreshOnDateChange = refreshOnDateChange,
                        DataProviderId = dataProvider?.Id,
                        DataProviderGuid = dataProviderGuid,
                        DataProcessor = dataProcessor,
                        DataProcessorParameters = dataProcessorParameters,
                        ExternalDataType = externalDataType,
                        RequestHeaders = requestHeaders,
                        ExcelSheetName = excelSheetName,
                        ExcelRangeName = excelRangeName,
                        ExcelRangePoint1 = excelRangePoint1,
                        ExcelRangePoint2 = excelRangePoint2,
                        ExcelTransposeData = excelTransposeData,
                        CsvDelimiter = csvDelimiter,
                        CsvHasHeaders = csvHasHeaders,
                        EntitiesInUse = data?.GetEntitiesInUse() ?? new Dictionary<string, ICollection<object>>()
                    };

                    DataWrapper.Add(datasource);
                    idIterator++;

                    if (TrackingChanges)
                    {
                        AddToChanges(datasource);
                    }
                }

                // Providers are stored only when includeDataProviderConfiguration is true.
                // Otherwise the entry keeps only the provider's Id.
                if (dataProvider != null && includeDataProviderConfiguration)
                {
                    ValidateDataProvider(dataProvider);
                }
            }
        }

        /// <summary>
        /// Matches on both Id and Guid. The incoming provider replaces the stored one only if there
        /// is none or its LastUpdate is strictly newer, so equal timestamps keep the stored object.
        /// A replaced provider is removed and re-added, which moves it to the end of DataProviders.
        /// </summary>
        private void ValidateDataProvider(DataProviderConfiguration dataProvider)
        {
            var existing = DataProviders.FirstOrDefault(d => d.Id == dataProvider.Id && d.Guid == dataProvider.Guid);

            if (existing == null || existing.LastUpdate < dataProvider.LastUpdate)
            {
                if (existing != null)
                {
                    DataProviders.Remove(existing);
                }

                DataProviders.Add(dataProvider);

                if (TrackingChanges)
                {
                    AddToDataProviderChanges(dataProvider);
                }
            }
        }

        /// <summary>
        /// Keeps at most one live entry per key. An existing entry gets only its GetUrl and SaveUrl
        /// refreshed, and it is recorded as changed even when both URLs are the same as before.
        /// </summary>
        public void AddLiveDatasource(string key, TemplateDataSource dataSource)
        {
            lock (DataWrapper)
            {
                var existing = GetLiveDatasourceByKey(key).FirstOrDefault();

                if (existing != null)
                {
                    existing.GetUrl = dataSource.GetUrl;
                    existing.SaveUrl = dataSource.SaveUrl;

                    if (TrackingChanges)
                    {
                        AddToChanges(existing);
                    }
                }
                else
                {
                    // The identifier is built once at creation from the data type and the two
                    // URLs, for example "Live_" + DataType + "_/g_/s" for GetUrl "/g" and SaveUrl
                    // "/s". It is not rebuilt when the URLs change later.
                    var liveDataSource = new Datasource
                    {
                        Id = idIterator,
                        Type = DatasourceProviderType.Live,
                        Data = null,
                        DataSourceKey = key,
                        GetUrl = dataSource.GetUrl,
                        SaveUrl = dataSource.SaveUrl,
                        UniqueIdentifier = "Live_" + dataSource.DataType + "_" + dataSource.GetUrl + "_" + dataSource.SaveUrl
                    };

                    DataWrapper.Add(liveDataSource);
                    idIterator++;

                    if (TrackingChanges)
                    {
                        AddToChanges(liveDataSource);
                    }
                }
            }
        }

        private void AddToChanges(Datasource datasource)
        {
            if (!changesInTransaction.Contains(datasource))
            {
                changesInTransaction.Add(datasource);
            }
        }

        /// <summary>
        /// Deduplicates by reference, like AddToChanges.
        /// </summary>
        private void AddToDataProviderChanges(DataProviderConfiguration dataProvider)
        {
            if (!dataProvidersChangesInTransaction.Contains(dataProvider))
            {
                dataProvidersChangesInTransaction.Add(dataProvider);
            }
        }

        /// <summary>
        /// Keeps at most one component entry per key. Unlike Add, the match ignores identifiers,
        /// and a differing UniqueIdentifier is itself a reason to replace the data. Only Data and
        /// EntitiesInUse change on an existing component; URL, DataProviderId and
        /// RefreshOnDateChange keep their creation values.
        /// </summary>
        public void AddComponent(string key, IDatasourceData data, string uniqueIdentifier = null, string URL = null, long? dataProviderId = null)
        {
            lock (DataWrapper)
            {
                var existing = GetComponentDatasourceByKey(key).FirstOrDefault();

                if (existing != null)
                {
                    if (
                        existing.Data == null ||
                        existing.Data.LastUpdate < data.LastUpdate ||
                        existing.Data.UniqueIdentifier != data.UniqueIdentifier ||
                        existing.Data.DataIdentifier != data.DataIdentifier
                    )
                    {
                        existing.Data = data;
                        existing.EntitiesInUse = data?.GetEntitiesInUse() ?? new Dictionary<string, ICollection<object>>();

                        if (TrackingChanges)
                        {
                            AddToChanges(existing);
                        }
                    }
                }
                else
                {
                    bool refreshOnDateChange = false;
                    // Only components whose identifier starts with this prefix refresh on date
                    // change, and only when the entry is first created.
                    if (data.UniqueIdentifier != null && data.UniqueIdentifier.StartsWith("ExternalService_TransportComponentData"))
                    {
                        refreshOnDateChange = true;
                    }

                    var component = new Datasource
                    {
                        Id = idIterator,
                        IsComponent = true,
                        Data = data,
                        DataSourceKey = key,
                        URL = URL,
                        UniqueIdentifier = data?.UniqueIdentifier ?? uniqueIdentifier,
                        DataProviderId = dataProviderId,
                        EntitiesInUse = data?.GetEntitiesInUse(),
                        RefreshOnDateChange = refreshOnDateChange
                    };

                    DataWrapper.Add(component);
                    idIterator++;

                    if (TrackingChanges)
                    {
                        AddToChanges(component);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes a fresh PlayerData holding a copy of the entry list. The output therefore
        /// carries the current entries, an empty DataProviders list and TrackingChanges false. The
        /// copy shares the Datasource objects, so the lock is held for the whole write to keep add
        /// methods from changing them mid-serialization.
        /// </summary>
        public void SerializeToJsonStream(TextWriter textWriter)
        {
            lock (DataWrapper)
            {
                var newPlayerData = new PlayerData();
                newPlayerData.DataWrapper = DataWrapper.ToList();

                var ser = new JsonSerializer();
                ser.Serialize(textWriter, newPlayerData);
            }
        }

        /// <summary>
        /// Drops every entry that no special clip, special component or urgent message refers to by
        /// UniqueIdentifier and that has no GetUrl. Live entries with a GetUrl always stay.
        /// Removals are not recorded as changes, and Ids are not reused. All three lists must be
        /// non-null, because LINQ Any throws on a null source.
        /// </summary>
        public void RemoveEmpty(List<Clip> specialClips, List<TemplateComponentConfiguration> specialComponents, List<UrgentMessageConfig> urgentMessage)
        {
            lock (DataWrapper)
            {
                DataWrapper.RemoveAll(d =>
                    !specialClips.Any(c => c.DataUniqueIdentifiers.Any(u => u.Value == d.UniqueIdentifier)) &&
                    !specialComponents.Any(c => c.UniqueIdentifier == d.UniqueIdentifier) &&
                    !urgentMessage.Any(m => m.UniqueIdentifier == d.UniqueIdentifier) &&
                    string.IsNullOrEmpty(d.GetUrl)
                );
            }
        }

        /// <summary>
        /// One stored datasource, whether standard, live or component, together with its refresh,
        /// provider, processing, Excel and CSV settings.
        /// </summary>
        public class Datasource
        {
            public long Id { get; set; }
            public string DataSourceKey { get; set; }
            public string URL { get; set; }
            public DataSourceStatus Status { get; set; } = DataSourceStatus.Available;
            public DatasourceProviderType Type { get; set; } = DatasourceProviderType.Standard;
            public IDatasourceData Data { get; set; }
            public bool IsComponent { get; set; }
            public string GetUrl { get; set; }
            public string SaveUrl { get; set; }
            /// <summary>
            /// Defaults to true and is not changed anywhere in this class.
            /// </summary>
            public bool IsNotArrayHeavy { get; set; } = true;
            public string UniqueIdentifier { get; set; }
            public int RefreshRate { get; set; }
            /// <summary>
            /// Add passes 30 by default. As a byte, the value is limited to 0 through 255.
            /// </summary>
            public byte RequestTimeout { get; set; }
            public bool RefreshOnDateChange { get; set; }
            public long? DataProviderId { get; set; }
            public Guid? DataProviderGuid { get; set; }
            public string DataProcessor { get; set; }
            public string DataProcessorParameters { get; set; }
            /// <summary>
            /// Written to JSON as the enum member's name instead of its number.
            /// </summary>
            [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
            public ExternalDataTypes? ExternalDataType { get; set; }
            public string RequestHeaders { get; set; }
            
            public string ExcelSheetName { get; set; }
            public string ExcelRangeName { get; set; }
            public string ExcelRangePoint1 { get; set; }
            public string ExcelRangePoint2 { get; set; }
            public bool ExcelTransposeData { get; set; }
            public bool CsvHasHeaders { get; set; }
            public string CsvDelimiter { get; set; }

            public long? FileId { get; set; }
            
            /// <summary>
            /// Filled from the data's GetEntitiesInUse when data is set.
            /// </summary>
            public IDictionary<string, ICollection<object>> EntitiesInUse { get; set; }
        }
    }

    /// <summary>
    /// Everything a player receives about one display, written out as a single JSON document.
    /// </summary>
    public class IplayerDefinition
    {
        public ScreenSize ScreenSize { get; set; }
        public EvtaVel.Iplayer.ModelDefinition.ModelConfig ModelConfig { get; set; }
        public ScreenContent ScreenContent { get; set; }
        /// <summary>
        /// Not set by either constructor.
        /// </summary>
        public long RetrievalDate { get; set; }

        /// <summary>
        /// Left out of the JSON entirely when null, instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? AuthorizedUntil { get; set; }

        public bool DedicatedDevice { get; set; }

        /// <summary>
        /// Kept only on the object. It is private and marked JsonIgnore, so it never appears in the
        /// output.
        /// </summary>
        [JsonIgnore]
        private EvtaVel.Iplayer.ModelDefinition.IplayerFilePath FilePath { get; set; }
        public void SerializeToJsonStream(TextWriter textWriter)
        {
            var ser = new JsonSerializer();
            ser.Serialize(textWriter, this);
        }

        /// <summary>
        /// Fills every nested object with an empty instance, so serialization never writes null for
        /// them.
        /// </summary>
        public IplayerDefinition()
        {
            ScreenSize = new ScreenSize();
            ModelConfig = new EvtaVel.Iplayer.ModelDefinition.ModelConfig();
            ScreenContent = new ScreenContent();
        }

        /// <summary>
        /// The display must be non-null, since its Size, Rotation and PlayerId are read directly.
        /// The same filePath instance is stored and handed to ModelConfig, and a new one is created
        /// first when none is given.
        /// </summary>
        public IplayerDefinition(
            EvtaVel.Display.DisplayDefinition display,
            EvtaVel.Iplayer.ModelDefinition.IplayerFilePath filePath = null,
            PlayerDisplayOnOffSchedule displayOnOffSchedule = null,
            PlayerUpgradeSchedule playerUpgradeSchedule = null,
            List<PlayerCommand> playerCommands = null,
            Calvora.Common.AccountGroup accountGroup = null
        )
        {
            filePath ??= new EvtaVel.Iplayer.ModelDefinition.IplayerFilePath();
            FilePath = filePath;

            this.ScreenSize = new ScreenSize(display.Size.Width, display.Size.Height, display.Rotation);
            ModelConfig = new EvtaVel.Iplayer.ModelDefinition.ModelConfig(
                filePath,
                displayOnOffSchedule,
                playerUpgradeSchedule,
                playerCommands,
                display,
                display.Player
            );
            ScreenContent = new ScreenContent(display);

            // Null when no account group is passed, and the property is then omitted from the
            // JSON.
            AuthorizedUntil = accountGroup?.DisableLicencesValidationUntil;
            // Defaults to false when the display has no player.
            DedicatedDevice = display.Player?.DedicatedDevice ?? false;
        }

    }

    /// <summary>
    /// Display dimensions plus rotation, copied from the display in IplayerDefinition.
    /// </summary>
    public class ScreenSize
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int Rotation { get; set; }

        public ScreenSize()
        {

        }

        /// <summary>
        /// Rotation defaults to 0 when not given.
        /// </summary>
        public ScreenSize(int width, int height, int rotation = 0)
        {
            this.Width = width;
            this.Height = height;
            this.Rotation = rotation;
        }
    }

    /// <summary>
    /// Playlist and the files, file groups and font families a display's content refers to.
    /// </summary>
    public class ScreenContent
    {
        public long Id { get; set; }
        public ScreenPlaylist Playlist { get; set; }
        public List<Files.File> Files { get; set; } = new List<Files.File>();
        public List<FileGroup> FileGroups { get; set; } = new List<FileGroup>();
        public List<FontFamily> FontFamilies { get; set; } = new List<FontFamily>();

        /// <summary>
        /// Gives an empty playlist and empty lists, so no member is null.
        /// </summary>
        public ScreenContent()
        {
            this.Playlist = new ScreenPlaylist();
        }

        /// <summary>
        /// Id comes from the display's player Id. The related-entity crawl runs three times, once
        /// per list, and each pass keeps only keys whose exact runtime type matches, so an object
        /// of a subclass of Files.File would not be included in Files.
        /// </summary>
        public ScreenContent(Display.DisplayDefinition display)
        {
            Id = display.PlayerId;
            Playlist = new ScreenPlaylist(display);

            Files = EntitiesCrawler
                .GetAllRelatedEntities(display, true)
                .Where(e => e.Key.GetType() == typeof(Files.File))
                .Select(f => f.Key as Files.File)
                .ToList();

            FileGroups = EntitiesCrawler
                .GetAllRelatedEntities(display, true)
                .Where(e => e.Key.GetType() == typeof(FileGroup))
                .Select(f => f.Key as FileGroup)
                .ToList();

            FontFamilies = EntitiesCrawler
                .GetAllRelatedEntities(display, true)
                .Where(e => e.Key.GetType() == typeof(FontFamily))
                .Select(f => f.Key as FontFamily)
                .ToList();
        }
    }
}
