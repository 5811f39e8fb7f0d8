/*
 * Fetches room directories and event-calendar data for schedule clips from a Ludik reservations
 * HTTP API, reading every setting from the provider's configuration values at each access.
 * Requests carry a bearer token obtained through a password grant, which is kept in the caching
 * store for 15 minutes and reused while it has more than 10 minutes left. GetResources turns the
 * configured site filter codes into a flat, de-duplicated list of rooms, whose ids the clips later
 * select. _GetDataForClipAsync builds a calendar query for a clip's selected rooms and wraps the
 * response in LudikScheduleClipData. Before each cached fetch, a validation step clears entries
 * cached at or before the last configuration change, tracking the last change seen per URL or key
 * in a dictionary inherited from the base class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Linq;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa;

[DataProviderDefinition("MelraRaScheduleDataProvider", "efbaa027-3c57-4e0e-a994-7645d3bf22fe")]
public class MelraRaScheduleDataProvider : BaseScheduleDataProvider<LudikScheduleClipData>
{
    /// <summary>
    /// Configuration keys: the properties below read them, and GetConfigurationFields declares
    /// them.
    /// </summary>
    private const string LUDIK_API_URL = "LudikApiUrl";
    private const string LUDIK_TOKEN_URL = "LudikTokenUrl";
    private const string LUDIK_TOKEN_USERNAME = "LudikTokenUsername";
    private const string LUDIK_TOKEN_PASSWORD = "LudikTokenPassword";
    private const string LUDIK_EVENTS_DAYS_BUFFER = "LudikEventsDaysBuffer";
    private const string LUDIK_REFRESH_RATE = "LudikRefreshRate";
    private const string LUDIK_API_KEY = "LudikApiKey";
    private const string LUDIK_LOADBALANCER_ID = "LudikLoadBalancerId";
    private const string LUDIK_FILTERS_CODES = "LudikFiltersCodes";
    private const string LUDIK_EVENT_STATUS = "LudikEventStatus";
    
    /// <summary>
    /// Form field names and values for the token request, plus header names; BEARER prefixes the
    /// token in the Authorization header.
    /// </summary>
    private const string BEARER = "bearer";
    private const string GRANT_TYPE = "grant_type";
    private const string GRANT_TYPE_VALUE = "password";
    private const string USERNAME = "username";
    private const string PASSWORD = "password";
    private const string API_KEY = "apiKey";
    private const string LOADBALANCER_ID = "X-LUDIK-LOADBALANCER-ID";

    /// <summary>
    /// Cache key pieces are the API URL, schedule length type, day count and comma-joined facility
    /// ids; see GetCacheKey.
    /// </summary>
    private const string CACHE_KEY_TEMPLATE = "{0}_EVENTS_RESPONSE_{1}_{2}_{3}";
    /// <summary>
    /// Pieces are the token URL, the username and an upper-case hex SHA-256 of the password, so
    /// changing the password gives a new key without putting the raw password in it.
    /// </summary>
    private const string TOKEN_KEY_TEMPLATE = "{0}_TOKEN_{1}_{2}";
    private const string EVENT_CALENDAR_TEMPLATE = "Reservations/Facilities/EventCalendar?{0}&startDateTime={1}&endDateTime={2}";
    private const string SITES_WITH_FACILITIES_TEMPLATE = "Reservations/Sites/SiteWithFacilitiesByFilter";

    private readonly HttpClient httpClient;
    private readonly ICachingStore cachingStore;

    /// <summary>
    /// Each of these properties searches ConfigurationValues on every read, so a configuration
    /// change shows on the next call.
    /// </summary>
    protected string ludikApiUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_API_URL)?.Value;
    protected string ludikTokenUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_TOKEN_URL)?.Value;
    protected string ludikTokenUsername => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_TOKEN_USERNAME)?.Value;
    protected string ludikTokenPassword => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_TOKEN_PASSWORD)?.Value;
    /// <summary>
    /// A missing key falls back to the text "31"; a value that is not an integer makes
    /// Convert.ToInt32 throw a FormatException.
    /// </summary>
    protected int ludikEventsDaysBuffer => Convert.ToInt32(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_EVENTS_DAYS_BUFFER)?.Value ?? "31");
    protected int ludikRefreshRate => Convert.ToInt32(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_REFRESH_RATE)?.Value ?? "3600");
    protected string ludikApiKey => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_API_KEY)?.Value;
    protected string ludikLoadBalancerId => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_LOADBALANCER_ID)?.Value;
    /// <summary>
    /// Splits the multi-line value into one code per line after normalising CRLF to LF, dropping
    /// blank lines; for example "A\r\nB\n\n" gives ["A", "B"].
    /// </summary>
    protected IEnumerable<string> ludikFiltersCodes => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_FILTERS_CODES)?.Value.Replace("\r\n", "\n").Split('\n').Where(v => !string.IsNullOrEmpty(v)).ToList() ?? [];
    /// <summary>
    /// Comma-separated enum names parsed case-sensitively by Enum.Parse, which throws on an unknown
    /// name; a missing key gives only Confirmed.
    /// </summary>
    protected IEnumerable<FacilityEventStatus> ludikEventStatus => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == LUDIK_EVENT_STATUS)?.Value.Split(',').Where(v => !string.IsNullOrEmpty(v)).Select(Enum.Parse<FacilityEventStatus>).ToList() ?? [FacilityEventStatus.Confirmed];

    public MelraRaScheduleDataProvider(ICachingStore cachingStore, HttpClient httpClient, ICalvoraLogger logger, ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null) : base(logger, updateTracker, scheduler)
    {
        this.httpClient = httpClient;
        this.cachingStore = cachingStore;
    }

    /// <summary>
    /// Also sets the cache lifetime for fetched data, in seconds (3600 when unset).
    /// </summary>
    public override int RefreshRate => ludikRefreshRate;

    /// <summary>
    /// Declares the ten settings the provider accepts; the filter codes use a multi-line Text field
    /// because ludikFiltersCodes splits the value by line.
    /// </summary>
    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        return [
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_API_URL,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_TOKEN_URL,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_TOKEN_USERNAME,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_TOKEN_PASSWORD,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.Number,
                KeyName = LUDIK_EVENTS_DAYS_BUFFER,
                AllowNegativeValue = false,
                DefaultValue = "30",
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.Number,
                KeyName = LUDIK_REFRESH_RATE,
                AllowNegativeValue = false,
                DefaultValue = "3600",
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_API_KEY,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_LOADBALANCER_ID,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.Text,
                KeyName = LUDIK_FILTERS_CODES,
            },
            new ConfigurationField
            {
                FieldType = DynamicFieldType.SingleLineText,
                KeyName = LUDIK_EVENT_STATUS,
            },
        ];
    }

    /// <summary>
    /// Builds the token cache key, so each URL, username and password combination caches its own
    /// token; a null password makes GetBytes throw.
    /// </summary>
    private string GetTokenKey()
    {
        var potentialHash = "";
        using (var sha = SHA256.Create()) {
            var builder = new System.Text.StringBuilder();
            foreach(var b in sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ludikTokenPassword)))
                builder.Append(b.ToString("X2"));
            potentialHash = builder.ToString();
        }
        
        return string.Format(TOKEN_KEY_TEMPLATE, ludikTokenUrl, ludikTokenUsername, potentialHash);
    }
    
    /// <summary>
    /// Returns a cached token while it still has more than 10 minutes left; otherwise posts the
    /// credentials as a form and caches the new response.
    /// </summary>
    private async Task<string> GetTokenAsync() {
        var key = GetTokenKey();

        TokenResponse response = await cachingStore.GetObjectAsync<TokenResponse>(key).ConfigureAwait(false);
        if (response is not null) {
            // With a token expiring at 12:00, the cached one is used until 11:50; after that, a
            // new one is requested.
            if (DateTimeOffset.Now < response.ExpiresAt.Subtract(TimeSpan.FromMinutes(10))) {
                return response.AccessToken;
            }
        }

        // Form body for the password grant: grant_type=password plus the configured username and
        // password.
        var baseContent = new List<KeyValuePair<String, String>>
        {
            new(GRANT_TYPE, GRANT_TYPE_VALUE),
            new(USERNAME, ludikTokenUsername),
            new(PASSWORD, ludikTokenPassword)
        };

        using var httpRequest = new HttpRequestMessage(HttpMethod.Post, ludikTokenUrl);
        using var content = new FormUrlEncodedContent(baseContent);
        
        // The API key and load balancer headers are sent only when configured, matching
        // GetBaseHeadersAsync.
        if (!string.IsNullOrEmpty(ludikApiKey)) {
            httpRequest.Headers.Add(API_KEY, ludikApiKey);
        }
        if (!string.IsNullOrEmpty(ludikLoadBalancerId)) {
            httpRequest.Headers.Add(LOADBALANCER_ID, ludikLoadBalancerId);
        }
        
        httpRequest.Content = content;
        using var httpResponse = await httpClient.SendAsync(httpRequest).ConfigureAwait(false);
        // Throws HttpRequestException on a non-success status, before anything is cached, so a
        // failed request leaves the cache unchanged.
        httpResponse.EnsureSuccessStatusCode();

        await using var responseStream = await httpResponse.Content.ReadAsStreamAsync().ConfigureAwait(false);
        response = StreamUtils.DeserializeJsonFromStream<TokenResponse>(responseStream);
        
        // Held in memory for 15 minutes, whatever the token's own expiry.
        await cachingStore.PutAsync(key, response, new CachingOptions(CachingDestination.Memory, null, TimeSpan.FromMinutes(15))).ConfigureAwait(false);

        // Null when the body deserializes to null; the Authorization header then carries "bearer "
        // with no token.
        return response?.AccessToken;
    }

    /// <summary>
    /// For each filter code, fetches the site with its facilities and flattens each facility tree
    /// into DirectoryRoom entries.
    /// </summary>
    public override async Task<IEnumerable<DirectoryEntry>> GetResources()
    {
        var list = new List<DirectoryEntry>();

        LazerEntityServiceResponseOfSiteWithFacilities ludikData = null;
        foreach (var code in ludikFiltersCodes) {
            var path = "Reservations/Sites/SiteWithFacilitiesByFilter?%24filter=Code%20eq%20'" + code + "'";
            var url = GetUrl(path);
            // Headers are rebuilt per code; GetTokenAsync normally answers from its cache, so this
            // rarely costs an extra request.
            var headers = await GetBaseHeadersAsync().ConfigureAwait(false);
            // Must run before the fetch, so a response cached before the last configuration change
            // is cleared rather than served.
            await ValidateCacheValidityForUrl(url).ConfigureAwait(false);
            
            // Cached responses live for the full refresh rate, unlike the clip data, which uses
            // one minute less.
            var result = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger, TimeSpan.FromSeconds(ludikRefreshRate), headerParams: headers).ConfigureAwait(false);
            // Any other status skips deserialization for this code.
            if (result.Status == StreamStatus.CACHED || result.Status == StreamStatus.NEW) {
                await using (result.Stream) {
                    ludikData = StreamUtils.DeserializeJsonFromStream<LazerEntityServiceResponseOfSiteWithFacilities>(result.Stream);
                }
            }

            if (ludikData is not null) {
                foreach (var facility in ludikData.ProcessedEntityList.SelectMany(e => e.Facilities)) {
                    DetailedFacilityRecursiveExpansion(facility, ref list);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Adds a facility and then its sub-facilities depth-first; a facility whose Code is already
    /// listed is skipped along with its whole subtree.
    /// </summary>
    private void DetailedFacilityRecursiveExpansion(DetailedFacility detailedFacility, ref List<DirectoryEntry> list)
    {
        // Linear scan by Code, which prevents duplicates when several filter codes or branches
        // share a facility.
        if (list.Any(f => f.UniqueIdentifier == detailedFacility.Code))
            return;
        
        list.Add(new DirectoryRoom
        {
            NameEn = !string.IsNullOrEmpty(detailedFacility.ShortNameEN) ? detailedFacility.ShortNameEN : detailedFacility.NameEN,
            NameFr = !string.IsNullOrEmpty(detailedFacility.ShortNameFR) ? detailedFacility.ShortNameFR : detailedFacility.NameFR,
            UniqueIdentifier = detailedFacility.Code,
            ExternalId = detailedFacility.Id,
        });

        foreach (var subFacility in detailedFacility.SubFacilities) {
            DetailedFacilityRecursiveExpansion(subFacility, ref list);
        }
    }

    /// <summary>
    /// Repeats the parameter once per id, e.g. [5, 9] gives "facilityIds=5&amp;facilityIds=9"; an
    /// empty list gives an empty string and so no facility filter.
    /// </summary>
    private string GetFacilityIdsQueryParameter(IEnumerable<long> facilities)
    {
        var queryBuilder = new System.Text.StringBuilder();
        if (!facilities.Any()) {
            return "";
        }
        
        queryBuilder.Append("facilityIds=");
        queryBuilder.Append(string.Join("&facilityIds=", facilities));

        return queryBuilder.ToString();
    }

    private string GetCacheKey(IEnumerable<long> facilities, ScheduleClip clip)
    {
        // NumberOfDays only enters the key for the CUSTOM length type; other types use 0.
        // Facility order matters: [1,2] and [2,1] give different keys. Example:
        // "{url}_EVENTS_RESPONSE_CUSTOM_7_1,2".
        return string.Format(CACHE_KEY_TEMPLATE, ludikApiUrl, clip.ScheduleLengthType, (clip.ScheduleLengthType == Calvora.EvtaVel.Data.Schedule.ScheduleLengthType.CUSTOM ? clip.NumberOfDays : 0), string.Join(",", facilities));
    }

    private string GetUrl(string path)
    {
        return WebUtils.CombineUrl(ludikApiUrl, path);
    }

    /// <summary>
    /// Headers: Authorization "bearer &lt;token&gt;", plus apiKey and the load balancer id when
    /// set.
    /// </summary>
    private async Task<List<KeyValuePair<string, string>>> GetBaseHeadersAsync()
    {
        return new List<KeyValuePair<string, string>> {
            new("Authorization", $"{BEARER} {await GetTokenAsync().ConfigureAwait(false)}"),
        }.Concat(string.IsNullOrEmpty(ludikApiKey) ? [] : [new KeyValuePair<string, string>(API_KEY, ludikApiKey)]).Concat(string.IsNullOrEmpty(ludikLoadBalancerId) ? [] : [new KeyValuePair<string, string>(LOADBALANCER_ID, ludikLoadBalancerId)]).ToList();
    }

    /// <summary>
    /// Parses the clip's selected resource ExternalIds as facility ids (GetResources fills these
    /// ids from facility Ids) and asks for events from the clip's start until DateTime.Today plus
    /// the days buffer; a non-numeric id makes long.Parse throw.
    /// </summary>
    protected override async Task<LudikScheduleClipData> _GetDataForClipAsync(ScheduleClip clip, IServiceProvider serviceProvider)
    {
        LudikScheduleClipData data = null;

        var facilities = clip.ScheduleClipResourceFilters.Select(f => long.Parse(f.ExternalId)).ToList();
        var (start, _) = LudikScheduleClipData.GetStartAndEnd(clip);

        var key = GetCacheKey(facilities, clip);
        // The "s" format gives local times like yyyy-MM-ddTHH:mm:ss with no offset; with a buffer
        // of 31, the window ends at midnight 31 days after today.
        var path = string.Format(EVENT_CALENDAR_TEMPLATE, GetFacilityIdsQueryParameter(facilities), start.ToString("s", CultureInfo.InvariantCulture), DateTime.Today.AddDays(ludikEventsDaysBuffer).ToString("s", CultureInfo.InvariantCulture));
        var url = GetUrl(path);
        var headers = await GetBaseHeadersAsync().ConfigureAwait(false);

        // One minute shorter than RefreshRate; for example, 3600 s gives 59 minutes, so an entry
        // stored on one refresh has lapsed by the next one. Rates under 60 s would go negative and
        // are replaced with null.
        TimeSpan? refreshRate = TimeSpan.FromSeconds(ludikRefreshRate).Subtract(TimeSpan.FromMinutes(1));
        if (refreshRate < TimeSpan.Zero) {
            refreshRate = null;
        }
        
        // Validates by cache key rather than URL, because GetFileStreamAsync is given that key for
        // this entry.
        await ValidateCacheValidityForKey(key).ConfigureAwait(false);
        var result = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger, refreshRate, headerParams: headers, key: key).ConfigureAwait(false);
        if (result.Status == StreamStatus.CACHED || result.Status == StreamStatus.NEW) {
            await using (result.Stream) {
                var response = StreamUtils.DeserializeJsonFromStream<LazerEntityServiceResponseOfFacilityEventCalendar>(result.Stream);
                // Falls back to the current time when the result has no modification date; the
                // status list limits which events the clip data uses.
                data = new LudikScheduleClipData(clip, response.ProcessedEntityList, result.ModificationDate ?? DateTimeOffset.Now, ludikEventStatus.ToList());
            }
        }

        return data;
    }

    /// <summary>
    /// The first time a URL is seen after a configuration change, this records the change time and
    /// clears the cached entry if it was last validated at or before that change.
    /// </summary>
    protected async Task ValidateCacheValidityForUrl(string url) {
        if (!DataProvidersLastKnownLastUpdateByUrl.TryGetValue(url, out var lastKnownLastUpdate) || lastKnownLastUpdate < Configuration.LastUpdate) {
            DataProvidersLastKnownLastUpdateByUrl.AddOrUpdate(url, _ => Configuration.LastUpdate, (_, _) => Configuration.LastUpdate);
            var cacheLastValidation = await CachingStoreUtils.GetLastValidationDateOfUrl(url, cachingStore).ConfigureAwait(false);
            // The comparison is inclusive, so a validation at exactly the update time also forces
            // a refetch.
            if (cacheLastValidation <= Configuration.LastUpdate) {
                logger.Log(Microsoft.Extensions.Logging.LogLevel.Information, $"Forcing validation of {url} following a DataProvider update");
                await CachingStoreUtils.ClearCacheForUrl(url, cachingStore).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Same check as ValidateCacheValidityForUrl, but on a cache key; both store their entries in
    /// the same dictionary.
    /// </summary>
    protected async Task ValidateCacheValidityForKey(string key) {
        if (!DataProvidersLastKnownLastUpdateByUrl.TryGetValue(key, out var lastKnownLastUpdate) || lastKnownLastUpdate < Configuration.LastUpdate) {
            DataProvidersLastKnownLastUpdateByUrl.AddOrUpdate(key, _ => Configuration.LastUpdate, (_, _) => Configuration.LastUpdate);
            var cacheLastValidation = await CachingStoreUtils.GetLastValidationDateOfKey(key, cachingStore).ConfigureAwait(false);
            if (cacheLastValidation <= Configuration.LastUpdate) {
                logger.Log(Microsoft.Extensions.Logging.LogLevel.Information, $"Forcing validation of {key} following a DataProvider update");
                await CachingStoreUtils.ClearCacheForKey(key, cachingStore).ConfigureAwait(false);
            }
        }
    }

}
