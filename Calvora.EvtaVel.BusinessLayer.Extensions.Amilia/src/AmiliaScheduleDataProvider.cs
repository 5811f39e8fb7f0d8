/*
 * Supplies schedule clip data and directory rooms from a remote REST API whose base URL,
 * credentials, organisation id, refresh rate, time zone and mode come from key/value
 * configuration. Every request goes through CachingStoreUtils.GetFileStreamAsync with the key and
 * secret headers, and ValidateCacheValidationForUrl runs before each fetch so that a configuration
 * change clears stale cached responses. GetResources turns locations into rooms.
 * _GetDataForClipAsync builds clip data in one of two ways chosen by ShowReservations: activity
 * occurrences for every activity of every filtered location, or reservations per location. The
 * time zone is the local zone until SetConfiguration resolves a configured name.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Amilia.Api;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Amilia
{
    [DataProviderDefinition("AmiliaScheduleDataProvider", "98ab7248-5b15-475a-9b4e-43157ab5c600", isContinuousUpdate: false)]
    public class AmiliaScheduleDataProvider : BaseScheduleDataProvider<AmiliaScheduleClipData>
    {
        /// <summary>
        /// Keys looked up in Configuration.ConfigurationValues; GetConfigurationFields offers the
        /// same names as editable fields.
        /// </summary>
        protected const string AMILIA_API_URL = "AmiliaApiUrl";
        protected const string API_KEY = "AmiliaApiKey";
        protected const string API_SECRET = "AmiliaApiSecret";

        /// <summary>
        /// HTTP header names that carry the key and secret; GetBaseHeaders adds each one only when
        /// its setting is non-empty.
        /// </summary>
        protected const string AMILIA_API_KEY = "X-AMILIA-APIKEY";
        protected const string AMILIA_API_SECRET = "X-AMILIA-APISECRET";

        protected const string AMILIA_REFRESH_RATE = "AmiliaRefreshRate";
        protected const string ORGANISATION_ID = "OrganisationId";

        /// <summary>
        /// Paths relative to the API base URL: {0} is the organisation id, {1} a location id
        /// (activities) or an activity id (occurrences), and {2}/{3} are from/to dates formatted as
        /// yyyy-MM-dd.
        /// </summary>
        protected const string ACTIVITIES_TEMPLATE = "fr/org/{0}/locations/{1}/activities";
        protected const string ACTIVITY_OCCURRENCES_TEMPLATES = "fr/org/{0}/activities/{1}/occurrences?from={2}&to={3}";

        protected const string SHOWRESERVATIONS = "ShowReservations";
        protected const string TIMEZONE = "Timezone";

        protected const string RESERVATIONS_TEMPLATE = "fr/org/{0}/locations/{1}/reservations?from={2}&to={3}";

        private readonly HttpClient httpClient;
        private readonly ICachingStore cachingStore;


        /// <summary>
        /// Each setting property searches the configuration values again on every access, so it
        /// always reflects the current Configuration and yields null when the key is absent.
        /// </summary>
        protected string? amiliaApiUrl => Configuration
            .ConfigurationValues
            .FirstOrDefault(c => c.Key == AMILIA_API_URL)?.Value;
        protected string? amiliaApiKey => Configuration
            .ConfigurationValues
            .FirstOrDefault(c => c.Key == API_KEY)?.Value;

        protected string? amiliaApiSecret => Configuration
            .ConfigurationValues
            .FirstOrDefault(c => c.Key == API_SECRET)?.Value;

        /// <summary>
        /// Only a missing key or null value falls back to 3600 seconds; a present non-numeric value
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        protected int amiliaRefreshRate => Convert.ToInt32(Configuration.ConfigurationValues
            .FirstOrDefault(c => c.Key == AMILIA_REFRESH_RATE)?.Value ?? "3600");



        protected string? organisationId => Configuration
            .ConfigurationValues
            .FirstOrDefault(c => c.Key == ORGANISATION_ID)?.Value;

        protected string? timezoneName => Configuration
            .ConfigurationValues
            .FirstOrDefault(c => c.Key == TIMEZONE)?.Value;

        protected bool showReservations
        {
            get
            {
                // "1" counts as true; any other value goes to bool.Parse, so "true"/"True" give
                // true, a missing key gives false, and values such as "0" throw FormatException.
                return (Configuration
                .ConfigurationValues
                .FirstOrDefault(c => c.Key == SHOWRESERVATIONS)?.Value == "1")
                    ? true : bool.Parse(Configuration
                    .ConfigurationValues
                    .FirstOrDefault(c => c.Key == SHOWRESERVATIONS)?.Value ?? "false");
            }
        }

        /// <summary>
        /// Used to compute each clip's date range and passed into the clip data; replaced only by
        /// SetConfiguration.
        /// </summary>
        private TimeZoneInfo currentTimezone = TimeZoneInfo.Local;

        public AmiliaScheduleDataProvider(ICachingStore cachingStore,
            HttpClient httpClient,
            ICalvoraLogger logger,
            ExternalDataUpdateTracker? updateTracker = null,
            IScheduler? scheduler = null)
            : base(logger, updateTracker, scheduler)
        {
            this.httpClient = httpClient;
            this.cachingStore = cachingStore;
        }

        /// <summary>
        /// Desired refresh rate in seconds
        /// </summary>
        public override int RefreshRate => amiliaRefreshRate;
        /// <summary>
        /// Describes the settings this provider exposes; the refresh rate is a non-negative number
        /// defaulting to 3600, matching the fallback in amiliaRefreshRate.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>()
            {
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.SingleLineText,
                    KeyName = AMILIA_API_URL
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.SingleLineText,
                    KeyName = API_KEY
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.SingleLineText,
                    KeyName = API_SECRET
                },
                new ConfigurationField
                {
                    FieldType = DynamicFieldType.Number,
                    AllowNegativeValue = false,
                    KeyName = AMILIA_REFRESH_RATE,
                    DefaultValue = "3600"
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.SingleLineText,
                    KeyName = ORGANISATION_ID
                },
                new ConfigurationField
                {
                    FieldType = DynamicFieldType.Checkbox,
                    KeyName = SHOWRESERVATIONS,
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.SingleLineText,
                    KeyName = TIMEZONE
                }
            };
        }

        public override void SetConfiguration(DataProviderConfiguration configuration)
        {
            // Must run first so that timezoneName reads the new configuration rather than the
            // previous one.
            base.SetConfiguration(configuration);
            // An empty name leaves currentTimezone as it was, so removing the setting does not
            // restore the local zone.
            if (!string.IsNullOrEmpty(timezoneName))
            {
                // TimeZoneConverter accepts both IANA and Windows zone ids and throws for an
                // unknown name.
                currentTimezone = TimeZoneConverter.TZConvert.GetTimeZoneInfo(timezoneName);
            }
        }

        /// <summary>
        /// Lists the organisation's locations as rooms; any fetch status other than CACHED or NEW
        /// yields an empty list.
        /// </summary>
        public override async Task<IEnumerable<DirectoryEntry>> GetResources()
        {
            var list = new List<DirectoryEntry>();
            AmiliaLocationsResponse? amiliaData = null;

            string url = GetUrl("fr/org/" + organisationId + "/locations");
            
            List<KeyValuePair<string, string>> headers = GetBaseHeaders();

            await ValidateCacheValidationForUrl(url).ConfigureAwait(false);
            // The cached copy is rechecked after amiliaRefreshRate seconds, e.g. hourly with the
            // 3600 default.
            var amiliaDataResult = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger,
                checkEvery: TimeSpan.FromSeconds(amiliaRefreshRate), headerParams: headers)
                .ConfigureAwait(false);

            if (amiliaDataResult.Status == StreamStatus.CACHED || amiliaDataResult.Status == StreamStatus.NEW)
            {
                using (amiliaDataResult.Stream)
                {
                    amiliaData = StreamUtils.DeserializeJsonFromStream<AmiliaLocationsResponse>(amiliaDataResult.Stream);
                }
            }

            if (amiliaData != null)
            {
                foreach (var location in amiliaData.Items)
                {
                    // Locations are de-duplicated by id, and the first occurrence wins.
                    if (list.Any(l => l.ExternalId == location.Id.ToString()))
                    {
                        continue;
                    }

                    // Name is used for both languages, with FullName as the fallback when Name is
                    // empty; FullName also becomes the unique identifier.
                    list.Add(new DirectoryRoom
                    {
                        NameFr = !string.IsNullOrEmpty(location.Name) ? location.Name : location.FullName,
                        NameEn = !string.IsNullOrEmpty(location.Name) ? location.Name : location.FullName,
                        ExternalId = location.Id.ToString(),
                        UniqueIdentifier = location.FullName,
                    });
                }

            }

            return list;
        }


        /// <summary>
        /// Returns null only when the activity list is null; otherwise returns data built from
        /// whatever responses could be read, possibly empty.
        /// </summary>
        protected override async Task<AmiliaScheduleClipData?> _GetDataForClipAsync(ScheduleClip clip, IServiceProvider serviceProvider)
        {
            AmiliaScheduleClipData data = null;
            var activityOccurrences = new List<ActivityOccurrence>();

            // The clip's range is computed in the configured zone, and only its date part is sent
            // to the API.
            var (start, end) = AmiliaScheduleClipData.GetStartAndEnd(clip, currentTimezone);
            if (!showReservations)
            {
                var activities = await GetOrgActivitiesForLocation(clip.ScheduleClipResourceFilters);

                // Ends as the newest ModificationDate among the occurrence responses, or MinValue
                // if none reported one.
                DateTimeOffset lastUpdate = DateTimeOffset.MinValue;
                if (activities == null)
                {
                    return null;
                }
                foreach (var activity in activities)
                {
                    // One occurrences request per activity, so N activities across the clip's
                    // locations cost N requests per refresh.
                    var endpoint = string.Format(ACTIVITY_OCCURRENCES_TEMPLATES, organisationId, activity.Id, start.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                    string url = GetUrl(endpoint);

                    List<KeyValuePair<string, string>> headers = GetBaseHeaders();

                    // The check interval is one minute shorter than the refresh rate, e.g. 3600
                    // gives 3540 seconds; a rate under 60, e.g. 30, gives -30 seconds, so null is
                    // passed instead.
                    TimeSpan? refreshRate = TimeSpan.FromSeconds(amiliaRefreshRate).Subtract(TimeSpan.FromMinutes(1));
                    if (refreshRate.Value.TotalSeconds < 0)
                    {
                        refreshRate = null;
                    }

                    await ValidateCacheValidationForUrl(url).ConfigureAwait(false);
                    var amiliaDataResult = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger,
                        checkEvery: refreshRate, headerParams: headers)
                        .ConfigureAwait(false);

                    // Failed or other statuses are skipped silently, so the clip shows only the
                    // activities that did load.
                    if (amiliaDataResult.Status == StreamStatus.CACHED || amiliaDataResult.Status == StreamStatus.NEW)
                    {
                        using (amiliaDataResult.Stream)
                        {
                            var response = StreamUtils.DeserializeJsonFromStream<AmiliaActivityResponse>(amiliaDataResult.Stream);
                            if (response.Items.Count > 0)
                            {
                                activityOccurrences.AddRange(response.Items);
                            }

                            if (amiliaDataResult.ModificationDate.HasValue)
                            {
                                lastUpdate = amiliaDataResult.ModificationDate.Value > lastUpdate
                                    ? amiliaDataResult.ModificationDate.Value
                                    : lastUpdate;
                            }
                        }
                    }
                }
                

                if (activityOccurrences != null)
                {
                    // The activity list is passed along with the occurrences, together with the
                    // newest modification date and the zone.
                    data = new(clip, activityOccurrences, activities, lastUpdate: lastUpdate, timeZone: currentTimezone);
                }
            }
            else
            {
                // In reservations mode the activity and occurrence requests are not made at all.
                data = await GetOrgReservationsForLocation(clip, start, end);
            }

            return data;
        }

        /// <summary>
        /// Makes one activities request per resource filter and concatenates the results. An
        /// activity returned for two filters appears twice, and its occurrences are then fetched
        /// and added twice by the caller.
        /// </summary>
        private async Task<List<ActivityItem>> GetOrgActivitiesForLocation(List<ScheduleClipResourceFilter> locations)
        {
            List<ActivityItem> activities = new List<ActivityItem>();
            AmiliaActivitiesResponse? amiliaData = null;

            foreach (var location in locations.Select(l => l.ExternalId))
            {
                string url = GetUrl(string.Format(ACTIVITIES_TEMPLATE, organisationId, location));
                List<KeyValuePair<string, string>> headers = GetBaseHeaders();

                await ValidateCacheValidationForUrl(url).ConfigureAwait(false);
                var amiliaDataResult = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger,
                    checkEvery: TimeSpan.FromSeconds(amiliaRefreshRate), headerParams: headers)
                    .ConfigureAwait(false);

                if (amiliaDataResult.Status == StreamStatus.CACHED || amiliaDataResult.Status == StreamStatus.NEW)
                {
                    using (amiliaDataResult.Stream)
                    {
                        amiliaData = StreamUtils.DeserializeJsonFromStream<AmiliaActivitiesResponse>(amiliaDataResult.Stream);
                        // Only the latest response is kept in amiliaData; items are accumulated in
                        // activities.
                        if (amiliaData.Items.Count > 0)
                        {
                            activities.AddRange(amiliaData.Items);
                        }
                    }
                }
            }

            return activities;
        }

        /// <summary>
        /// Fetches reservations for each filtered location over the same date range and tracks the
        /// newest ModificationDate, mirroring the occurrences path.
        /// </summary>
        private async Task<AmiliaScheduleClipData> GetOrgReservationsForLocation(ScheduleClip clip,
            DateTimeOffset start,
            DateTimeOffset end)
        {
            AmiliaReservationsResponse? amiliaData = null;
            List<ReservationItem> reservations = new List<ReservationItem>();
            AmiliaScheduleClipData? data = null;

            DateTimeOffset lastUpdate = DateTimeOffset.MinValue;

            // With no resource filters the loop does nothing, and data is built from an empty list
            // with lastUpdate at MinValue.
            foreach (var location in clip.ScheduleClipResourceFilters.Select(l => l.ExternalId))
            {
                string endpoint = string.Format(RESERVATIONS_TEMPLATE, organisationId, location, start.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                string url = GetUrl(endpoint);
                List<KeyValuePair<string, string>> headers = GetBaseHeaders();

                await ValidateCacheValidationForUrl(url).ConfigureAwait(false);
                var amiliaDataResult = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger,
                    checkEvery: TimeSpan.FromSeconds(amiliaRefreshRate), headerParams: headers)
                    .ConfigureAwait(false);

                if (amiliaDataResult.Status == StreamStatus.CACHED || amiliaDataResult.Status == StreamStatus.NEW)
                {
                    using (amiliaDataResult.Stream)
                    {
                        amiliaData = StreamUtils.DeserializeJsonFromStream<AmiliaReservationsResponse>(amiliaDataResult.Stream);
                        if (amiliaData.Items.Count > 0)
                        {
                            reservations.AddRange(amiliaData.Items);
                        }
                        if (amiliaDataResult.ModificationDate.HasValue)
                        {
                            lastUpdate = amiliaDataResult.ModificationDate.Value > lastUpdate
                                ? amiliaDataResult.ModificationDate.Value
                                : lastUpdate;
                        }
                    }
                }
            }

            if (reservations != null)
            {
                data = new(clip, reservations, lastUpdate, timeZone: currentTimezone);
            }

            return data;
        }

        /// <summary>
        /// Every endpoint is resolved against the configured base URL at the time of the call.
        /// </summary>
        private string GetUrl(string path)
        {
            return WebUtils.CombineUrl(amiliaApiUrl, path);
        }

        /// <summary>
        /// A new list is built per request from the current settings, so credential changes apply
        /// on the next fetch.
        /// </summary>
        private List<KeyValuePair<string, string>> GetBaseHeaders()
        {
            var list = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(amiliaApiKey))
            {
                list.Add(new KeyValuePair<string, string>(AMILIA_API_KEY, amiliaApiKey));
            }
            if (!string.IsNullOrEmpty(amiliaApiSecret))
            {
                list.Add(new KeyValuePair<string, string>(AMILIA_API_SECRET, amiliaApiSecret));
            }
            return list;
        }

        // Check if the data provider config was updated since the cached file was validated and invalidate cache if needed
        protected async Task ValidateCacheValidationForUrl(string url)
        {
            // Acts only the first time a URL is seen or after the configuration's LastUpdate moves
            // past the value recorded for that URL; otherwise it returns without touching the
            // cache.
            if (!DataProvidersLastKnownLastUpdateByUrl.TryGetValue(url, out var dataProviderLastKnownLastUpdateForUrl) ||
                dataProviderLastKnownLastUpdateForUrl < Configuration.LastUpdate)
            {
                // The new LastUpdate is recorded before the awaits, so other calls for the same
                // URL arriving meanwhile skip the check instead of clearing the cache again.
                DataProvidersLastKnownLastUpdateByUrl.AddOrUpdate(
                    url, key => Configuration.LastUpdate, (key, oldValue) => Configuration.LastUpdate);

                var lastValidationDateOfUrl =
                    await CachingStoreUtils.GetLastValidationDateOfUrl(url, cachingStore).ConfigureAwait(false);

                // A cache validated at or before the configuration change, including exactly at
                // that time, is cleared so the next GetFileStreamAsync fetches the URL again.
                if (lastValidationDateOfUrl <= Configuration.LastUpdate)
                {
                    // forcing re-validation for url : data provider update have been made after last refresh
                    logger.Log(LogLevel.Information,
                        $"Forcing validation of {url} following a DataProvider update");
                    await CachingStoreUtils.ClearCacheForUrl(url, cachingStore).ConfigureAwait(false);
                }
            }
        }
    }

}
