/*
 * Resolves external data sources (XML, XLST, Excel, JSON, CSV) into ExternalData objects for clips
 * and display components, keeping the raw download in the disk cache under a key built from the
 * settings. A source is filled in one of three ways: copied from a linked file in the file store,
 * refreshed in the background through the update tracker (UpdateAsync downloads it and records a
 * status entry), or downloaded on demand when there is no tracker. _GetDataForDataSourceAsync then
 * reads the cached stream back, parses it by data type, stamps name, URL, status and timestamp on
 * it, and applies the parking filters. UpdateAsync and the read path find each other's cache
 * entries only through GetKey and GetStatusKey, so both must derive keys from the same settings
 * fields.
 */
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.External;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Utils;
using Calvora.ServerFileStore;

using CsvHelper;
using CsvHelper.Configuration;

using Microsoft.Data.SqlClient;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using System;
using System.Text.RegularExpressions;
using Calvora.Common.Scheduler;
using System.Globalization;
using CsvHelper.TypeConversion;
using Newtonsoft.Json.Linq;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Data.External
{
    [DataProviderDefinition(
    "ExternalDataProvider",
    "c271753d-6700-47c7-a219-3dea0c11bc39",
    false,
    Base = true)]
    public class ExternalDataProvider : BaseDataProvider, IExternalClipDataProvider, IExternalDataComponentDataProvider
    {
        protected readonly ICachingStore cachingStore;
        /// <summary>
        /// Matches one character at a time, so each character outside letters, digits, dot and
        /// underscore becomes its own underscore in CSV column names.
        /// </summary>
        private static Regex InvalidXmlNodeNameRegex = new Regex(@"[^A-Za-z\._0-9]");

        /// <summary>
        /// Optional; when null, _GetDataForDataSourceAsync downloads unlinked sources itself, and
        /// UpdateAsync never takes its early exit for unused URLs.
        /// </summary>
        private ExternalDataUpdateTracker updateTracker;
        /// <summary>
        /// Optional in the constructor, but the Excel branch of _GetDataForDataSourceAsync calls it
        /// without a null check.
        /// </summary>
        private IExcelFileParser excelFileParser;
        private ISessionProvider sessionProvider;
        private IFileStoreManager fileStoreManager;

        public ExternalDataProvider(
            ICachingStore cachingStore,
            ICalvoraLogger logger,
            ISessionProvider sessionProvider,
            IFileStoreManager fileStoreManager,
            ExternalDataUpdateTracker updateTracker = null,
            IExcelFileParser excelFileParser = null,
            IScheduler scheduler = null)
            : base(logger, scheduler)
        {
            this.updateTracker = updateTracker;
            this.cachingStore = cachingStore;
            this.excelFileParser = excelFileParser;

            this.sessionProvider = sessionProvider;
            this.fileStoreManager = fileStoreManager;
        }

        #region Base DataProvider methods

        /// <summary>
        /// No configuration fields are declared, so the returned list is always empty.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            List<ConfigurationField> fields = new List<ConfigurationField>();

            return fields;
        }
        #endregion

        #region IExternalClipDataProvider
        public async Task<List<ExternalData>> GetDatasForClipAsync(ExternalDataClip clip, IServiceProvider serviceProvider)
        {
            List<ExternalData> datasources = new List<ExternalData>();

            // Each settings entry is resolved on its own; entries that parse to null are left out
            // of the result, so the list can be shorter than ExternalDataSettings.
            foreach (ExternalDataSettings settings in clip.ExternalDataSettings)
            {
                // With exactly one settings entry and no model name, that entry takes the name of
                // the template's first data source. This mutates the settings object and lets the
                // dataSourceLink lookup below find a match.
                if (clip.ExternalDataSettings.Count == 1
                    && string.IsNullOrEmpty(settings.ModelDsName))
                {
                    settings.ModelDsName = clip.Template?.DataSources?.FirstOrDefault()?.ModelDsName;
                }

                ExternalData data = await _GetDataForDataSourceAsync(
                    serviceProvider,
                    settings,
                    dataSourceLink: clip.Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == settings.ModelDsName)).ConfigureAwait(false);

                // Null comes back for null settings, unparseable XML or JSON, XLST documents that
                // are not feeds, and data types with no parser branch.
                if (data != null)
                {
                    datasources.Add(data);
                }
            }

            return datasources;
        }

        /// <summary>
        /// Uses only the first settings entry and links it to the template data source whose model
        /// name equals that entry's name.
        /// </summary>
        public async Task<ExternalData> GetDataForClipAsync(ExternalDataClip clip, IServiceProvider serviceProvider)
        {
            return await _GetDataForDataSourceAsync(
                serviceProvider,
                clip.ExternalDataSettings?.FirstOrDefault(),
                dataSourceLink: clip.Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == clip.ExternalDataSettings?.FirstOrDefault()?.ModelDsName)).ConfigureAwait(false);
        }

        #endregion

        #region IExternalDataComponentDataProvider

        /// <summary>
        /// The template data source is chosen by matching its model name to the component's
        /// template component name, not to the settings.
        /// </summary>
        public async Task<ExternalData> GetDataForComponentAsync(ExternalDataComponent component, DisplayTemplateLink link, IServiceProvider serviceProvider)
        {
            return await _GetDataForDataSourceAsync(
                serviceProvider,
                component.ExternalDataSettings,
                dataSourceLink: link?.Template?.DataSources?.FirstOrDefault(d => d.ModelDsName == component.TemplateComponent.Name)).ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Returns null when nothing is cached under the status key or when the cached text is not
        /// an enum name; the reader disposes the cached stream.
        /// </summary>
        private async Task<DataSourceStatus?> ReadStatusAsync(string statusKey)
        {
            DataSourceStatus? lastStatus = null;

            Stream statusStored = await cachingStore.GetStreamAsync(statusKey, CachingDestination.Disk).ConfigureAwait(false);
            if (statusStored != null)
            {
                using (StreamReader statusReader = new StreamReader(statusStored, Encoding.UTF8))
                {
                    if (Enum.TryParse(await statusReader.ReadToEndAsync().ConfigureAwait(false), out DataSourceStatus status))
                    {
                        lastStatus = status;
                    }
                }
            }
            return lastStatus;
        }

        /// <summary>
        /// Scheduled refresh for one URL. It drops the cache entry when nothing uses the URL,
        /// otherwise it downloads conditionally against the cached date and version, rewrites the
        /// status entry on a change, stores the content and notifies clients.
        /// </summary>
        public async Task UpdateAsync(ExternalDataSettings settings, CancellationToken cancellationToken = default)
        {
            if (settings == null)
                return;

            using (ISession scope = sessionProvider.StartSession())
            {
                string key = this.GetKey(settings);
                string statusKey = GetStatusKey(settings);

                // Both services are resolved from the session scope so the clip and component
                // lookups share the session disposed at the end of the using block.
                PlaylistServices playlistServices = (PlaylistServices)scope.GetService(typeof(PlaylistServices));
                PlayersServices playerServices = (PlayersServices)scope.GetService(typeof(PlayersServices));

                IEnumerable<Clip> clipsTmp = await playlistServices.GetClipsUsingUrlAsync(settings.Url).ConfigureAwait(false);
                List<Clip> clips = clipsTmp.ToList();

                IEnumerable<TemplateComponentConfiguration> componentsTmp = await playerServices.GetComponentsUsingUrlAsync(settings.Url).ConfigureAwait(false);
                List<TemplateComponentConfiguration> components = componentsTmp.ToList();

                // Only when a tracker exists: with no clips or only inactive ones, and no
                // components, the cached content is removed. The job is dropped from the tracker
                // only when the removal actually found a key.
                if (updateTracker != null && (clips.Count <= 0 || clips.All(c => !c.IsActive)) && components.Count <= 0)
                {
                    if (await TryRemoveCachingAsync(key).ConfigureAwait(false))
                    {
                        updateTracker.RemoveAJobByUrl(settings);
                    }
                    return;
                }

                (DateTimeOffset? lastUpdate, string lastVersion) = await cachingStore.GetLastModificationDateAndVersionAsync(key).ConfigureAwait(false);

                // Read before downloading so the new status can be compared with the previous one.
                DataSourceStatus? lastStatus = await ReadStatusAsync(statusKey).ConfigureAwait(false);

                IIclientUpdateNotifierService notifier = (IIclientUpdateNotifierService)scope.GetService(typeof(IIclientUpdateNotifierService));

                IclientExternalDataHandler externalHandler = new IclientExternalDataHandler(
                    scope,
                    updateTracker,
                    logger);
                // stop request if over download time
                CancellationTokenSource timeoutCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(settings.RequestTimeout));
                // The linked token cancels the download when either the caller cancels or
                // RequestTimeout seconds pass; a RequestTimeout of 30 gives a 30-second limit.
                CancellationTokenSource linkedTimeoutCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellationTokenSource.Token);

                ExternalFileInfo externalFileInfo = await externalHandler.DownloadFileAsync(
                        new Uri(settings.Url),
                        externalHandler.ReCheckRelatedFile,
                        lastUpdate,
                        lastVersion,
                        settings.RequestHeaders,
                        settings.DataType,
                        linkedTimeoutCancellationTokenSource.Token).ConfigureAwait(false);
                // Both sources are disposed right after the download, so the timeout does not
                // reach the caching and notification steps below.
                linkedTimeoutCancellationTokenSource.Dispose();
                timeoutCancellationTokenSource.Dispose();

                // Reset after each download so a later call does not recheck related files again.
                externalHandler.ReCheckRelatedFile = false;
                if (externalFileInfo != null)
                {
                    // Clients are notified when the content changed; the status comparison below
                    // can also turn this on.
                    bool notify = externalFileInfo.ContentChanged;

                    // Only a status change is written, with no date or version, so an unchanged
                    // status does not trigger a write or a notification on every run.
                    if (lastStatus != externalFileInfo.DataSourceStatus)
                    {
                        using (MemoryStream statusStream = new MemoryStream())
                        using (StreamWriter writer = new StreamWriter(statusStream, Encoding.UTF8))
                        {
                            writer.Write(externalFileInfo.DataSourceStatus.ToString());
                            writer.Flush();
                            // The writer left the stream at its end; rewinding lets PutAsync read
                            // the status text from the start.
                            statusStream.Position = 0;

                            // ignore last modification and version to avoid an infinite status loop writing.
                            await cachingStore.PutAsync(
                                statusKey,
                                statusStream,
                                new CachingOptions(
                                    CachingDestination.Disk
                                )).ConfigureAwait(false);

                            // A status change alone, for example from available to a load error,
                            // is enough to notify clients even if the content did not change.
                            notify = true;
                        }
                    }

                    // store file
                    await cachingStore.PutAsync(
                        key,
                        externalFileInfo.Stream,
                        new CachingOptions(
                            CachingDestination.Disk,
                            externalFileInfo.LastModificationDate,
                            externalFileInfo.Version)).ConfigureAwait(false);

                    // The downloaded file name is recorded among the related files and the list is
                    // saved only when the content actually changed.
                    if (externalFileInfo.ContentChanged)
                    {
                        externalHandler.RelatedFiles.Add(externalFileInfo.FileName);

                        await externalHandler.SaveRelatedFilesList(externalFileInfo.FileName).ConfigureAwait(false);
                    }

                    // notify clients
                    if (notify && notifier != null)
                    {
                        // Notification needs both a reason and a notifier service registered in
                        // the session scope.
                        await notifier.UpdateExternalDataAsync(
                            new ExternalDataUpdateInfo(settings)).ConfigureAwait(false);
                    }
                }
            }
        }

        #region Download Data

        /// <summary>
        /// 
        /// Download is made using a timer in the scheduler and requests must not be made inside this function except when the data source
        /// isn't linked to a file.
        /// 
        /// </summary>
        private async Task<ExternalData> _GetDataForDataSourceAsync(
            IServiceProvider serviceProvider,
            ExternalDataSettings settings,
            string mainDataNode = null, TemplateDataSourceLink dataSourceLink = null)
        {
            // Null settings give null, which the callers above either skip or return as is.
            if (settings == null)
                return null;
            string key = this.GetKey(settings);
            string statusKey = GetStatusKey(settings);

            CachingDestination destination = CachingDestination.Disk;


            DataSourceStatus? dataSourceStatus = null;

            // A linked file is copied from the file store into the cache on every call, which
            // overwrites any earlier cached copy under the same key.
            if (settings.LinkedFileId != null && settings.LinkedFile != null)
            {
                // stored version of file
                IFileStoreFile file = await (await fileStoreManager.GetContainerByName(
                    FileStoreBaseContainersName.Data,
                    settings.LinkedFile.StorageInstanceId.GetValueOrDefault()).ConfigureAwait(false)).GetFileAsync(
                    FileRepository.UseIdAsFileName ? settings.LinkedFile.SimpleFileName : settings.LinkedFile.RealFileName,
                    true);

                // A missing file leaves the cache untouched, so an earlier cached copy, if any, is
                // still read below.
                if (file != null)
                {
                    // The file stream is disposed once PutAsync has consumed it.
                    using (Stream filePart = await file.GetStreamAsync().ConfigureAwait(false))
                    {
                        await cachingStore.PutAsync(
                            key,
                            filePart,
                            new CachingOptions(
                                destination,
                                file.ModificationDate,
                                await file.GetVersionAsync().ConfigureAwait(false))).ConfigureAwait(false);
                    }
                }
            }
            else if (updateTracker != null)
            {
                // This data source is handled by the update tracker. 
                // Add it to the tracker if is a new updatable data source
                updateTracker.AddOrUpdate(settings);

                // The status comes from the last UpdateAsync run; a missing or unparseable entry
                // leaves it null, which is filled in further down.
                dataSourceStatus = await ReadStatusAsync(statusKey).ConfigureAwait(false);
            }
            else
            {
                // This data source isn't linked to the file store, nor the data is updated
                // Download the file now if it doesn't exist on disk
                //
                // don't ignore cache because it expires with time to live, which means
                // that download is not made for every request.

                // setup data handler to use request parameters
                IclientExternalDataHandler externalHandler = new IclientExternalDataHandler(
                    serviceProvider,
                    updateTracker,
                    logger);

                // Adds these settings, which carry the request parameters, to the handler before
                // the download.
                externalHandler.AddExternalDataSettings(settings);

                (DateTimeOffset? lastModificationDate, string lastVersion) = await cachingStore.GetLastModificationDateAndVersionAsync(key).ConfigureAwait(false);

                // This timeout is not linked to any caller token, and the source is not disposed
                // here.
                CancellationTokenSource timeoutCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(settings.RequestTimeout));
                ExternalFileInfo externalFileInfo = await externalHandler.DownloadFileAsync(
                    new Uri(settings.Url),
                    externalHandler.ReCheckRelatedFile,
                    lastModificationDate,
                    lastVersion,
                    settings.RequestHeaders,
                    settings.DataType,
                    timeoutCancellationTokenSource.Token).ConfigureAwait(false);

                // The download status is kept even when nothing is stored, so an error shows up
                // while the older cached copy is still served.
                dataSourceStatus = externalFileInfo.DataSourceStatus;

                // Only an available download with changed content replaces the cache; otherwise
                // the previous copy stays.
                if (dataSourceStatus == DataSourceStatus.Available && externalFileInfo.ContentChanged)
                {
                    // store file
                    await cachingStore.PutAsync(
                        key,
                        externalFileInfo.Stream,
                        new CachingOptions(
                            destination,
                            externalFileInfo.LastModificationDate,
                            externalFileInfo.Version)).ConfigureAwait(false);
                }
            }

            // The cache's modification date serves as the data version; with no entry the current
            // time is used.
            DateTimeOffset? fileLastWriteTime = await cachingStore.GetLastModificationDateAsync(key).ConfigureAwait(false);
            DateTimeOffset version = fileLastWriteTime ?? DateTimeOffset.Now;

            Stream versionStream = await cachingStore.GetStreamAsync(key, destination).ConfigureAwait(false);

            // Set main data source status
            if (dataSourceStatus == null)
            {
                // A status still unset is derived from the cache: content present means Available,
                // nothing cached means LoadError.
                dataSourceStatus = versionStream != null ? DataSourceStatus.Available : DataSourceStatus.LoadError;
            }

            ExternalData data = null;
            if (versionStream != null)
            {
                // Try to convert Input Data [XML,CSV,Excel,JSON] to DataTable 
                switch (settings.DataType)
                {
                    // Xml and XLST share the XML parser; they differ only in the check that
                    // follows.
                    case ExternalDataTypes.Xml:
                    case ExternalDataTypes.XLST:
                        data = GetXmlDatasourceData(versionStream, version);

                        // Xml data is always kept. XLST data is kept only if its root element is
                        // named rss or is in the Atom namespace; any other XLST document is
                        // discarded to null.
                        if (data == null || settings.DataType != ExternalDataTypes.XLST || !(data is XmlDatasourceData) || (data as XmlDatasourceData).XmlDocument.DocumentElement.Name == "rss" || (data as XmlDatasourceData).XmlDocument.DocumentElement.NamespaceURI == "http://www.w3.org/2005/Atom")
                        {
                            break;
                        }
                        data = null;

                        break;
                    case ExternalDataTypes.Excel:
                        // Without a linked data source, or when it is not an Excel data source,
                        // the parser receives a null definition.
                        TemplateExcelDataSource tds = dataSourceLink?.DataSource as TemplateExcelDataSource;
                        data = await GetExcelDatasourceDataAsync(versionStream, tds, key, version).ConfigureAwait(false);
                        break;
                    case ExternalDataTypes.Json:
                        data = await GetJsonDatasourceDataAsync(versionStream).ConfigureAwait(false);
                        break;
                    case ExternalDataTypes.Csv:
                        data = await GetCsvDatasourceDataAsync(versionStream, settings).ConfigureAwait(false);
                        break;
                }
            }
            else
            {
                // Indicate an empty data source - can exist cases that a query returns no results
                data = new EmptyExternalDatasourceData();
            }

            if (data != null)
            {
                // Metadata is copied from the settings after parsing. The status is always set by
                // now, since the block above fills it when it was still null.
                data.Name = settings.ModelDsName;
                data.Url = settings.Url;
                data.FileId = settings.LinkedFileId;
                data.Status = dataSourceStatus.Value;
                data.SetUniqueIdentifier(settings.GetUniqueIdentifier(dataSourceLink));
                data.LastUpdate = version;
            }

            // Parking filters run only on available data; other statuses skip them.
            if (data != null && settings.ExternalDataClipParkingSettings != null && data.Status == DataSourceStatus.Available)
            {
                // These stay zero if the data is neither XML nor JSON, for example CSV or Excel.
                int placesAvailable = 0;
                int totalPlaces = 0;
                byte parkingStatus = 0;
                // local-name() makes the XPath match AvailablePlaces, TotalPlaces and Status
                // elements anywhere in the document, whatever their namespace.
                if (data is XmlDatasourceData)
                {
                    var xmlData = data as XmlDatasourceData;
                    placesAvailable = int.Parse(xmlData.XmlDocument.SelectSingleNode("//*[local-name() = 'AvailablePlaces']").InnerText);
                    totalPlaces = int.Parse(xmlData.XmlDocument.SelectSingleNode("//*[local-name() = 'TotalPlaces']").InnerText);
                    parkingStatus = byte.Parse(xmlData.XmlDocument.SelectSingleNode("//*[local-name() = 'Status']").InnerText);
                }
                else if (data is JsonDatasourceData)
                {
                    var jsonObject = JObject.Parse((data as JsonDatasourceData).JsonString);
                    placesAvailable = (int)jsonObject["AvailablePlaces"];
                    totalPlaces = (int)jsonObject["TotalPlaces"];
                    parkingStatus = (byte)jsonObject["Status"];
                }
                // Fraction, not percentage: 30 available of 120 total gives 0.25, which is
                // compared against MinimumAvailablePlacesPercent below.
                double placesPercent = (double)placesAvailable / totalPlaces;

                // The checks below are independent; any one failing hides the data, and no check
                // can undo another.
                bool allowAdd = true;

                // Example: a minimum of 10 with 8 places available hides the data.
                if (settings.ExternalDataClipParkingSettings.MinimumAvailablePlaces.HasValue)
                {
                    if (placesAvailable < settings.ExternalDataClipParkingSettings.MinimumAvailablePlaces.Value)
                    {
                        data.Status = DataSourceStatus.Hidden;
                        allowAdd = false;
                    }
                }

                if (settings.ExternalDataClipParkingSettings.MinimumAvailablePlacesPercent.HasValue)
                {
                    if (placesPercent < settings.ExternalDataClipParkingSettings.MinimumAvailablePlacesPercent.Value)
                    {
                        data.Status = DataSourceStatus.Hidden;
                        allowAdd = false;
                    }
                }

                // An empty filter list accepts every status; otherwise the parsed status must
                // equal one of the listed values.
                if (settings.ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.Any()
                    && !settings.ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.Any(s => s.Status == parkingStatus))
                {
                    data.Status = DataSourceStatus.Hidden;
                    allowAdd = false;
                }

                // Hidden data also has its content replaced, an empty data root for XML or an
                // empty string for JSON.
                if (!allowAdd && data is XmlDatasourceData)
                {
                    (data as XmlDatasourceData).XmlDocument = new XmlDocument();
                    (data as XmlDatasourceData).XmlDocument.LoadXml("<data></data>");
                }
                else if (!allowAdd && data is JsonDatasourceData)
                {
                    (data as JsonDatasourceData).JsonString = "";
                }
            }

            return data;
        }

        /// <summary>
        /// Exceptions may occur when trying to read the file meanwhile is downloaded (e.g. invalid operation when reading a Excel).
        /// </summary>
        private Task<ExcelDatasourceData> GetExcelDatasourceDataAsync(Stream versionStream, TemplateExcelDataSource dataSourceDefinition, string key, DateTimeOffset version)
        {
            // Parsing is synchronous; the result is wrapped in a completed task. The using block
            // disposes the cached stream once the parser returns.
            ExcelDatasourceData dataset = null;

            using (Stream excelFileStream = versionStream)
            {
                dataset = new ExcelDatasourceData
                {
                    ExcelSet = excelFileParser.GetExcelDataTableForDataSource(dataSourceDefinition, excelFileStream)
                };
            }
            return Task.FromResult(dataset);
        }

        private Task<JsonDatasourceData> GetJsonDatasourceDataAsync(Stream versionStream)
        {
            string jsonString;
            using (Stream jsonStream = versionStream)
            {
                // Detection rewinds a seekable stream, so the reader below starts at its
                // beginning.
                Encoding encoding = DetectStreamEncoding(jsonStream);
                jsonString = new StreamReader(jsonStream, encoding).ReadToEnd();
                // Content that fails validation gives null, and the caller then gets no data for
                // this source.
                if (!JsonDatasourceData.ValidateJsonString(jsonString))
                {
                    return Task.FromResult((JsonDatasourceData)null);
                }
            }

            JsonDatasourceData dataset = new JsonDatasourceData
            {
                JsonString = jsonString
            };
            return Task.FromResult(dataset);
        }
        /// <summary>
        /// The CSV delimiter and the header flag both come from the settings.
        /// </summary>
        private async Task<CsvDatasourceData> GetCsvDatasourceDataAsync(Stream versionStream, ExternalDataSettings settings)
        {
            CsvDatasourceData dataset = new CsvDatasourceData
            {
                DataTable = await CsvToDataTable(versionStream, settings.Delimiter, settings.HasHeaders).ConfigureAwait(false)
            };

            return dataset;
        }

        /// <summary>
        /// Builds a table named "rows" with every value stored as a string. The first record's
        /// field count fixes the column count, whether that record is a header or data.
        /// </summary>
        public static Task<DataTable> CsvToDataTable(Stream stream, string delimiter, bool hasHeaders)
        {
            DataTable dt = new DataTable("rows");

            Encoding encoding = DetectStreamEncoding(stream);

            using (StreamReader reader = new StreamReader(stream, encoding))
            {
                CsvConfiguration parserConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
                {
                    AllowComments = true,
                    TrimOptions = TrimOptions.Trim,
                    Delimiter = delimiter,
                    Encoding = encoding,
                };
                using (CsvReader csvReader = new CsvReader(reader, parserConfig, false))
                {
                    // With headers, the first record is turned into column names and every later
                    // record into rows; without headers, generic names are added when the first
                    // data record arrives.
                    bool createCols = hasHeaders;
                    bool createGenericCols = true;
                    try
                    {
                        while (csvReader.Read())
                        {
                            if (createCols)
                            {
                                for (int i = 0; i < csvReader.Context.Parser.Count; i++)
                                {
                                    string columnName = csvReader.GetField(i);
                                    // A name that starts with a digit gets a prefix, so "2020"
                                    // becomes "Column_2020".
                                    if (columnName.Length > 0 && char.IsDigit(columnName[0]))
                                    {
                                        columnName = "Column_" + columnName;
                                    }
                                    // Each invalid character is replaced on its own: "Net price
                                    // (€)" becomes "Net_price____". Two headers that end up with
                                    // the same name make Columns.Add throw a duplicate name
                                    // exception.
                                    columnName = InvalidXmlNodeNameRegex.Replace(columnName, "_");

                                    dt.Columns.Add(columnName);
                                }
                                createCols = false;
                                createGenericCols = false;
                            }
                            else
                            {
                                if (createGenericCols)
                                {
                                    for (int i = 0; i < csvReader.Context.Parser.Count; i++)
                                    {
                                        // Generic names count from 1: three fields give Column1,
                                        // Column2 and Column3.
                                        dt.Columns.Add("Column" + (i + 1));
                                    }
                                    createGenericCols = false;
                                }

                                DataRow row = dt.NewRow();
                                // Fields beyond the column count are dropped and missing ones stay
                                // empty: with three columns, a five-field record fills three cells
                                // and a two-field record fills two.
                                for (int i = 0; i < Math.Min(csvReader.Context.Parser.Count, dt.Columns.Count); i++)
                                {
                                    row[i] = csvReader.GetField(i);
                                }
                                dt.Rows.Add(row);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Parsing errors are rethrown without logging.
                        throw; //Do Not Log, Called from IClient
                    }
                }
            }
            return Task.FromResult(dt);
        }

        private XmlDatasourceData GetXmlDatasourceData(Stream versionStream, DateTimeOffset version)
        {
            XmlDatasourceData dataset = null;

            XmlDocument doc = new XmlDocument();

            // The cached stream is disposed here whether or not loading succeeds.
            using (Stream versionXml = versionStream)   // force dispose
            {
                try
                {
                    doc.Load(versionXml);

                    dataset = new XmlDatasourceData
                    {
                        LastUpdate = version,
                        XmlDocument = doc
                    };
                }
                catch (Exception e)
                {
                    // Malformed XML is logged and gives null; the exception does not reach the
                    // caller.
                    logger?.LogCode(LogCode.InvalidXmlFile, e);
                }
            }

            return dataset;
        }

        /// <summary>
        /// Only seekable streams are analysed, and they are rewound afterwards because detection
        /// reads from them; a non-seekable stream or a failed detection falls back to
        /// Encoding.Default.
        /// </summary>
        private static Encoding DetectStreamEncoding(Stream stream)
        {
            // detect the encoding
            if (stream.CanSeek)
            {
                UtfUnknown.DetectionResult result = UtfUnknown.CharsetDetector.DetectFromStream(stream);
                stream.Position = 0;

                return result.Detected?.Encoding ?? Encoding.Default;
            }

            return Encoding.Default;
        }

        #endregion

        /// <summary>
        /// Key used in cache.
        /// </summary>
        private string GetKey(ExternalDataSettings settings)
        {
            // Linked files are keyed by their stored file name, other sources by their URL. Either
            // way, changing the headers, data type or processor settings produces a different
            // cache entry.
            string keyPart = settings.LinkedFileId.HasValue && settings.LinkedFile != null ? settings.LinkedFile.RealFileName : settings.Url;

            // Example: the name "feed data.xml", no headers, type Xml, processor "p" and no
            // parameter give "feed_data.xml__Xml_p_"; empty parts still leave their separators.
            return string.Join("_",
                SanitizeKey(keyPart),
                SanitizeKey(settings.RequestHeaders),
                SanitizeKey(settings.DataType.ToString()),
                SanitizeKey(settings.DataProcessor),
                SanitizeKey(settings.DataProcessorParameter)
            );
        }

        /// <summary>
        /// Limita a chave que pode ser serializada num nome de ficheiro.
        /// se o elemento for nulo ou vazio, retorna uma string vazia.
        /// </summary>
        private static string SanitizeKey(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Normaliza parcialmente (evita caracteres decompostos tipo ç → c + ◌̧)
            value = value.Normalize(NormalizationForm.FormC);

            // Evita caracteres proibidos no Windows: \ / : * ? " < > |
            value = Regex.Replace(value, @"[^A-Za-z0-9_\-\.]+", "_");

            // Limita repetições de underscores
            value = Regex.Replace(value, @"_+", "_");

            // Any run of disallowed characters becomes a single underscore and repeated
            // underscores collapse, so "a::b__c" becomes "a_b_c".
            return value;
        }

        private string GetStatusKey(ExternalDataSettings settings)
        {
            // Derived from the content key, so the status entry always sits next to the content
            // entry it describes.
            return this.GetKey(settings) + "_Status";
        }

        private async Task<bool> TryRemoveCachingAsync(string key)
        {
            // True only when the caching store reports that it removed the key; UpdateAsync
            // removes the tracker job only in that case.
            if (await cachingStore.TryRemoveKeyAsync(key).ConfigureAwait(false))
            {
                return true;
            }

            return false;
        }
    }

}
