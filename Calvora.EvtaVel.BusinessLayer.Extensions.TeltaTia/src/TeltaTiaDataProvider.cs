using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Serialization;
using Calvora.Identity;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia
{
    /// <summary>
    /// Provider that merges live passages from the authenticated service with scheduled trips from
    /// each configured agency feed. The parent instance builds one child instance per non-empty
    /// "_GTFS" setting and reads its schedule data through them.
    /// </summary>
    [DataProviderDefinition("TeltaTiaDataProvider", "2c4fe1e4-bc2f-4baa-b19c-24cf7c49da41", false)]
    public class TeltaTiaDataProvider : BaseGtfsDataProvider<TeltaTiaTransportData, TeltaTiaTripData, TeltaTiaRouteData, GtfsServiceDisruption, TeltaTiaTransportMessage>
    {
        /// <summary>
        /// Each setting lookup returns null when the key is absent. Callers that build a Uri or
        /// call ToLower on the value need it to be set.
        /// </summary>
        protected string TripsUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == TRIPS_URL)?.Value;
        protected string StopsUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == STOPS_URL)?.Value;
        protected string GtfsUrl => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == "UrlToZipFile")?.Value;
        protected string AuthTokenEndpoint => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == AUTH_TOKEN_ENDPOINT)?.Value;
        protected string AuthClientId => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == AUTH_CLIENT_ID)?.Value;
        protected string AuthClientSecret => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == AUTH_CLIENT_SECRET)?.Value;
        protected string AuthScope => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == AUTH_SCOPE)?.Value;


        protected override bool SupportsLiveData => !string.IsNullOrEmpty(TripsUrl);

        /// <summary>
        /// This uses the same filter as GetGtfsDataProviders, so schedule data is supported exactly
        /// when at least one child provider would be built.
        /// </summary>
        protected override bool SupportsScheduleData => Configuration.ConfigurationValues.Any(c => c.Key.EndsWith("_GTFS") && !string.IsNullOrEmpty(c.Value));

        protected override TimeZoneInfo TimeZone => TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

        /// <summary>
        /// True only on the child providers made in GetGtfsDataProviders. It switches
        /// GetGtfsManagers and GetScheduleData from merging the feeds to the base single-feed path.
        /// </summary>
        public bool IsGtfs { get; private set; }

        protected const string TRIPS_URL = "TripsUrl";
        protected const string STOPS_URL = "StopsUrl";
        protected const string IXVIRO_GTFS = "IXVIRO_GTFS";
        protected const string EXO_GTFS = "EXO_GTFS";
        protected const string STL_GTFS = "STL_GTFS";

        protected const string AUTH_TOKEN_ENDPOINT = "AUTH_TokenEndpoint";
        protected const string AUTH_CLIENT_ID = "AUTH_ClientId";
        protected const string AUTH_CLIENT_SECRET = "AUTH_ClientSecret";
        protected const string AUTH_SCOPE = "AUTH_Scope";

        public enum GtfsDataSortBy
        {
            DepartureTime = 2,
        }

        /// <summary>
        /// Set on child providers to the parent's stop list, so each feed reuses it instead of
        /// fetching the stops file again.
        /// </summary>
        private List<Api.Arret> apiArretsOverride;

        /// <summary>
        /// Static, so the cache is shared across all provider instances. Entries are keyed by every
        /// auth setting and are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Calvora.Identity.OnDemandClientCredentialsTokenClient> tokenClients = new ConcurrentDictionary<string, Calvora.Identity.OnDemandClientCredentialsTokenClient>();

        private static JsonSerializerOptions serializerOptions = new JsonSerializerOptions();

        private readonly IServiceProvider serviceProvider;

        static TeltaTiaDataProvider()
        {
            // Passage responses carry dates as yyyyMMdd, so this converter is registered once for
            // every passage deserialization.
            serializerOptions.Converters.Add(new CustomDateTimeConverter("yyyyMMdd"));
        }

        public TeltaTiaDataProvider(HttpClient httpClient, ICachingStore cachingStore, ICalvoraLogger logger, ExternalDataUpdateTracker externalDataUpdateTracker = null, IScheduler scheduler = null, IServiceProvider serviceProvider = null)
            : base(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Settings shown for configuration. DelaysBuffer rejects negative values.
        /// </summary>
        public static IEnumerable<ConfigurationField> GetConfigurationFields()
        {
            return new List<ConfigurationField>()
            {
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = TRIPS_URL
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = STOPS_URL
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = IXVIRO_GTFS
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = EXO_GTFS
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = STL_GTFS
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = "ZipDownloadTimeOfDay"
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Number,
                    KeyName = "DelaysBuffer",
                    AllowNegativeValue = false
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = AUTH_TOKEN_ENDPOINT
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = AUTH_CLIENT_ID
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = AUTH_CLIENT_SECRET
                },
                new ConfigurationField()
                {
                    FieldType = DynamicFieldType.Text,
                    KeyName = AUTH_SCOPE
                },
            };
        }

        private string GetTokenClientKey()
        {
            // Changing the endpoint, id, secret or scope gives a new key, and so a new token
            // client. The values are joined with "_", e.g. E, C, S and P give "E_C_S_P".
            return $"{AuthTokenEndpoint}_{AuthClientId}_{AuthClientSecret}_{AuthScope}";
        }

        public override Type GetSortEnumType()
        {
            return typeof(GtfsDataSortBy);
        }

        public override int GetDefaultGroupBy()
        {
            return (int)TransportClipGroupBy.Route;
        }

        public override Array GetGroupBySupportedValues()
        {
            return new TransportClipGroupBy[] { TransportClipGroupBy.Route, TransportClipGroupBy.None };
        }

        private async Task<HttpRequestMessage> GetRequestForClip(TransportClip transportClip)
        {
            UriBuilder urlBuilder = new UriBuilder(TripsUrl);

            // Mock URLs and clips without stop filters are requested without a query. Setting
            // Query replaces any query already in TripsUrl. For example, 9:05 with stops 101 and
            // 102 gives "d=…&t=0905&arrets=101,102".
            if (!TripsUrl.ToLower().Contains("mock") && transportClip.StopsFilters.Any())
            {
                var now = this.CurrentTime;
                urlBuilder.Query = $"d={now:yyyyMMdd}&t={now:HHmm}" +
                    $"&arrets={string.Join(",", transportClip.StopsFilters)}";
            }

            // HttpClient's default version policy allows falling back below HTTP/2.
            var request = new HttpRequestMessage(HttpMethod.Get, urlBuilder.ToString()) { Version = new Version(2, 0) };

            // A token is fetched only when a token endpoint is configured. Mock URLs get no
            // Authorization header at all.
            if (!string.IsNullOrEmpty(AuthTokenEndpoint))
            {
                await AddTokenToRequestAsync(request).ConfigureAwait(false);
            }
            else if (!TripsUrl.ToLower().Contains("mock"))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "YOUR_API_TOKEN");
            }

            return request;
        }

        private async Task<string> GetTokenAsync()
        {
            var key = GetTokenClientKey();
            // Under concurrent callers the factory can run more than once, but only one client is
            // kept for the key.
            var tokenClient = tokenClients.GetOrAdd(key, key =>
            {
                return new OnDemandClientCredentialsTokenClient(httpClient, AuthTokenEndpoint, AuthClientId,
                    AuthClientSecret, 300, AuthScope); ;
            });

            using var tokenSource = new CancellationTokenSource();
            // Each token request is limited to 25 seconds.
            tokenSource.CancelAfter(25000);

            return await tokenClient.GetAccessTokenAsync(tokenSource.Token).ConfigureAwait(false);
        }

        private async Task AddTokenToRequestAsync(HttpRequestMessage request)
        {
            var token = await GetTokenAsync().ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public override async Task<BaseTransportData> GetDataForClipAsync(TransportClip clip, IServiceProvider serviceProvider)
        {
            try
            {
                // Every feed's GTFS manager is awaited before the base pipeline runs.
                var providers = await GetGtfsDataProviders(serviceProvider).ConfigureAwait(false);
                foreach (var provider in providers)
                {
                    await provider.GetGtfsManager().ConfigureAwait(false);
                }

                return await base.GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false);
            }
            finally
            {
                // The update tracker is recorded even when fetching fails.
                updateTracker?.AddOrUpdate(clip);
            }
        }

        public override async Task<List<GtfsManager>> GetGtfsManagers()
        {
            // Child providers own a single feed. The parent returns one manager per child, in
            // configuration order.
            if (IsGtfs)
            {
                return await base.GetGtfsManagers();
            }

            var managers = new List<GtfsManager>();
            var providers = await GetGtfsDataProviders(serviceProvider).ConfigureAwait(false);
            foreach (var provider in providers)
            {
                managers.Add(await provider.GetGtfsManager().ConfigureAwait(false));
            }

            return managers;
        }

        protected override async Task<TeltaTiaTransportData> GetLiveData(TransportClip transportClip, IServiceProvider serviceProvider)
        {
            // Grouping before ToDictionary tolerates repeated StopIds, and the first one wins.
            var arrets = (await GetApiArretsAsync().ConfigureAwait(false))
                .Where(s => transportClip.StopsFilters.Contains(s.StopId))
                .GroupBy(s => s.StopId)
                .ToDictionary(g => g.Key, g => g.First());

            // One 25 second budget covers the token fetch, the send and reading the body.
            // ResponseHeadersRead lets the body stream into the deserializer under the same token.
            using var tokenSource = new CancellationTokenSource();
            tokenSource.CancelAfter(25000);
            using var request = await GetRequestForClip(transportClip).ConfigureAwait(false);

            using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, tokenSource.Token).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            PassagesResponse passageResponse = await response.Content.ReadFromJsonAsync<PassagesResponse>(serializerOptions, tokenSource.Token).ConfigureAwait(false);

            // A null status code passes. Otherwise the lowercased code must start with "succes",
            // so "Success" and "SUCCES" are both accepted.
            if (passageResponse.Status?.Code != null && !passageResponse.Status.Code.ToLower().StartsWith("succes"))
            {
                throw new InvalidCastException("Api returned status code of " + passageResponse.Status.Code);
            }

            TeltaTiaTransportData data = new TeltaTiaTransportData(transportClip)
            {
                Messages = passageResponse.Messages?.Select(m => new TeltaTiaTransportMessage()
                {
                    Arret = m.Arret,
                    Date = m.Date,
                    OPTC = m.OPTC,
                    Type = TransportMessageItemType.Urgent.ToString(),
                    Content = new List<TransportMessageContent>() { new TransportMessageContent() { LanguageCode = "fr-CA", Text = m.Text } }
                }).ToList() ?? new List<TeltaTiaTransportMessage>(), Status = passageResponse.Status
            };

            // A non-empty status message means the result carries only messages and status, with
            // no routes.
            if (!string.IsNullOrEmpty(passageResponse.Status?.Message))
            {
                return data; // Stop here; nothing to process
            }

            // When grouped, passages sharing line, direction and destination go into one route.
            // Otherwise every passage becomes its own route.
            var isGrouped = ((TransportClipGroupByFlags)transportClip.GroupBy).HasFlag(TransportClipGroupByFlags.GroupByRoute);
            var groupedRoutes = new Dictionary<(string, string, string), TeltaTiaRouteData>();

            // Filters are (route, direction) pairs. A null direction matches every direction of
            // that route.
            var includedRoutes = transportClip.RoutesFilters?.Where(r => r.FilterType == RouteFilterType.Include)
                .Select(r => (r.RouteId, r.DirectionName)).ToHashSet() ?? [];
            var excludedRoutes = transportClip.RoutesFilters?.Where(r => r.FilterType == RouteFilterType.Exclude)
                .Select(r => (r.RouteId, r.DirectionName)).ToHashSet() ?? [];
            var hasRouteFilters = includedRoutes.Count > 0 || excludedRoutes.Count > 0;

            foreach (var passage in passageResponse.Passages)
            {
                // Example: include {(12, null)} and exclude {(12, "N")} keeps 12 S and drops 12 N.
                // When only excludes exist, everything not excluded is kept.
                if (hasRouteFilters)
                {
                    // Include check: if filters exist, route must match
                    var included = includedRoutes.Count == 0 || includedRoutes.Contains((passage.Ligne, passage.Direction))
                        || includedRoutes.Contains((passage.Ligne, null)); // Handle null direction filters

                    // Exclude check: if filters exist, route must NOT match
                    var excluded = excludedRoutes.Count > 0 && (excludedRoutes.Contains((passage.Ligne, passage.Direction))
                        || excludedRoutes.Contains((passage.Ligne, null)));

                    if (!included || excluded)
                        continue;
                }

                // A passage at a stop outside the filtered list gets a null arret, so its Platform
                // and Wing stay null.
                arrets.TryGetValue(passage.Arret, out var arret);
                var tripKey = (passage.Ligne, passage.Direction, passage.Destination);
                TeltaTiaRouteData route = null;

                if (isGrouped)
                {
                    groupedRoutes.TryGetValue(tripKey, out route);
                }

                if (route == null)
                {
                    // Platform and Wing of a grouped route come from the first passage that
                    // created it. Each trip below keeps its own stop's values.
                    route = new TeltaTiaRouteData()
                    {
                        Id = passage.Ligne!,
                        RouteShortName = passage.Ligne!,
                        AgencyId = passage.OPTC,
                        Platform = arret?.Terminus?.Quai,
                        Wing = arret?.Terminus?.Aile
                    };

                    if (isGrouped)
                    {
                        groupedRoutes.Add(tripKey, route);
                    }

                    data.Routes.Add(route);
                }

                var tripData = new TeltaTiaTripData()
                {
                    DateTimeFormat = "H:mm",
                    DepartureTimeOverride = passage.Horaire,
                    WheelchairAccessible = passage.Accessibilite ? 1 : 2,
                    Congestion = passage.Congestion,
                    Destination = passage.Destination,
                    NotesVoyage = passage.NotesVoyage,
                    IsLive = passage.Reel,
                    Direction = passage.Direction,
                    ArriveeImminente = passage.ArriveeImminente,
                    HasMessage = passage.HasMessage,
                    Platform = arret?.Terminus?.Quai,
                    Wing = arret?.Terminus?.Aile
                };

                route.Trips.Add(tripData);
            }

            return data;
        }

        private async Task<List<TeltaTiaDataProvider>> GetGtfsDataProviders(IServiceProvider serviceProvider)
        {
            var providers = new List<TeltaTiaDataProvider>();
            var arrets = await GetApiArretsAsync().ConfigureAwait(false);

            foreach (var keyValue in Configuration.ConfigurationValues.Where(c => c.Key.EndsWith("_GTFS") && !string.IsNullOrEmpty(c.Value)))
            {
                var provider = serviceProvider.GetService(typeof(TeltaTiaDataProvider)) as TeltaTiaDataProvider;
                provider.IsGtfs = true;
                provider.apiArretsOverride = arrets;

                var configuration = new DataProviderConfiguration()
                {
                    Id = this.Configuration.Id,
                    CreationDate = this.Configuration.CreationDate,
                    DataGroup = this.Configuration.DataGroup,
                    DataGroupId = this.Configuration.DataGroupId,
                    Guid = this.Configuration.Guid,
                    LastUpdate = this.Configuration.LastUpdate,
                    Name = this.Configuration.Name,
                    ConfigurationValues = new List<DataProviderConfigurationValue>()
                    {
                        new DataProviderConfigurationValue() { Key = "UrlToZipFile", Value = keyValue.Value },
                        new DataProviderConfigurationValue() { Key = "DelaysBuffer", Value = delaysBuffer.ToString() },
                        new DataProviderConfigurationValue() { Key = "ZipDownloadTimeOfDay", Value = zipDownloadTimeOfDay}
                    }
                };

                provider?.SetConfiguration(configuration);
                providers.Add(provider);
            }

            return providers;
        }

        protected override async Task<TeltaTiaTransportData> GetScheduleData(TransportClip clip, IServiceProvider serviceProvider)
        {
            var transportClip = clip;
            var data = new TeltaTiaTransportData(transportClip);

            // Parent path: each clip stop code is turned into that feed's stop ids. One code can
            // map to several stops, and a code unknown to the feed adds none.
            if (!IsGtfs)
            {
                var providers = await GetGtfsDataProviders(serviceProvider).ConfigureAwait(false);
                foreach (TeltaTiaDataProvider provider in providers)
                {
                    var manager = await provider.GetGtfsManager().ConfigureAwait(false);
                    var stopIds = new List<string>();
                    foreach (var code in transportClip.StopsFilters)
                    {
                        var stops = manager.GetStopsByCode(code);
                        stopIds.AddRange(stops.Select(s => s.StopId));
                    }

                    // Route filters are not copied, so the child's schedule data is not filtered
                    // by route here.
                    var ixviroClip = new TransportClip
                    {
                        Id = 0,
                        DataProviderId = transportClip.DataProviderId,
                        DataProvider = transportClip.DataProvider,
                        StopsFilters = stopIds,
                        MinutesBeforeNextTrips = transportClip.MinutesBeforeNextTrips,
                        NextTripsCount = transportClip.NextTripsCount,
                        SortBy = transportClip.SortBy,
                        GroupBy = transportClip.GroupBy,
                        ShowCancelledTrips = transportClip.ShowCancelledTrips,
                        NextGroupsCount = transportClip.NextGroupsCount
                    };

                    var ixviroData = await provider.GetScheduleDataOnly(ixviroClip, serviceProvider).ConfigureAwait(false);
                    data.Routes.AddRange(ixviroData.Routes);
                }

                return data;
            }


            // Grouping before ToDictionary tolerates repeated StopIds, and the first one wins.
            var arrets = (await GetApiArretsAsync().ConfigureAwait(false))
                .Where(s => transportClip.StopsFilters.Contains(s.StopId))
                .GroupBy(s => s.StopId)
                .ToDictionary(g => g.Key, g => g.First());

            data = await base.GetScheduleData(transportClip, serviceProvider).ConfigureAwait(false);

            var gtfsManager = await GetGtfsManager().ConfigureAwait(false);

            foreach (TeltaTiaRouteData route in data.Routes)
            {
                // Agency names containing "exo-" are remapped so the "EXO" case below applies.
                if (route.AgencyName.Contains("exo-"))
                {
                    route.AgencyId = "EXO";
                }

                // This matches only when the route's StopNumber equals an API stop id that is also
                // in the clip's stop filters.
                if (arrets.TryGetValue(route.StopNumber, out var arret))
                {
                    route.Wing = arret.Terminus?.Aile;
                    route.Platform = arret.Terminus?.Quai;
                }

                foreach (TeltaTiaTripData trip in route.Trips)
                {
                    trip.DateTimeFormat = "H:mm";
                    trip.Platform = route.Platform;
                    trip.Wing = route.Wing;

                    switch (route.AgencyId)
                    {
                        case "IXVIRO":
                            // The direction is the last dash-separated part of the destination.
                            // "Terminus-Nord" gives "Nord", which is shortened to "N". Other
                            // endings are kept as they are.
                            trip.Direction = trip.Destination?.Split("-")?.LastOrDefault();

                            var tempDirection = trip.Direction?.ToLower();
                            if (tempDirection == "sud" || tempDirection == "nord" || tempDirection == "est" || tempDirection == "ouest")
                            {
                                trip.Direction = trip.Direction.Substring(0, 1).ToUpper();
                            }
                            // The destination is replaced by the route label after the direction
                            // has been taken from it.
                            trip.Destination = route.RouteLabel;

                            var gtfsTrip = gtfsManager.GetTrip(trip.Id);

                            trip.NotesVoyage = gtfsTrip?.NoteFr;
                            break;
                        case "EXO":
                            // DirectionId 0 gives "A", and any other value gives "R".
                            trip.Direction = trip.DirectionId == 0 ? "A" : "R";
                            break;
                        case "STL":
                            // The direction is the last character of the route id, so "42E" gives
                            // "E".
                            trip.Direction = route.Id.LastOrDefault().ToString();
                            break;
                    }
                }
            }

            return data;
        }

        protected override async Task<List<string>> GetValidRoutesForClip(TransportClip clip)
        {
            var arrets = (await GetApiArretsAsync().ConfigureAwait(false))
                .Where(a => clip.StopsFilters.Contains(a.StopId));

            var lignes = arrets.SelectMany(s => s.Lignes).ToList();

            var distinct = new HashSet<string>();

            foreach (var l in lignes)
            {
                var combined = l.Number + "-" + l.Direction;
                if (!distinct.Contains(combined))
                {
                    distinct.Add(combined);
                }

                if (!distinct.Contains(l.Number))
                {
                    distinct.Add(l.Number);
                }
            }

            return distinct.ToList();
        }

        protected override TeltaTiaTransportMessage AddMessageToData(TeltaTiaTransportData data, TransportMessageItem message, List<string> validStops, List<string> validRoutes, List<TransportMessageItemDate> validDates, List<GtfsManager> gtfsManagers, List<string> validTrips = null)
        {
            // validTrips is never passed on to the base.
            var basicMessage = base.AddMessageToData(data, message, validStops, validRoutes, validDates, gtfsManagers, null);

            basicMessage.Arret = string.Join(',', validStops);
            // validDates must hold at least one entry with a StartDate, or this throws.
            basicMessage.Date = validDates.First().StartDate.Value;
            // Every message added here is tagged with the "IXVIRO" operator.
            basicMessage.OPTC = "IXVIRO";

            var affectedRoutes = new List<string>();

            // "12-N" splits into ["12", "N"] and is listed as "12 N". "12" stays "12". "12-N-X"
            // becomes "12 N-X".
            foreach (var route in validRoutes.Select(r => r.Split("-")))
            {
                var sb = new StringBuilder(route[0]);
                if (route.Length > 1)
                {
                    sb.Append(' ');
                    sb.Append(string.Join("-", route.Skip(1)));
                }

                affectedRoutes.Add(sb.ToString());

                //Set HasMessage trip fields
                foreach (var r in data.Routes)
                {
                    foreach (var trip in r.Trips)
                    {
                        if (r.Id == route[0])
                        {
                            // A bare route marks every trip of routes with that Id. With a
                            // direction, only trips whose Direction equals the second part are
                            // marked.
                            if (route.Length < 2 || trip.Direction == route[1])
                            {
                                trip.HasMessage = true;
                            }
                        }
                    }
                }
            }

            basicMessage.AffectedRoutesList = affectedRoutes.Select(r => new TransportMessageRouteInfo() { RouteId = r, RouteShortName = r }).ToList();

            return basicMessage;
        }

        public override async Task<IEnumerable<IRoute>> GetRoutes(IServiceProvider serviceProvider)
        {
            var arrets = await GetApiArretsAsync().ConfigureAwait(false);

            List<(GtfsManager manager, List<IRoute> routes)> managers = new List<(GtfsManager manager, List<IRoute> routes)>();

            var providers = await GetGtfsDataProviders(serviceProvider).ConfigureAwait(false);
            foreach (TeltaTiaDataProvider provider in providers)
            {
                var manager = await provider.GetGtfsManager().ConfigureAwait(false);
                if (manager != null)
                    managers.Add((manager, manager.Routes.ToList()));
            }

            // Every line yields a directional entry and a direction-less entry. The first stop
            // that lists a key decides its OPTC and name.
            var uniqueRoutes = new Dictionary<(string ligne, string direction), TeltaTiaRoute>();
            foreach (var arret in arrets)
            {
                foreach (var ligne in arret.Lignes)
                {
                    var key = (ligne.Number, ligne.Direction);
                    var keyIgnoreDirection = (ligne.Number, (string)null);

                    if (!uniqueRoutes.ContainsKey(key))
                        uniqueRoutes.Add(key, RouteFromLigne(ligne, arret.OPTC, false));

                    if (!uniqueRoutes.ContainsKey(keyIgnoreDirection))
                        uniqueRoutes.Add(keyIgnoreDirection, RouteFromLigne(ligne, arret.OPTC, true));
                }
            }

            // Descending direction puts the null-direction entry after the directional entries of
            // the same route.
            return uniqueRoutes.Values
                .OrderBy(r => r.OPTC)
                .ThenBy(r => r.RouteNumber, new AlphanumComparator())
                .ThenByDescending(r => r.Direction)
                .ToList();

            TeltaTiaRoute RouteFromLigne(Ligne ligne, string optc, bool ignoreDirection = false)
            {
                IRoute route = null;

                // The loop does not stop at a match, so the last manager that knows the agency
                // supplies the name. Only "IXVIRO" and "STL" get a RouteName.
                foreach (var agencyTuple in managers)
                {
                    if (agencyTuple.manager.GetAgency(optc) != null)
                    {
                        switch (optc)
                        {
                            case "IXVIRO":    // Exact route ids
                                route = agencyTuple.routes.FirstOrDefault(r => r.RouteNumber == ligne.Number);
                                break;
                            case "STL":
                                route = agencyTuple.routes.FirstOrDefault(r => r.RouteNumber == ligne.Number);
                                break;
                        }
                    }
                }


                // Gives "12-N", or "12" when the direction is ignored or empty.
                var routeKey = ligne.Number + (ignoreDirection || string.IsNullOrEmpty(ligne.Direction) ? "" : "-" + ligne.Direction);

                return new TeltaTiaRoute()
                {
                    Key = routeKey,
                    OPTC = optc,
                    RouteName = route?.RouteName,
                    Direction = ignoreDirection ? null : ligne.Direction,
                    RouteNumber = ligne.Number
                };
            }
        }

        private async Task<List<Arret>> GetApiArretsAsync()
        {
            // Child providers return the parent's list and never fetch.
            if (apiArretsOverride != null)
                return apiArretsOverride;

            StreamWithStatus stream = null;
            try
            {
                var headers = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(AuthTokenEndpoint))
                {
                    // A failed token fetch is ignored, and the stops file is requested without an
                    // Authorization header.
                    try
                    {
                        var token = await GetTokenAsync().ConfigureAwait(false);
                        headers.Add("Authorization", "Bearer " + token);
                    }
                    catch (Exception)
                    {
                    }
                }

                // With no daily download time set, the file is refreshed at the regular GTFS
                // frequency. Otherwise it is refreshed once a day at that time.
                if (string.IsNullOrEmpty(zipDownloadTimeOfDay))
                {
                    stream = await CachingStoreUtils.GetFileStreamAsync(StopsUrl, cachingStore, httpClient, logger,
                        gtfsFileUpdateFrequency, headerParams: headers.ToList(), cachingDestination: CachingDestination.Disk).ConfigureAwait(false);
                }
                else
                {
                    stream = await CachingStoreUtils.GetFileStreamDailyUpdateAsync(StopsUrl, gtfsFileTimeOfDay, cachingStore, httpClient, logger,
                        headerParams: headers.ToList(), cachingDestination: CachingDestination.Disk).ConfigureAwait(false);
                }

                // Only a freshly updated file or a confirmed unchanged cached file may be parsed.
                if (stream.Status != StreamStatus.NEW && stream.Status != StreamStatus.CACHED)
                {
                    throw new InvalidOperationException($"Invalid stream status: {stream.Status}");
                }

                // Default serializer options are used here, so the yyyyMMdd converter does not
                // apply to the stops file.
                var data = await JsonSerializer.DeserializeAsync<ArretsResponse>(stream.Stream).ConfigureAwait(false);
                return data.Arrets;
            }
            finally
            {
                // The stream is disposed even when the status check or deserialization throws.
                stream?.Dispose();
            }
        }

        public override async Task<IEnumerable<IStop>> GetStops(IServiceProvider serviceProvider)
        {
            var arrets = await GetApiArretsAsync().ConfigureAwait(false);
            var managers = new List<GtfsManager>();

            var providers = await GetGtfsDataProviders(serviceProvider).ConfigureAwait(false);
            foreach (TeltaTiaDataProvider provider in providers)
            {
                var manager = await provider.GetGtfsManager().ConfigureAwait(false);
                if (manager != null)
                    managers.Add(manager);
            }

            // Stops are keyed by API StopId and named "OPTC - name". When no name is found, this
            // leaves "OPTC - " with an empty name.
            return arrets.Select(arret => GetStopFromGtfs(arret)).OrderBy(s => s.Key, new AlphanumComparator());

            Calvora.EvtaVel.Data.Transport.Stop GetStopFromGtfs(Arret arret)
            {
                string name = null;

                foreach (var manager in managers)
                {
                    // A later manager that matches the agency overwrites a name found by an
                    // earlier one, even with null.
                    if (manager.GetAgency(arret.OPTC) != null)
                    {
                        name = manager.GetStopLabel(arret.StopId).FirstOrDefault().Value;

                        if (string.IsNullOrEmpty(name))
                        {
                            name = manager.GetStopsByCode(arret.StopId).FirstOrDefault()?.StopName.FirstOrDefault().Value;
                        }
                    }
                }

                // The fallback matches agencies whose first name starts with the OPTC, ignoring
                // case.
                if (string.IsNullOrEmpty(name))
                {
                    // Fallback: Try to find the stop by StopId across all managers
                    foreach (var manager in managers)
                    {
                        // If this manager has an agency that looks like the OPTC (loose match), try to get the name
                        if (manager.Agencies.Any(a => a.AgencyName.FirstOrDefault().Value?.StartsWith(arret.OPTC, StringComparison.OrdinalIgnoreCase) == true))
                        {
                            name = manager.GetStopLabel(arret.StopId).FirstOrDefault().Value;

                            if (string.IsNullOrEmpty(name))
                            {
                                name = manager.GetStopsByCode(arret.StopId).FirstOrDefault()?.StopName.FirstOrDefault().Value;
                            }
                        }
                    }
                }

                return new Calvora.EvtaVel.Data.Transport.Stop()
                {
                    Key = arret.StopId,
                    StopName = $"{arret.OPTC} - {name}"
                };
            }
        }
    }
}
