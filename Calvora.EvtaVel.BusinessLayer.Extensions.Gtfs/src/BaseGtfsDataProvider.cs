/*
 * Serves as the shared base for GTFS transit data providers, reading its settings from key/value
 * configuration and exposing stops and routes from GTFS managers. GetStops and GetRoutes call
 * GetGtfsManagers, which by default calls GetGtfsManager, which asks GetGtfsManagerAsync for a
 * manager under a cache key built from the zip URL. Results from several managers are merged by
 * key, and the first occurrence wins. Each setting property searches the configuration again on
 * every access, so a changed value takes effect on the next read.
 */
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using TransitRealtime;
using System.Net.Http;
using System.IO.Compression;
using System.Net.Http.Json;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType> : BaseTransportDataProvider<TransportDataType>
        where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
        where TripDataType : GtfsTripData, new()
        where RouteDataType : GtfsRouteData<TripDataType>, new()
        where ServiceDisruptionType : GtfsServiceDisruption, new()
        where MessageDataType : GtfsTransportMessage, new()
    {
        /// <summary>
        /// Starts as the host's local zone and is the value the TimeZone override reports.
        /// </summary>
        private TimeZoneInfo currentTimezone = TimeZoneInfo.Local;
        /// <summary>
        /// Starts as an empty list rather than null, so reading it needs no null check.
        /// </summary>
        private List<FeedEntity> currentLiveData = new List<FeedEntity>();
        protected List<string> knownStops = new List<string>();


        /// <summary>
        /// Configuration key names; the properties below look each one up by exact, case-sensitive
        /// key match in Configuration.ConfigurationValues.
        /// </summary>
        public const string GTFS_URL = "UrlToZipFile";
        public const string GTFS_RT_URL = "UrlToPbFile";
        public const string GTFS_RT_VEHICLE_POSITIONS_URL = "UrlToPbVehiclePositionsFile";
        public const string GTFS_RT_SERVICE_ALERTS_URL = "UrlToPbServiceAlertsFile";
        public const string GTFS_UPDATE_FREQUENCY = "ZipDownloadFrequency";
        public const string ZIP_DOWNLOAD_TIME_OF_DAY = "ZipDownloadTimeOfDay";
        public const string DELAYS_BUFFER = "DelaysBuffer";
        public const string NEXT_STOPTIME_BUFFER = "NextStopTimeBuffer";
        public const string ASSUME_LAST_STOP_NOPICKUP = "AssumeLastStopNoPickup";
        public const string DEPARTURE_DATE_BUFFER = "DepartureDateBuffer";
        public const string BILINGUAL_ROUTES = "BilingualRoutes";
        public const string BILINGUAL_TRIPS = "BilingualTrips";
        public const string BILINGUAL_GROUP_DELIMITER = "BilingualGroupDelimiter";
        public const string BILINGUAL_SUBGROUP_DELIMITER = "BilingualSubgroupDelimiter";
        public const string ROUND_ARRIVAL_DEPARTURE_TO_ONE_MINUTE = "RoundArrivalDepartureToOneMinute";
        public const string APPLY_RT_DELAY_TO_ARRIVAL_AND_DEPARTURE = "ApplyRtDelayToArrivalAndDeparture";
        public const string STRICT_TRIP_ID_MATCHING = "StrictTripIdMatching";
        public const string ROUTE_LONG_NAME_REGEX = "RouteLongNameRegex";
        public const string ROUTE_DESC_REGEX = "RouteDescRegex";
        public const string TRIP_HEADSIGN_REGEX = "TripHeadsignRegex";
        public const string TRIP_SHORT_NAME_REGEX = "TripShortNameRegex";
        public const string STOP_HEADSIGN_REGEX = "StopHeadsignRegex";
        public const string STOP_LABEL_REGEX = "StopLabelRegex";
        public const string REUSE_GTFS_RT_RESPONSE = "ReuseGtfsRtResponse";
        public const string PERSIST_GTFS_RT_RESPONSE_FOR_X_SECONDS = "PersistGtfsRtResponseForXSeconds";
        public const string SHOW_ALL_SERVICE_ALERTS = "ShowAllServiceAlerts";

        /// <summary>
        /// Set from the constructor argument and kept for the provider's lifetime.
        /// </summary>
        protected HttpClient httpClient;

        /// <summary>
        /// Gtfs-realtime routinely caches on the server for 60 seconds, so we cache for 2 minutes.
        /// </summary>
        private const int FeedMessageCacheMaxAgeSeconds = 120;

        /// <summary>
        /// How much of a buffer to allow for refreshing
        /// </summary>
        private const double RefreshRateBufferSeconds = 2;

        /// <summary>
        /// Clock source; the constructor falls back to the system clock when none is supplied, so
        /// this field is non-null after construction.
        /// </summary>
        protected readonly TimeProvider timeProvider;

        /// <summary>
        /// If the key appears more than once, FirstOrDefault takes the first entry; if it is
        /// missing, the result is null.
        /// </summary>
        protected string? urlToZipFile => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == GTFS_URL)?.Value;
        protected virtual string? urlToPbFile => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == GTFS_RT_URL)?.Value;
        protected string? urlToPbVehiclePositionsFile => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == GTFS_RT_VEHICLE_POSITIONS_URL)?.Value;
        protected string? urlToPbServiceAlertsFile => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == GTFS_RT_SERVICE_ALERTS_URL)?.Value;
        protected string? zipDownloadFrequency => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == GTFS_UPDATE_FREQUENCY)?.Value;
        protected string? zipDownloadTimeOfDay => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ZIP_DOWNLOAD_TIME_OF_DAY)?.Value;
        /// <summary>
        /// A missing key gives 0; a present but non-numeric value makes int.Parse throw a
        /// FormatException on every read.
        /// </summary>
        protected int delaysBuffer => int.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == DELAYS_BUFFER)?.Value ?? "0");
        protected int nextStopTimeBuffer => int.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == NEXT_STOPTIME_BUFFER)?.Value ?? "0");
        /// <summary>
        /// "1" returns true without parsing; otherwise bool.Parse accepts "true" or "false" in any
        /// case and throws on anything else, including "0". A missing key gives false.
        /// </summary>
        protected bool assumeLastStopNoPickup => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ASSUME_LAST_STOP_NOPICKUP)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ASSUME_LAST_STOP_NOPICKUP)?.Value ?? "false");
        /// <summary>
        /// Unlike the other numeric settings, this one defaults to 1 rather than 0 when the key is
        /// absent.
        /// </summary>
        protected int departureDateBuffer => int.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == DEPARTURE_DATE_BUFFER)?.Value ?? "1");
        protected bool bilingualRoutes => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == BILINGUAL_ROUTES)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == BILINGUAL_ROUTES)?.Value ?? "false");
        protected bool bilingualTrips => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == BILINGUAL_TRIPS)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == BILINGUAL_TRIPS)?.Value ?? "false");
        protected string? bilingualGroupDelimiter => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == BILINGUAL_GROUP_DELIMITER)?.Value;
        protected string? bilingualSubgroupDelimiter => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == BILINGUAL_SUBGROUP_DELIMITER)?.Value;
        protected bool roundArrivalDepartureToOneMinute => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ROUND_ARRIVAL_DEPARTURE_TO_ONE_MINUTE)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ROUND_ARRIVAL_DEPARTURE_TO_ONE_MINUTE)?.Value ?? "false");
        protected bool applyRtDelayToArrivalAndDeparture => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == APPLY_RT_DELAY_TO_ARRIVAL_AND_DEPARTURE)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == APPLY_RT_DELAY_TO_ARRIVAL_AND_DEPARTURE)?.Value ?? "false");
        protected bool strictTripIdMatching => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == STRICT_TRIP_ID_MATCHING)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == STRICT_TRIP_ID_MATCHING)?.Value ?? "false");
        protected string? routeLongNameRegex => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ROUTE_LONG_NAME_REGEX)?.Value;
        protected string? routeDescRegex => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ROUTE_DESC_REGEX)?.Value;
        protected string? tripHeadsignRegex => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TRIP_HEADSIGN_REGEX)?.Value;
        protected string? tripShortNameRegex => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TRIP_SHORT_NAME_REGEX)?.Value;
        protected string? stopHeadsignRegex => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == STOP_HEADSIGN_REGEX)?.Value;
        protected string? stopLabelRegex => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == STOP_LABEL_REGEX)?.Value;
        protected bool reuseGtfsRTData => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == REUSE_GTFS_RT_RESPONSE)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == REUSE_GTFS_RT_RESPONSE)?.Value ?? "false");
        protected int persistGtfsRTDataForXSeconds => int.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == PERSIST_GTFS_RT_RESPONSE_FOR_X_SECONDS)?.Value ?? "0");
        /// <summary>
        /// Unlike the other flags, this defaults to true when the key is absent, so alerts are
        /// shown unless the setting is explicitly false.
        /// </summary>
        protected bool showAllServiceAlerts => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == SHOW_ALL_SERVICE_ALERTS)?.Value == "1" || bool.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == SHOW_ALL_SERVICE_ALERTS)?.Value ?? "true");

        /// <summary>
        /// Providers configured with the same zip URL compute the same key; the "_Manager" suffix
        /// keeps it apart from other keys derived from that URL.
        /// </summary>
        protected string? gtfsDataCacheKey => CachingStoreUtils.CalculateKey(urlToZipFile) + "_Manager";

        /// <summary>
        /// Download interval for the static GTFS zip.
        /// </summary>
        protected TimeSpan gtfsFileUpdateFrequency
        {
            get
            {
                // An absent or empty setting falls back to one hour.
                if (string.IsNullOrEmpty(zipDownloadFrequency))
                {
                    return TimeSpan.FromHours(1);
                }
                else
                {
                    // TimeSpan.Parse reads formats such as "06:00:00" as six hours, while a bare
                    // "1" means one day. An unparsable value throws.
                    return TimeSpan.Parse(zipDownloadFrequency);
                }
            }
        }
        /// <summary>
        /// Converts an "HH:mm" setting through StringToTimeOfDay, so "03:30" becomes 3.5 hours past
        /// midnight.
        /// </summary>
        protected TimeSpan gtfsFileTimeOfDay => StringToTimeOfDay(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ZIP_DOWNLOAD_TIME_OF_DAY)?.Value);
        /// <summary>
        /// Live data needs a realtime feed URL and no forced current time; setting
        /// overrideCurrentTime turns live data off even when the URL is configured.
        /// </summary>
        protected override bool SupportsLiveData => !string.IsNullOrEmpty(urlToPbFile) && !overrideCurrentTime.HasValue;

        /// <summary>
        /// Subclasses may override this to set a size limit; the base returns 0.
        /// </summary>
        protected virtual long GtfsFileSizeLimit => 0;

        protected override TimeZoneInfo TimeZone => currentTimezone;

        /// <summary>
        /// The HTTP client, cache, logger, tracker and scheduler are all injected. Only
        /// timeProvider gets a default here; the rest go to the base class as given.
        /// </summary>
        public BaseGtfsDataProvider(HttpClient httpClient,ICachingStore cachingStore, ICalvoraLogger logger, ExternalDataUpdateTracker? externalDataUpdateTracker = null, IScheduler? scheduler = null, System.TimeProvider? timeProvider = null) : base(cachingStore, logger, externalDataUpdateTracker, scheduler)
        {
            this.httpClient = httpClient;
            this.timeProvider = timeProvider ?? System.TimeProvider.System;
        }

        /// <summary>
        /// Returns the field's own list instance, not a copy, so changes a caller makes are seen by
        /// the provider.
        /// </summary>
        public virtual List<string>? GetKnownStops()
        {
            return this.knownStops;
        }


        /// <summary>
        /// Parses "hours:minutes" into a time of day: hours×60 plus minutes gives total minutes,
        /// and ×60 gives seconds. For example, "03:30" → (3×60+30)×60 = 12600 s.
        /// </summary>
        protected static TimeSpan StringToTimeOfDay(string? value)
        {
            int seconds = 0;
            // Null or empty input yields TimeSpan.Zero (midnight).
            if (!string.IsNullOrEmpty(value))
            {
                // A non-numeric part makes int.Parse throw here.
                var vals = value.Split(':').Select(v => int.Parse(v));
                // Any other part count, such as "03:30:00" or "7", leaves seconds at 0 instead of
                // failing.
                if (vals.Count() == 2)
                {
                    seconds = (vals.ElementAt(0) * 60 + vals.ElementAt(1)) * 60;
                }
            }
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// The base version returns at most one manager and skips a null result; overrides can
        /// return several, which GetStops and GetRoutes then merge.
        /// </summary>
        public virtual async Task<List<GtfsManager>> GetGtfsManagers()
        {
            var managers = new List<GtfsManager>();

            // Managers are taken from the cache keyed by gtfsDataCacheKey, so repeated calls need
            // not rebuild them.
            var gtfs = await GetGtfsManager().ConfigureAwait(false);
            if (gtfs != null)
            {
                managers.Add(gtfs);
            }

            return managers;
        }

        /// <summary>
        /// Uses this provider's cache key and zip URL, and passes null as the third argument.
        /// </summary>
        public async Task<GtfsManager> GetGtfsManager()
        {
            return await GetGtfsManagerAsync(gtfsDataCacheKey, urlToZipFile, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Identifies GtfsDataSortBy as the enum callers use to choose a sort order.
        /// </summary>
        public override Type GetSortEnumType()
        {
            return typeof(GtfsDataSortBy);
        }

        /// <summary>
        /// Builds the union of stops from every manager, keyed by stop.Key.
        /// </summary>
        public override async Task<IEnumerable<IStop>?> GetStops(IServiceProvider serviceProvider)
        {
            var list = new Dictionary<string, IStop>();

            var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);

            foreach (var gtfsManager in gtfsManagers)
            {
                foreach (var stop in gtfsManager.Stops)
                {
                    // When managers share a stop key, the stop from the earlier manager in the
                    // list is kept and later ones are ignored.
                    if (!list.ContainsKey(stop.Key))
                    {
                        list.Add(stop.Key, stop);
                    }

                }
            }

            // Returns the dictionary's value collection directly. With no managers, the result is
            // an empty collection, not null.
            return list.Values;
        }

        /// <summary>
        /// Merges routes in the same way as GetStops: keyed by route.Key, with the first manager's
        /// route kept on a duplicate key.
        /// </summary>
        public override async Task<IEnumerable<IRoute>?> GetRoutes(IServiceProvider serviceProvider)
        {
            var list = new Dictionary<string, IRoute>();

            var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
            foreach (var gtfsManager in gtfsManagers)
            {
                foreach (var route in gtfsManager.Routes)
                {
                    if (!list.ContainsKey(route.Key))
                    {
                        list.Add(route.Key, route);
                    }
                }
            }

            // An empty manager list yields an empty collection rather than null.
            return list.Values;
        }

      
    }
}
