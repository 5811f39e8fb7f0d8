/*
 * Supplies bus arrival data for transport clips from two sources: a JSON prediction API queried
 * once per stop for live trips, and three downloaded schedule files parsed by HastusManager for
 * scheduled trips. It also adds service disruptions from an optional RSS-style XML feed.
 * GetDataForClipAsync refreshes the schedule cache when it is stale, narrows the clip's stop
 * filters to stops shaped like two letters plus three digits, and then calls the base
 * implementation; GetLiveData and GetScheduleData are the overrides that build each kind of data.
 * Settings are re-read from the provider configuration on every property access. State shared
 * across instances is static: per-URL validation timestamps, the time of the last API timeout, a
 * keyed lock, and the HastusManager cached under a key built from the three file URLs.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Scheduler;
using Calvora.Common.Threading;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Api;
using Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Hastus;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Transport;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Transport;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex
{
    [DataProviderDefinition("CytaRexDataProvider", "ca9e9ce2-482a-4106-ad58-a7d568243af6", false)]
    public class CytaRexDataProvider : BaseTransportDataProvider<CytaRexTransportData>
    {
        #region Configuration properties
        /// <summary>
        /// Each configuration property does a linear search of ConfigurationValues on every access;
        /// the first entry with a matching key wins, and a missing key yields null.
        /// </summary>
        private string ApiVersion => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_VERSION)?.Value;
        private string ApiBaseUrl => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_BASE_URL)?.Value;
        private string ApiAppId => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_APP_ID)?.Value;
        private string ApiSecret => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_KEY)?.Value;
        private string TisDataUrl => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TIS_DATA_URL)?.Value;
        private string TisCalendarUrl => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TIS_CALENDAR_URL)?.Value;
        private string TisCalendarDatesUrl => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TIS_CALENDAR_DATES_URL)?.Value;
        /// <summary>
        /// The three time-of-day settings go through StringToTimeOfDay, so an unset or malformed
        /// value becomes midnight (TimeSpan.Zero) rather than failing.
        /// </summary>
        private TimeSpan NightStopStartTime => StringToTimeOfDay(this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == NIGHT_STOP_START_TIME)?.Value);
        private TimeSpan NightStopEndTime => StringToTimeOfDay(this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == NIGHT_STOP_END_TIME)?.Value);
        private TimeSpan HastusFileUpdateTime => StringToTimeOfDay(this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == HASTUS_FILE_UPDATE_TIME)?.Value);
        private string UpdatesPidsUrl => this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == UPDATES_PIDS_URL)?.Value;
        /// <summary>
        /// A missing key falls back to "30" seconds, but a present value that is empty or not an
        /// integer makes Convert.ToInt32 throw FormatException on each read.
        /// </summary>
        private int ApiTimeout => Convert.ToInt32(this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == API_TIMEOUT)?.Value ?? "30");
        private int FileDownloadTimeout => Convert.ToInt32(this.Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == FILE_DOWNLOAD_TIMEOUT)?.Value ?? "30");
        #endregion
        #region Config keys
        private const string API_APP_ID = "ApiAppId";
        private const string API_KEY = "ApiKey";
        private const string TIS_DATA_URL = "TisDataUrl";
        private const string TIS_CALENDAR_URL = "TisCalendarUrl";
        private const string TIS_CALENDAR_DATES_URL = "TisCalendarDatesUrl";
        private const string API_BASE_URL = "ApiBaseUrl";
        private const string API_VERSION = "ApiVersion";
        private const string NIGHT_STOP_START_TIME = "NightStopStartTime";
        private const string NIGHT_STOP_END_TIME = "NightStopEndTime";
        private const string HASTUS_FILE_UPDATE_TIME = "HastusFileUpdateTime";
        private const string UPDATES_PIDS_URL = "UpdatesPidsUrl";
        private const string API_TIMEOUT = "ApiTimeout";
        private const string FILE_DOWNLOAD_TIMEOUT = "FileDownloadTimeout";
        protected const string STO_BUSTRACKER_API_URL = "BusTrackerApiUrl";
        protected const string STO_BUSTRACKER_API_KEY = "BusTrackerApiKey";
        protected const string GTFS_URL = "UrlToZipFile";
        protected const string GTFS_UPDATE_FREQUENCY = "ZipDownloadFrequency";
        protected const string ZIP_DOWNLOAD_TIME_OF_DAY = "ZipDownloadTimeOfDay";
        #endregion

        /// <summary>
        /// One injected client serves both the per-stop API calls and the schedule and feed file
        /// downloads passed to CachingStoreUtils.
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// FindSystemTimeZoneById runs on every access and throws TimeZoneNotFoundException if the
        /// host has no zone with this ID.
        /// </summary>
        protected override TimeZoneInfo TimeZone => TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        /// <summary>
        /// The tracker and scheduler are optional and are passed straight to the base constructor
        /// along with the caching store and logger.
        /// </summary>
        public CytaRexDataProvider(HttpClient httpClient, ICachingStore cachingStore, Calvora.Common.Logging.ICalvoraLogger logger, ExternalDataUpdateTracker externalDataUpdateTracker = null, IScheduler scheduler = null) : base(cachingStore, logger, externalDataUpdateTracker, scheduler)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Parses "H:m" as hours and minutes into a TimeSpan, for example "22:30" gives (22 * 60 +
        /// 30) * 60 = 81000 seconds, or 22:30.
        /// </summary>
        private static TimeSpan StringToTimeOfDay(string value)
        {
            int totalSeconds = 0;
            if (!string.IsNullOrEmpty(value))
            {
                // int.Parse throws FormatException on a non-numeric part such as "22h", so only
                // well-formed numeric text should be configured.
                IEnumerable<int> time = value.Split(':').Select(v => int.Parse(v));
                if (time.Count() == 2)
                {
                    // Any split other than exactly two parts, such as "22:30:00" or "22", leaves
                    // totalSeconds at 0 and returns midnight.
                    totalSeconds = (time.ElementAt(0) * 60 + time.ElementAt(1)) * 60;
                }
            }
            return TimeSpan.FromSeconds(totalSeconds);
        }

        /// <summary>
        /// Describes the settings that the configuration editor shows for this provider.
        /// HastusFileUpdateTime, ApiTimeout and FileDownloadTimeout are read by the properties
        /// above but are not listed here; when unset they resolve to midnight, 30 and 30.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>() {
                new ConfigurationField() {
                    // ApiVersion is offered as a fixed choice between the two listed values rather
                    // than free text.
                    FieldType = DynamicFieldType.ValueList,
                    KeyName = API_VERSION,
                    ValuesList = new List<string>() {"1.3", "2.0" },
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = API_BASE_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = API_APP_ID,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = API_KEY,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = TIS_DATA_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = TIS_CALENDAR_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = TIS_CALENDAR_DATES_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = NIGHT_STOP_START_TIME,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = NIGHT_STOP_END_TIME,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = UPDATES_PIDS_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = GTFS_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = GTFS_UPDATE_FREQUENCY,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = ZIP_DOWNLOAD_TIME_OF_DAY,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = STO_BUSTRACKER_API_URL,
                },
                new ConfigurationField() {
                    FieldType = DynamicFieldType.Text,
                    KeyName = STO_BUSTRACKER_API_KEY,
                }
            };
        }

        /// <summary>
        /// Only route and destination grouping are advertised; GetLiveData and GetScheduleData test
        /// just the GroupByRoute flag to decide between one route entry per group and one per trip.
        /// </summary>
        public override Array GetGroupBySupportedValues()
        {
            return new TransportClipGroupBy[] { TransportClipGroupBy.Route, TransportClipGroupBy.Destination };
        }

        /// <summary>
        /// Refreshes the schedule cache if needed, then runs the base data pipeline with the clip's
        /// stop filters temporarily narrowed to the first list returned by SplitStopsList.
        /// </summary>
        public override async Task<BaseTransportData> GetDataForClipAsync(TransportClip clip, IServiceProvider serviceProvider)
        {
            // The returned manager is discarded; the call is made only so that the cached
            // HastusManager is rebuilt before the base pipeline asks for schedule data.
            if (this.HastusNeedsUpdating())
            {
                await this.GetHastusManager().ConfigureAwait(false);
            }

            // The original list reference is kept so that the clip object, which may be reused for
            // later requests, gets back its full filter list after the call.
            List<string> originalStopsFilters = clip.StopsFilters;
            List<List<string>> splitStopsList = this.SplitStopsList(clip.StopsFilters);

            //OCT for live data
            clip.StopsFilters = splitStopsList[0];
            // Only stops of the two-letters-plus-three-digits form reach GetLiveData and
            // GetScheduleData through the clip for this call.
            CytaRexTransportData clipData = (CytaRexTransportData)await base.GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false);
            // Restores the caller's filters once base.GetDataForClipAsync has completed.
            clip.StopsFilters = originalStopsFilters;

            return clipData;
        }

        #region sto-oct
        private const string STO_PREFIX = "STO-";
        /// <summary>
        /// Returns two lists: index 0 holds stops matching the two-letters-plus-three-digits
        /// pattern, and index 1 holds all-digit stops plus stops carrying the "STO-" prefix, with
        /// the prefix removed. Example: ["AB123", "4567", "STO-89", "foo"] gives ["AB123"] and
        /// ["4567", "89"], while "foo" matches neither test and is dropped.
        /// </summary>
        private List<List<string>> SplitStopsList(List<string> stopsFilters)
        {
            List<List<string>> res = new List<List<string>>();
            List<string> octStops = new List<string>();
            List<string> stoStops = new List<string>();

            res.Add(octStops);
            res.Add(stoStops);

            // The first pattern is tested before the second; the two cannot both match, because
            // the first requires exactly two leading letters and the second requires all digits or
            // the prefix.
            foreach (string stop in stopsFilters)
            {
                if (IsOctStop(stop))
                {
                    octStops.Add(stop);
                }
                else if (IsStoStop(stop))
                {
                    // A bare all-digit stop is kept as is, while a prefixed one is stored without
                    // "STO-".
                    if (stop.StartsWith(STO_PREFIX))
                    {
                        stoStops.Add(stop.Replace(STO_PREFIX, ""));
                    }
                    else
                    {
                        stoStops.Add(stop);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Matches stop codes made only of ASCII digits, such as "4567"; an empty string does not
        /// match.
        /// </summary>
        private static readonly Regex StoStopRegex = new Regex(@"^\d+$");
        private bool IsStoStop(string stop)
        {
            return StoStopRegex.IsMatch(stop) || stop.StartsWith(STO_PREFIX);
        }

        /// <summary>
        /// Matches exactly two ASCII letters followed by exactly three digits, such as "AB123";
        /// "AB1234" or "A1234" do not match.
        /// </summary>
        private static readonly Regex OctStopRegex = new Regex(@"^[a-zA-Z]{2}\d{3}$");
        private bool IsOctStop(string stop)
        {
            return OctStopRegex.IsMatch(stop);
        }
        #endregion

        #region Files
        /// <summary>
        /// Cache keys are file-name-safe forms of the configured URLs, so changing a URL produces a
        /// different key.
        /// </summary>
        private string UpdatesPidsFileCacheKey => IoUtils.MakeValidFileName(UpdatesPidsUrl);
        private string TisDataCacheKey => IoUtils.MakeValidFileName(TisDataUrl);
        private string TisCalendarCacheKey => IoUtils.MakeValidFileName(TisCalendarUrl);
        private string TisCalendarDatesCacheKey => IoUtils.MakeValidFileName(TisCalendarDatesUrl);

        /// <summary>
        /// The finally block runs as soon as GetFileStream hands back its task, so the validation
        /// time is recorded when the download starts, not when it finishes; a failing download
        /// still updates the timestamp.
        /// </summary>
        protected Task<StreamWithStatus> GetTisDataStream()
        {
            try
            {
                return this.GetFileStream(this.TisDataCacheKey, this.TisDataUrl);
            }
            finally
            {
                // The timestamp is stored per URL in the static dictionary, which is what
                // HastusNeedsUpdating later reads.
                LastTisDataValidation = DateTimeOffset.Now;
            }
        }

        protected Task<StreamWithStatus> GetTisCalendarStream()
        {
            try
            {
                return this.GetFileStream(this.TisCalendarCacheKey, this.TisCalendarUrl);
            }
            finally
            {
                LastTisCalendarValidation = DateTimeOffset.Now;
            }
        }

        protected Task<StreamWithStatus> GetTisCalendarDatesStream()
        {
            try
            {
                return this.GetFileStream(this.TisCalendarDatesCacheKey, this.TisCalendarDatesUrl);
            }
            finally
            {
                LastTisCalendarDatesValidation = DateTimeOffset.Now;
            }
        }

        /// <summary>
        /// Returns null when no feed URL is configured, which AddServicesOutagesToDataAsync treats
        /// as "no disruptions"; otherwise returns a stream through the same cached download path as
        /// the schedule files.
        /// </summary>
        protected async Task<StreamWithStatus> GetUpdatesPidsFileStream()
        {
            if (string.IsNullOrEmpty(this.UpdatesPidsUrl))
            {
                return null;
            }
            return await this.GetFileStream(this.UpdatesPidsFileCacheKey, this.UpdatesPidsUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks the cache validity for the URL before fetching, so that CachingStoreUtils can
        /// return either a freshly downloaded stream or a cached one. The returned status is what
        /// GetHastusManager uses to skip reparsing.
        /// </summary>
        private async Task<StreamWithStatus> GetFileStream(string key, string url)
        {
            await base.ValidateCacheValidityForUrl(url).ConfigureAwait(false);
            return await CachingStoreUtils.GetFileStreamAsync(url,
                this.cachingStore,
                this.httpClient,
                logger).ConfigureAwait(false);
        }
        #endregion

        #region Hastus folder
        /// <summary>
        /// The cache key, and the lock key in GetHastusManager, combine all three file keys, so a
        /// change to any one schedule URL gives a separate cached manager.
        /// </summary>
        private string HASTUS_TRIPS_KEY => $"{this.TisDataCacheKey}_{this.TisCalendarCacheKey}_{this.TisCalendarDatesCacheKey}_HastusTripsKey";

        /// <summary>
        /// This static map is shared by every provider instance and keyed by URL;
        /// ConcurrentDictionary rejects a null key, so the related URL settings must be configured
        /// before these properties are used.
        /// </summary>
        private static ConcurrentDictionary<string, DateTimeOffset> _LastUrlValidation = new ConcurrentDictionary<string, DateTimeOffset>();
        /// <summary>
        /// A URL that has never been validated reads as default(DateTimeOffset), the minimum value,
        /// which makes it the earliest time in HastusNeedsUpdating.
        /// </summary>
        private DateTimeOffset LastTisDataValidation
        {
            get
            {
                _LastUrlValidation.TryGetValue(this.TisDataUrl, out DateTimeOffset value);
                return value;
            }
            set
            {
                // The setter removes and then adds rather than overwriting; the last writer's
                // value is the one that remains.
                _LastUrlValidation.TryRemove(this.TisDataUrl, out DateTimeOffset oldValue);
                _LastUrlValidation.TryAdd(this.TisDataUrl, value);
            }
        }
        private DateTimeOffset LastTisCalendarValidation
        {
            get
            {
                _LastUrlValidation.TryGetValue(this.TisCalendarUrl, out DateTimeOffset value);
                return value;
            }
            set
            {
                _LastUrlValidation.TryRemove(this.TisCalendarUrl, out DateTimeOffset oldValue);
                _LastUrlValidation.TryAdd(this.TisCalendarUrl, value);
            }
        }
        private DateTimeOffset LastTisCalendarDatesValidation
        {
            get
            {
                _LastUrlValidation.TryGetValue(this.TisCalendarDatesUrl, out DateTimeOffset value);
                return value;
            }
            set
            {
                _LastUrlValidation.TryRemove(this.TisCalendarDatesUrl, out DateTimeOffset oldValue);
                _LastUrlValidation.TryAdd(this.TisCalendarDatesUrl, value);
            }
        }
        #endregion

        #region Live data

        /// <summary>
        /// Decides whether a time of day falls inside the configured night window, with the start
        /// time included and the end time excluded.
        /// </summary>
        private bool UseNightStop(DateTime referenceDate)
        {
            TimeSpan time = referenceDate.TimeOfDay;
            TimeSpan nightStopStartTime = this.NightStopStartTime;
            TimeSpan nightStopEndTime = this.NightStopEndTime;

            // A window that crosses midnight is handled by an OR. Example: start 22:00 and end
            // 05:00 make 23:00 and 04:59 night times and 12:00 a day time.
            if (nightStopEndTime < nightStopStartTime)
            {
                return time >= nightStopStartTime || time < nightStopEndTime;
            }

            // When both settings are unset they are both midnight, and this test is never true, so
            // the night platform is never used.
            return time >= nightStopStartTime && time < nightStopEndTime;
        }

        /// <summary>
        /// Static, so one timeout recorded by any instance pauses API calls for every instance of
        /// this provider.
        /// </summary>
        private static DateTimeOffset? lastApiTimeout = null;
        /// <summary>
        /// Allows a request when there was no recent timeout or when more than four times the
        /// threshold in seconds has passed. Example: ApiTimeout 30 blocks calls for 120 seconds
        /// after a timeout.
        /// </summary>
        private bool ShouldTryRequest(DateTimeOffset? lastValue, int threshold)
        {
            if (lastValue.HasValue)
            {
                // Compares elapsed seconds, so with threshold 30 a timeout 119 seconds ago still
                // blocks and one 121 seconds ago does not.
                return (DateTimeOffset.Now.Subtract(lastValue.Value).TotalSeconds) > (threshold * 4);
            }
            return true;
        }
        /// <summary>
        /// Calls the prediction API once per stop filter and gathers every returned trip into one
        /// CytaRexTransportData; any failure aborts the whole result rather than returning partial
        /// stops.
        /// </summary>
        protected override async Task<CytaRexTransportData> GetLiveData(TransportClip transportClip, IServiceProvider serviceProvider)
        {
            // This exception is thrown before the try block, so it is not wrapped in
            // TransportDataProviderLiveDataException.
            if (!ShouldTryRequest(lastApiTimeout, this.ApiTimeout))
            {
                throw new DataProviderException("Skipping api call because it has already timedout", false);
            }
            HttpResponseMessage response = null;
            Uri url = null;
            CytaRexTransportData data = new CytaRexTransportData(transportClip);

            // The outer catch wraps every failure, including the DataProviderExceptions thrown
            // below, into TransportDataProviderLiveDataException.
            try
            {
                // Stops are requested one after another, so the total time grows with the number
                // of stops, each bounded by its own timeout.
                foreach (string stop in transportClip.StopsFilters)
                {
                    PidApiResponse routesAPIResponse = null;
                    TimeSpan requestElapsedTime = default;
                    try
                    {
                        // The base URL is checked on each loop pass, so an invalid setting fails
                        // on the first stop; an empty filter list skips the check and returns
                        // empty data.
                        if (!Uri.TryCreate(this.ApiBaseUrl, UriKind.Absolute, out Uri uri)
                            || !(uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                        {
                            //Throw exception if url is not valid
                            throw new DataProviderException("The ApiBaseUrl configuration is not a valid URL");
                        }

                        Stopwatch requestElapsedStopWatch = Stopwatch.StartNew();

                        // The query replaces any query string already in ApiBaseUrl, and it
                        // carries the app ID and key as plain parameters.
                        UriBuilder uriBuilder = new UriBuilder(uri);
                        NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
                        queryString["format"] = "json";
                        queryString["bsi"] = stop;
                        queryString["appID"] = this.ApiAppId;
                        queryString["apiKey"] = this.ApiSecret;
                        uriBuilder.Query = queryString.ToString();
                        url = uriBuilder.Uri;

                        // The request asks for HTTP/2; whether it is used depends on the client
                        // handler and the server.
                        var requestMessage = new HttpRequestMessage(HttpMethod.Get, url) { Version = new Version(2, 0) };
                        using System.Threading.CancellationTokenSource timeOut = new System.Threading.CancellationTokenSource();
                        // Cancelling after ApiTimeout seconds makes SendAsync throw
                        // TaskCanceledException, which the catch below records as a timeout; the
                        // token covers only the send, not the body read.
                        timeOut.CancelAfter(TimeSpan.FromSeconds(this.ApiTimeout));
                        response = await this.httpClient.SendAsync(requestMessage, timeOut.Token).ConfigureAwait(false);

                        // Any response, even an error status, clears the timeout pause.
                        lastApiTimeout = null;

                        // A non-success response keeps response set, so the outer catch can read
                        // its body and pass it to OnRequestFailed.
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new DataProviderException($"An error has occured while calling the api {response.StatusCode} {response.ReasonPhrase}");
                        }

                        // Deserialising from the stream avoids buffering the body as a string; a
                        // body of JSON null gives a null result that is handled below.
                        using (Stream stremResponse = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            using (StreamReader sr = new StreamReader(stremResponse))
                            using (JsonTextReader reader = new JsonTextReader(sr))
                            {
                                routesAPIResponse = new JsonSerializer().Deserialize<PidApiResponse>(reader);
                            }
                        }

                        requestElapsedStopWatch.Stop();
                        requestElapsedTime = requestElapsedStopWatch.Elapsed;

                    }
                    catch (TaskCanceledException)
                    {
                        // Any TaskCanceledException, including one raised by the HttpClient's own
                        // timeout, starts the pause enforced by ShouldTryRequest.
                        lastApiTimeout = DateTimeOffset.Now;
                        throw new DataProviderException("A timeout has occured while calling the api");
                    }
                    catch (HttpRequestException e)
                    {
                        throw new DataProviderException("Failed to call the api", e);
                    }

                    // A null deserialisation result is treated as a failure of the whole request,
                    // not as a stop with no trips.
                    if (routesAPIResponse == null)
                    {
                        throw new DataProviderException("Empty response from api");
                    }

                    // GroupBy is an int-like clip value read as flags; only the GroupByRoute bit
                    // changes behaviour here.
                    bool groupByRoute = ((TransportClipGroupByFlags)transportClip.GroupBy).HasFlag(TransportClipGroupByFlags.GroupByRoute);
                    // Each API route is split by trip destination, so one route number serving two
                    // destinations yields two route entries.
                    foreach (Api.Route route in routesAPIResponse.Routes)
                    {
                        //Make sure there are no trips with the same destinations
                        IEnumerable<IGrouping<string, CytaRex.Api.Trip>> tripsUniqueDestination = route.Trips.GroupBy(t => t.TripDestination);
                        // With route grouping, one route entry is created per destination group
                        // and filled with its trips; without it, a new entry is created for each
                        // trip, so each entry holds one trip.
                        foreach (IGrouping<string, CytaRex.Api.Trip> uniqueTrip in tripsUniqueDestination)
                        {
                            CytaRexRouteData routeData = null;
                            // The entry is built before any trip is filtered, so a group whose
                            // trips all fall outside the window is dropped by the count check
                            // further down.
                            if (groupByRoute)
                            {
                                routeData = MakeOctDataProviderRouteDataFromApiResponse(routesAPIResponse, route);
                            }
                            // At most NextTripsCount trips per destination are taken before the
                            // time window filter, so fewer than that many may survive.
                            foreach (CytaRex.Api.Trip trip in uniqueTrip.Take(transportClip.NextTripsCount))
                            {
                                if (!groupByRoute)
                                {
                                    routeData = MakeOctDataProviderRouteDataFromApiResponse(routesAPIResponse, route);
                                }

                                // Subtracts the request duration to account for time spent
                                // waiting; Math.Round rounds halves to even. Example:
                                // AdjustedScheduleTime 7 and a 0.5 minute request give 6.5, which
                                // rounds to 6.
                                int minutesFromNow = (int)Math.Round(trip.AdjustedScheduleTime - requestElapsedTime.TotalMinutes);

                                if (minutesFromNow <= transportClip.MinutesBeforeNextTrips)
                                {
                                    // A positive adjustment age marks the trip as live, and zero
                                    // or less marks it as scheduled; it is converted with the
                                    // invariant culture so a decimal point parses the same on any
                                    // host.
                                    CytaRexTripData cytaRexTripData = new CytaRexTripData()
                                    {
                                        Id = trip.TripId,
                                        IsLive = Convert.ToDecimal(trip.AdjustmentAge, CultureInfo.InvariantCulture) > 0,
                                        TimeToArrive = minutesFromNow,
                                        ArrivalDateTime = this.CurrentTime.AddMinutes(trip.AdjustedScheduleTime).Subtract(requestElapsedTime).DateTime,
                                        TripScheduleType = (Convert.ToDecimal(trip.AdjustmentAge, CultureInfo.InvariantCulture) > 0) ? TripScheduleType.Live : TripScheduleType.Scheduled,
                                        Destination = trip.TripDestination,
                                        TripAdjustmentAge = Convert.ToDecimal(trip.AdjustmentAge, CultureInfo.InvariantCulture),
                                        LastTripOfSchedule = trip.LastTrip,
                                        TripBusType = trip.BusType,
                                        Platform = routesAPIResponse.StopPlatform
                                    };
                                    // The night platform replaces the stop platform only when the
                                    // API gives one and the trip's computed arrival time falls
                                    // inside the night window.
                                    if (!string.IsNullOrEmpty(routesAPIResponse.NightStop?.StopPlatform)
                                        && this.UseNightStop(cytaRexTripData.ArrivalDateTime))
                                    {
                                        cytaRexTripData.Platform = routesAPIResponse.NightStop.StopPlatform;
                                    }
                                    routeData.Trips.Add(cytaRexTripData);
                                    if (!groupByRoute)
                                    {
                                        data.Routes.Add(routeData);
                                    }
                                }
                            }

                            // Grouped entries are sorted by minutes to arrival and trimmed to
                            // NextTripsCount; entries with no trips are not added.
                            if (groupByRoute && routeData.Trips.Count > 0)
                            {
                                routeData.Trips = routeData.Trips.OrderBy(t => t.TimeToArrive).Take(transportClip.NextTripsCount).ToList();
                                data.Routes.Add(routeData);
                            }
                        }
                    }

                    // The response is disposed and cleared after each stop, so a failure on a
                    // later stop never reads an earlier stop's body in the catch.
                    if (response != null)
                    {
                        response.Dispose();
                        response = null;
                    }
                }
            }
            catch (Exception e)
            {
                // The error body is read only when a response exists, which is the non-success
                // status path; timeouts and connection failures have no response here.
                if (response?.Content != null)
                {
                    byte[] buffer = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (buffer.Length > 0)
                    {
                        this.OnRequestFailed(buffer, transportClip);
                    }
                }

                // The original exception is kept as the inner exception, so timeouts and status
                // errors remain distinguishable to callers.
                throw new TransportDataProviderLiveDataException("Failed to retrieve live data", e);
            }
            finally
            {
                response?.Dispose();
            }

            return data;
        }
        #endregion

        #region DaySchedule data
        /// <summary>
        /// Builds scheduled trips from the cached HastusManager for the window from now to now plus
        /// MinutesBeforeNextTrips; nothing is marked live.
        /// </summary>
        protected override async Task<CytaRexTransportData> GetScheduleData(TransportClip transportClip, IServiceProvider serviceProvider)
        {
            HastusManager hastusManager = await this.GetHastusManager().ConfigureAwait(false);
            CytaRexTransportData data = new CytaRexTransportData(transportClip);
            // A missing manager, caused by files that could not be read or parsed, yields empty
            // data with a warning rather than an exception.
            if (hastusManager == null)
            {
                logger.Log(LogLevel.Warning, "Could not generate scheduled data because the required files are not available");
                return data;
            }
            // TripsRequest takes the stop filters, the start time and the window end, both as the
            // DateTime of CurrentTime.
            IEnumerable<HastusTripOccurence> hastusTripOccurences = hastusManager.GetTrips(new TripsRequest(this.CurrentTime.DateTime, this.CurrentTime.AddMinutes(transportClip.MinutesBeforeNextTrips).DateTime, transportClip.StopsFilters));

            bool groupByRoute = ((TransportClipGroupByFlags)transportClip.GroupBy).HasFlag(TransportClipGroupByFlags.GroupByRoute);
            // Trips are nested by route number, then destination, then stop platform; each
            // innermost group becomes one route entry when grouping by route.
            foreach (var tripsByRoute in hastusTripOccurences.GroupBy(t => t.Trip.RouteNumber))
            {
                foreach (var tripsByRouteDestination in tripsByRoute.GroupBy(t => t.Trip.RouteDestination))
                {
                    // Make sure there are no trips with the same destinations
                    foreach (IGrouping<string, HastusTripOccurence> uniqueTrip in tripsByRouteDestination.GroupBy(t => t.Trip.StopPlatform))
                    {
                        CytaRexRouteData routeData = null;
                        if (groupByRoute)
                        {
                            routeData = MakeOctDataProviderRouteDataFromHastusResponse(uniqueTrip);
                        }
                        // count limits trips per platform group in ungrouped mode; it increases
                        // before the window check, so trips dropped by that check still use up the
                        // limit.
                        int count = 0;
                        foreach (HastusTripOccurence hastusTripOccurence in uniqueTrip)
                        {
                            // continue rather than break keeps iterating; only the first
                            // NextTripsCount occurrences are considered.
                            if (!groupByRoute && count >= transportClip.NextTripsCount)
                            {
                                continue;
                            }
                            count++;
                            if (!groupByRoute)
                            {
                                routeData = MakeOctDataProviderRouteDataFromHastusResponse(uniqueTrip);
                            }

                            // The cast truncates toward zero, unlike the rounding in GetLiveData.
                            // Example: 9.8 minutes becomes 9.
                            int minutesFromNow = (int)(hastusTripOccurence.DateTime - this.CurrentTime).TotalMinutes;

                            if (minutesFromNow <= transportClip.MinutesBeforeNextTrips)
                            {
                                CytaRexTripData cytaRexTripData = new CytaRexTripData()
                                {
                                    IsLive = false,
                                    Id = hastusTripOccurence.Trip.TripIdentifier,
                                    TimeToArrive = minutesFromNow,
                                    ArrivalDateTime = hastusTripOccurence.DateTime,
                                    TripScheduleType = TripScheduleType.Scheduled,
                                    Destination = hastusTripOccurence.Trip.RouteDestination,
                                    LastTripOfSchedule = Convert.ToBoolean(hastusTripOccurence.Trip.LastTripOfTheDay),
                                    Platform = hastusTripOccurence.Trip.StopPlatform
                                };
                                // Only show the night stop alternative platform if it's night time
                                if (!string.IsNullOrEmpty(hastusTripOccurence.Trip.AlternativeStopPlatform)
                                    && this.UseNightStop(cytaRexTripData.ArrivalDateTime))
                                {
                                    cytaRexTripData.Platform = hastusTripOccurence.Trip.AlternativeStopPlatform;
                                }
                                routeData.Trips.Add(cytaRexTripData);
                                if (!groupByRoute)
                                {
                                    data.Routes.Add(routeData);
                                }
                            }
                        }
                        // As in GetLiveData, grouped entries are sorted and trimmed to
                        // NextTripsCount, and empty entries are skipped.
                        if (groupByRoute && routeData.Trips.Count > 0)
                        {
                            routeData.Trips = routeData.Trips.OrderBy(t => t.TimeToArrive).Take(transportClip.NextTripsCount).ToList();
                            data.Routes.Add(routeData);
                        }
                    }
                }
            }
            return data;
        }
        #endregion

        #region Stop Training & kiosk
        /// <summary>
        /// Tells callers to read clip.SortBy as CytaRexDataSortBy, matching the cast in SortData.
        /// </summary>
        public override Type GetSortEnumType()
        {
            return typeof(CytaRexDataSortBy);
        }
        /// <summary>
        /// Both stop and route lists come from the cached schedule files, and an empty list is
        /// returned when they cannot be loaded.
        /// </summary>
        public override async Task<IEnumerable<IStop>> GetStops(IServiceProvider serviceProvider)
        {
            HastusManager hastusManager = await this.GetHastusManager().ConfigureAwait(false);
            return hastusManager?.Stops ?? new List<IStop>();
        }
        public override async Task<IEnumerable<IRoute>> GetRoutes(IServiceProvider serviceProvider)
        {
            HastusManager hastusManager = await this.GetHastusManager().ConfigureAwait(false);
            return hastusManager?.Routes ?? new List<IRoute>();
        }

        /// <summary>
        /// Copies each route with its key prefixed by "STO-", for example "44" becomes "STO-44",
        /// which is the prefix SplitStopsList strips; only Key and RouteName are carried over.
        /// </summary>
        private IEnumerable<IRoute> AddStoPrefix(IEnumerable<IRoute> stoRoutes)
        {
            List<IRoute> routes = new();
            foreach (var route in stoRoutes)
            {
                routes.Add(new Calvora.EvtaVel.Data.Transport.Route()
                {
                    Key = $"{STO_PREFIX}{route.Key}",
                    RouteName = route.RouteName,
                });
            }
            return routes;
        }
        #endregion

        #region Load hastus files
        /// <summary>
        /// Static, so schedule loading is serialised per trips key across all provider instances;
        /// the constructor argument belongs to RoundRobinLock and is used here as given.
        /// </summary>
        private static RoundRobinLock hastusLock = new RoundRobinLock(10);
        /// <summary>
        /// The schedule is stale when the configuration changed after the oldest of the three file
        /// validations, or when the next daily update time after that validation has passed.
        /// </summary>
        private bool HastusNeedsUpdating()
        {
            // Takes the earliest of the three timestamps, so one file that has not been
            // revalidated is enough to mark everything stale. If LastUpdate is null, the lifted
            // comparison is false and only the daily check applies.
            DateTimeOffset time = new List<DateTimeOffset>() { LastTisDataValidation, LastTisCalendarValidation, LastTisCalendarDatesValidation }.OrderBy(d => d).First();

            //Update when the configuration has changed since the last validation
            if (time < this.Configuration?.LastUpdate)
            {
                return true;
            }

            // no need to re-read the file if it has already been read after the downlaod time
            DateTimeOffset todayUpdateTime;
            // Example with update time 04:00: a validation at 02:00 gives a threshold of 04:00 the
            // same day, while one at 06:00 gives 04:00 the next day.
            if (time.TimeOfDay <= HastusFileUpdateTime)
            {
                // The threshold uses the host's current UTC offset, not the provider's TimeZone,
                // and keeps the validation's date part.
                todayUpdateTime = new DateTimeOffset(time.Date, DateTimeOffset.Now.Offset).Add(HastusFileUpdateTime);
            }
            else
            {
                todayUpdateTime = new DateTimeOffset(time.Date.AddDays(1), DateTimeOffset.Now.Offset).Add(HastusFileUpdateTime);
            }

            // Returns true once the current time is past that threshold, so the files are read
            // again at most once per daily cycle unless the configuration changes.
            return DateTimeOffset.Now > todayUpdateTime;
        }

        /// <summary>
        /// Returns the cached HastusManager, rebuilding it under the keyed lock when it is missing
        /// or stale; it returns null when no manager was ever built and loading fails.
        /// </summary>
        private async Task<HastusManager> GetHastusManager()
        {
            HastusManager hastusManager = null;
            // The lock is released in the finally block, so the early returns inside the try block
            // also release it.
            await hastusLock.EnterLockAsync(this.HASTUS_TRIPS_KEY).ConfigureAwait(false);
            try
            {
                hastusManager = await this.cachingStore.GetObjectAsync<HastusManager>(this.HASTUS_TRIPS_KEY).ConfigureAwait(false);
                // Staleness is checked again under the lock, so a caller that waited while another
                // rebuilt the cache may find it current; a fresh download still records new
                // validation times.
                if (hastusManager == null || this.HastusNeedsUpdating())
                {
                    // Fetching the three streams updates all three validation timestamps, which is
                    // what stops HastusNeedsUpdating from firing again right away.
                    using (StreamWithStatus tisDataStream = await this.GetTisDataStream().ConfigureAwait(false))
                    using (StreamWithStatus tisCalendarStream = await this.GetTisCalendarStream().ConfigureAwait(false))
                    using (StreamWithStatus tisCalendarDatesStream = await this.GetTisCalendarDatesStream().ConfigureAwait(false))
                    {
                        // Only reload the data if the files have been updated
                        if (hastusManager != null
                            && tisDataStream.Status == StreamStatus.CACHED
                            && tisCalendarStream.Status == StreamStatus.CACHED
                            && tisCalendarDatesStream.Status == StreamStatus.CACHED)
                        {
                            // If all three files came from cache, the existing manager is returned
                            // without reparsing and without renewing its cache entry.
                            return hastusManager;
                        }

                        try
                        {
                            //files not available or outdated
                            hastusManager = new HastusManager();
                            // A parse failure in any of the three steps discards the partly filled
                            // manager.
                            hastusManager.ParseCalendar(tisCalendarStream.Stream);
                            hastusManager.ParseCalendarDates(tisCalendarDatesStream.Stream);
                            hastusManager.ParseTrips(tisDataStream.Stream);
                        }
                        catch (Exception e)
                        {
                            // After logging, falls back to the previously cached manager, which
                            // may be null if it has expired.
                            this.logger.Log(LogLevel.Error, e, "Failed to load scheduled data");
                            return await this.cachingStore.GetObjectAsync<HastusManager>(this.HASTUS_TRIPS_KEY).ConfigureAwait(false);
                        }
                    }
                    // The manager is kept in memory for 15 minutes; after that the next call
                    // rebuilds it from the file streams, which may themselves come from cache.
                    await this.cachingStore.PutAsync(this.HASTUS_TRIPS_KEY, hastusManager, new CachingOptions(destination: CachingDestination.Memory, lastModificationDate: DateTimeOffset.Now, timeToLive: TimeSpan.FromMinutes(15))).ConfigureAwait(false);
                }
            }
            finally
            {
                await hastusLock.ExitLockAsync(this.HASTUS_TRIPS_KEY).ConfigureAwait(false);
            }
            return hastusManager;
        }
        #endregion

        /// <summary>
        /// Sorts routes by first trip arrival or by Id and then keeps at most NextGroupsCount
        /// routes; null data or a null route list is left untouched.
        /// </summary>
        protected override void SortData(CytaRexTransportData data, TransportClip clip)
        {
            if (data?.Routes != null)
            {
                CytaRexDataSortBy sortBy = (CytaRexDataSortBy)clip.SortBy;
                // A SortBy value outside the enum leaves the order unchanged, but the truncation
                // below still applies.
                switch (sortBy)
                {
                    case CytaRexDataSortBy.ArrivalTime:
                        // Routes whose Trip1 is null have a null key and sort before all others.
                        data.Routes = data.Routes.OrderBy(r => r.Trip1?.ArrivalDateTime).ToList();
                        break;
                    case CytaRexDataSortBy.Key:
                        data.Routes = data.Routes.OrderBy(r => r.Id, new AlphanumComparator()).ToList();
                        break;
                }

                // Zero or a negative count means no limit. Example: 12 routes with NextGroupsCount
                // 5 keep the first 5 after sorting.
                if (clip.NextGroupsCount > 0 && data.Routes.Count > clip.NextGroupsCount)
                {
                    data.Routes = data.Routes.Take((int)clip.NextGroupsCount).ToList();
                }
            }
        }

        /// <summary>
        /// Reads the feed and adds one CytaRexServiceDisruption per item element; without a
        /// configured feed URL the data is left as is.
        /// </summary>
        protected override async Task AddServicesOutagesToDataAsync(CytaRexTransportData data, TransportClip transportClip)
        {
            var stream = await this.GetUpdatesPidsFileStream().ConfigureAwait(false);
            // A null result here only means no URL is configured; download errors surface from
            // GetUpdatesPidsFileStream.
            if (stream == null)
            {
                return;
            }

            // With XmlResolver set to null, external DTDs and entities are not fetched while
            // loading; malformed XML makes Load throw.
            XmlDocument xml = new XmlDocument() { XmlResolver = null };
            using (stream)
            {
                xml.Load(stream.Stream);
            }

            // The absolute path means only items under rss/channel are read; nodes that are not
            // elements are skipped.
            foreach (object xmlElement in xml.DocumentElement.SelectNodes("/rss/channel/item"))
            {
                var element = xmlElement as XmlElement;

                if (element is not null)
                {
                    // The single title is used for both languages, while the message bodies come
                    // from separate language elements.
                    var event_ = new CytaRexServiceDisruption
                    {
                        TitleEn = element.SelectSingleNode(".//title")?.InnerText,
                        TitleFr = element.SelectSingleNode(".//title")?.InnerText,
                        MessageEn = element.SelectSingleNode(".//msgEn")?.InnerText,
                        MessageFr = element.SelectSingleNode(".//msgFr")?.InnerText
                    };

                    string stringStartDate = element.SelectSingleNode(".//startDate")?.InnerText;
                    string stringEndDate = element.SelectSingleNode(".//expireDate")?.InnerText;

                    DateTime startDate;
                    // EDT and EST are replaced by numeric offsets before parsing, because the
                    // format's zzz specifier needs a "-04:00"-style offset. The parsed value is
                    // converted to local time, and a date that is missing or unparseable leaves
                    // ValidFrom unset.
                    if (!string.IsNullOrEmpty(stringStartDate)
                        && DateTime.TryParseExact(stringStartDate.Replace("EDT", "-04:00").Replace("EST", "-05:00"), "dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate))
                    {
                        event_.ValidFrom = startDate;
                    }
                    DateTime endDate;
                    if (!string.IsNullOrEmpty(stringEndDate)
                    && DateTime.TryParseExact(stringEndDate.Replace("EDT", "-04:00").Replace("EST", "-05:00"), "dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate))
                    {
                        event_.ValidTo = endDate;
                    }
                    // An item is added even when neither date parsed.
                    data.ServiceDisruptions.Add(event_);
                }
            }
        }

        /// <summary>
        /// Builds an empty route entry for live data; Source 1 marks entries made from the API, in
        /// contrast to Source 2 in the schedule path.
        /// </summary>
        private static CytaRexRouteData MakeOctDataProviderRouteDataFromApiResponse(PidApiResponse routesAPIResponse, Api.Route route)
        {
            CytaRexRouteData routeData = new CytaRexRouteData();
            // Source is the only field that differs in kind from the schedule builder; Direction
            // is set here but not there.
            routeData.Source = 1;
            routeData.Id = route.RouteNo;
            routeData.RouteShortName = route.RouteNo;
            routeData.RouteLabel = route.RouteLabel;
            routeData.Direction = route.Direction;
            routeData.StopNumber = routesAPIResponse.StopNo;
            routeData.DataProvider = nameof(CytaRexDataProvider);
            return routeData;
        }

        /// <summary>
        /// Builds an empty route entry from the first occurrence in the group; GroupBy never yields
        /// empty groups, so First() does not throw.
        /// </summary>
        private static CytaRexRouteData MakeOctDataProviderRouteDataFromHastusResponse(IGrouping<string, HastusTripOccurence> uniqueTrip)
        {
            CytaRexRouteData routeData = new CytaRexRouteData();
            routeData.Source = 2;
            // Id and RouteShortName both take the route number, so Key sorting in SortData orders
            // by route number.
            routeData.Id = uniqueTrip.First().Trip.RouteNumber;
            routeData.RouteShortName = uniqueTrip.First().Trip.RouteNumber;
            routeData.RouteLabel = uniqueTrip.First().Trip.RouteDestination;
            routeData.StopNumber = uniqueTrip.First().Trip.StopNumber;
            routeData.DataProvider = nameof(CytaRexDataProvider);
            return routeData;
        }

        /// <summary>
        /// Values are matched against the int SortBy setting of the clip, so their numbers must
        /// stay stable.
        /// </summary>
        public enum CytaRexDataSortBy
        {
            ArrivalTime = 0,
            Key = 1
        }

        /// <summary>
        /// Reports active trips for any component without looking at schedules or the API.
        /// </summary>
        public override Task<TransportComponentData> GetDataForComponentAsync(TransportComponent component)
        {
            return Task.FromResult(new TransportComponentData(component) {  HasActiveTrips = true });
        }
    }
}
