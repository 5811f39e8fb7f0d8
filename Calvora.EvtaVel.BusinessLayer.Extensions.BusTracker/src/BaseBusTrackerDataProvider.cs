/*
 * Builds live departure data for a transport clip from bus tracker predictions, mapping each
 * prediction to GTFS-style trip and route objects, and adds direction names to the routes the base
 * provider returns. GetLiveData fetches predictions for the clip's stops. When a persistence
 * duration is configured, each fetch runs under a per-key lock, and the result is kept in a
 * process-wide cache keyed by the joined stop IDs, which serves as a fallback if a later fetch
 * fails. Predictions are grouped by destination, filtered, and mapped with route, agency and
 * platform details from the first GTFS manager. GetRoutes reads direction names from a shared
 * caching store, or fetches them per route in parallel and writes them back only when every fetch
 * succeeded.
 */
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Threading;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.Api;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker;

/// <summary>
/// The new() constraints on the trip, route, disruption and message types let the mapping code
/// below create those objects directly.
/// </summary>
public abstract class BaseBusTrackerDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType>(HttpClient httpClient, ICachingStore cachingStore, ICalvoraLogger? logger, ExternalDataUpdateTracker? externalDataUpdateTracker = null, IScheduler? scheduler = null) : BaseEvtaVelTransitTransportDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType>(httpClient, cachingStore, logger, externalDataUpdateTracker, scheduler)
    where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
    where TripDataType : GtfsTripData, new()
    where RouteDataType : GtfsRouteData<TripDataType>, new()
    where ServiceDisruptionType : GtfsServiceDisruption, new()
    where MessageDataType : GtfsTransportMessage, new()
{
    /// <summary>
    /// Lifetime of the shared-store entry that holds direction names per route, written by
    /// GetRoutes.
    /// </summary>
    private static readonly TimeSpan BusTrackerDirectionsCacheTtl = TimeSpan.FromHours(6);
    /// <summary>
    /// Static, so one instance exists per closed generic type and is shared by all its providers.
    /// Each entry maps a comma-joined stop ID key to the last successful prediction list and the
    /// timestamp of its first prediction, or the UTC time of the write when the list was empty.
    /// </summary>
    private static readonly ConcurrentDictionary<string, (List<BusTimePrediction> predictions, DateTimeOffset timestamp)> _busTrackerApiCache = new();
    /// <summary>
    /// Taken per lookup key around each API call, but only while response caching is enabled.
    /// </summary>
    protected static RoundRobinLock BusTimePredictionLock = new RoundRobinLock(10);
    protected const string BUSTRACKER_API_URL = "BusTrackerApiUrl";
    protected const string BUSTRACKER_API_KEY = "BusTrackerApiKey";
    /// <summary>
    /// A missing key yields 0, which turns off both the lock and the fallback cache in GetLiveData.
    /// </summary>
    public const string PERSIST_BUSTRACKER_RESPONSE_FOR_X_SECONDS = "PersistBusTrackerResponseForXSeconds";
    private const string BUSTRACKER_DIRECTIONS_CACHE_KEY = "BusTrackerDirectionsTransportDataProvidersIds";
    /// <summary>
    /// Null when there is no configuration or the key is absent.
    /// </summary>
    protected string? busTrackerApiUrl => Configuration?.ConfigurationValues.FirstOrDefault(c => c.Key == BUSTRACKER_API_URL)?.Value;
    protected string? busTrackerApiKey => Configuration?.ConfigurationValues.FirstOrDefault(c => c.Key == BUSTRACKER_API_KEY)?.Value;
    /// <summary>
    /// Parsed on every read; a non-numeric value makes int.Parse throw.
    /// </summary>
    protected int persistBusTrackerResponseForXSeconds => int.Parse(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == PERSIST_BUSTRACKER_RESPONSE_FOR_X_SECONDS)?.Value ?? "0");
    /// <summary>
    /// Created lazily on first access and reused afterwards, so the URL and key read at that moment
    /// stay fixed for this instance.
    /// </summary>
    protected BusTrackerApi BusTrackerApi => _busTrackerApi ??= new BusTrackerApi(busTrackerApiUrl, busTrackerApiKey, httpClient);
    private BusTrackerApi? _busTrackerApi;

    /// <summary>
    /// Returns one trip per accepted prediction. Routes are either one per trip or one per
    /// destination group, depending on the clip's grouping flags. The method rethrows the API error
    /// when neither a fresh fetch nor a usable cached copy yields any predictions.
    /// </summary>
    protected override async Task<TransportDataType> GetLiveData(TransportClip transportClip, IServiceProvider serviceProvider)
    {
        // All route, agency and platform lookups go through the first manager only; First throws
        // if the sequence is empty.
        GtfsManager gtfsManager = (await GetGtfsManagers().ConfigureAwait(false)).First();

        // Requires TransportDataType to have a constructor that takes the clip.
        TransportDataType data = Activator.CreateInstance(typeof(TransportDataType), transportClip) as TransportDataType;
        List<BusTimePrediction> apiData = new List<BusTimePrediction>();

        // Pre-compute stop IDs as strings (used in multiple places)
        var stopsFilters = transportClip.StopsFilters.Select(s => s[(s.IndexOf(':') + 1)..]).ToList();

        // Each filter loses everything up to and including its first colon, so "a:1234" and
        // "a:5678" give the key "1234,5678". A filter with no colon stays whole because IndexOf
        // returns -1. The key depends on order, so the same stops listed in a different order use
        // separate cache entries and locks.
        string lookupKey = string.Join(",", stopsFilters);

        // API response caching is enabled when a persistence duration is configured.
        var cachingEnabled = persistBusTrackerResponseForXSeconds > 0;

        try
        {
            // Lock the main request queue just in case we have multiple transport clips using this extension, in a clear cache situation this would result in making multiple calls to the external API.
            if (cachingEnabled)
                await BusTimePredictionLock.EnterLockAsync(element: lookupKey);

            // Once caching is enabled, a successful result overwrites the cache entry for this
            // key, even when it is empty.
            apiData = await BusTrackerApi.GetBusTimesForStops(stopsFilters);

            // Cache the fresh data for future fallback (only when caching is enabled)
            if (cachingEnabled)
                _busTrackerApiCache.AddOrUpdate(lookupKey, (apiData, apiData.Count > 0 ? apiData[0].TimeStamp : DateTimeOffset.UtcNow), (key, existing) => (apiData, apiData.Count > 0 ? apiData[0].TimeStamp : DateTimeOffset.UtcNow));
        }
        catch (Exception ex)
        {
            // With caching disabled, apiData is still the empty list here, so the exception is
            // always rethrown below.
            if (cachingEnabled)
            {
                // Try to use memory cache fallback immediately
                if (_busTrackerApiCache.TryGetValue(lookupKey, out var cachedData))
                {
                    // Example: with a persistence of 120 seconds, a first-prediction timestamp 90
                    // seconds old is used; one 150 seconds old is not, and it is removed below.
                    var cacheAge = DateTimeOffset.UtcNow - cachedData.timestamp;
                    if (cacheAge.TotalSeconds < persistBusTrackerResponseForXSeconds)
                    {
                        logger?.Log(Microsoft.Extensions.Logging.LogLevel.Warning, ex, "Unable to retrieve data from BusTracker API for transport clip {TransportClipId}. Using cached data.", transportClip.Id);
                        // The cached list is never returned as is; minutes left are recomputed
                        // against the current time, and past predictions are dropped.
                        apiData = AdjustPredictionsForElapsedTime(cachedData.predictions);
                    }
                }

                // A second lookup evicts an expired entry, so later failures for this key fall
                // straight through to the rethrow.
                if (_busTrackerApiCache.TryGetValue(lookupKey, out var staleCachedData))
                {
                    var cacheAge = DateTimeOffset.UtcNow - staleCachedData.timestamp;
                    if (cacheAge.TotalSeconds >= persistBusTrackerResponseForXSeconds)
                    {
                        _busTrackerApiCache.TryRemove(lookupKey, out _);
                    }
                }
            }

            // Also reached when the cached copy was fresh but every prediction in it had already
            // passed. The bare throw keeps the original stack trace.
            if (apiData == null || apiData.Count == 0)
            {
                logger?.Log(Microsoft.Extensions.Logging.LogLevel.Warning, ex, "Unable to retrieve data from BusTracker API for transport clip {TransportClipId}. No cached data available.", transportClip.Id);
                throw;
            }
        }
        finally
        {
            // Matches the conditional EnterLockAsync, so the lock is released on success, on
            // fallback and on rethrow.
            if (cachingEnabled)
                await BusTimePredictionLock.ExitLockAsync(element: lookupKey);
        }

        // Apply route filters
        var routesFilters = transportClip.RoutesFilters ?? Enumerable.Empty<RouteFilter>();
        // Pairs of route ID and direction name; a null direction name matches every direction of
        // that route in IncludeRoute.
        var includedRoutes = routesFilters
            .Where(r => r.FilterType == RouteFilterType.Include)
            .Select(r => (RouteId: r.RouteId, DirectionName: r.DirectionName))
            .ToHashSet();

        var excludedRoutes = routesFilters
            .Where(r => r.FilterType == RouteFilterType.Exclude)
            .Select(r => (RouteId: r.RouteId, DirectionName: r.DirectionName))
            .ToHashSet();

        // Without filters, IncludeRoute accepts everything and never builds a route.
        var hasRouteFilters = includedRoutes.Count > 0 || excludedRoutes.Count > 0;

        // With either grouping flag set, one route object is built per destination group from its
        // first prediction, and all of that group's trips are collected on it.
        var useGroups = ((TransportClipGroupByFlags)transportClip.GroupBy).HasFlag(TransportClipGroupByFlags.GroupByRoute) || ((TransportClipGroupByFlags)transportClip.GroupBy).HasFlag(TransportClipGroupByFlags.GroupByHeadsign);

        // Each destination group keeps at most NextTripsCount trips that pass the filters below.
        foreach (var routeGroup in apiData.GroupBy(t => t.Destination))
        {
            // Stays null until assigned: by the grouping branch, by the loop in ungrouped mode
            // without filters, or inside IncludeRoute in ungrouped mode with filters.
            RouteDataType gtfsRoute = default;
            var addedTrips = 0;

            if (useGroups)
                gtfsRoute = GetGtfsRoute(routeGroup.First());

            foreach (var trip in routeGroup)
            {
                // Checked before the filters, so only trips that were actually added count toward
                // NextTripsCount.
                if (addedTrips >= transportClip.NextTripsCount) break;
                if (!IncludeRoute(trip)) continue;

                if (trip.Flagstop == 2) continue;

                // Only whole minutes, "DUE" and "DLY" are accepted. "DUE" becomes 0 and "DLY"
                // becomes -1, and -1 passes any non-negative MinutesBeforeNextTrips limit. For
                // example, "7" with a limit of 5 is skipped.
                if (!int.TryParse(trip.PredictionTimeLeft, out var timeToArriveOrDepartInMinutes) && trip.PredictionTimeLeft != "DUE" && trip.PredictionTimeLeft != "DLY")
                    continue;

                if (trip.PredictionTimeLeft == "DUE")
                    timeToArriveOrDepartInMinutes = 0;

                if (trip.PredictionTimeLeft == "DLY")
                    timeToArriveOrDepartInMinutes = -1;

                if (!useGroups && !hasRouteFilters)
                    gtfsRoute = GetGtfsRoute(trip);

                if (timeToArriveOrDepartInMinutes > transportClip.MinutesBeforeNextTrips)
                    continue;

                var isCancelled = false;

                // Action types 1 and 18 are kept only when the clip shows cancelled trips, and are
                // then flagged as cancelled. Types 12, 16 and 17 are always dropped; any other
                // value passes unchanged.
                switch (trip.DynamicActionType)
                {
                    case 1:
                    case 18:
                        if (!transportClip.ShowCancelledTrips)
                            continue;

                        isCancelled = true;
                        break;
                    case 12:
                    case 16:
                    case 17:
                        continue;
                }

                // The prediction is converted to the provider's time zone, and only its DateTime
                // part is stored, without the offset.
                var departDateTime = TimeZoneInfo.ConvertTime(trip.PredictedArrivalOrDeparture, this.TimeZone);

                // Arrival and departure share the same time and minutes. Delay is stored as 0 or
                // 1, and wheelchair accessibility is always set to 1.
                TripDataType gtfsTrip = new TripDataType()
                {
                    IsLive = true,
                    Id = trip.TripId,
                    ArrivalDateTime = departDateTime.DateTime,
                    DepartureDateTime = departDateTime.DateTime,
                    TimeToArrive = timeToArriveOrDepartInMinutes,
                    TimeToDepart = timeToArriveOrDepartInMinutes,
                    Destination = trip.Destination,
                    IsCancelled = isCancelled,
                    DepartureDelay = trip.IsDelayed ? 1 : 0,
                    ArrivalDelay = trip.IsDelayed ? 1 : 0,
                    WheelchairAccessible = 1,
                    TripShortName = trip.RouteDirection,
                    RouteLabel = gtfsRoute?.RouteLabel,
                    RouteShortName = gtfsRoute?.RouteShortName,
                    Platform = gtfsManager.GetStopPlatform(trip.StopId).FirstOrDefault().Value,
                    Vehicle = new GtfsVehicle()
                };

                // Any other occupancy string leaves the vehicle's status at its default.
                switch (trip.Occupancy)
                {
                    case "FULL":
                        gtfsTrip.Vehicle.OccupancyStatus = OccupancyStatus.Full;
                        break;
                    case "HALF_EMPTY":
                        gtfsTrip.Vehicle.OccupancyStatus = OccupancyStatus.ManySeatsAvailable;
                        break;
                    case "EMPTY":
                        gtfsTrip.Vehicle.OccupancyStatus = OccupancyStatus.Empty;
                        break;
                }

                // The same trip instance goes into both the route's list and the flat list, so the
                // grouped trimming below changes only the route's list.
                gtfsRoute.Trips.Add(gtfsTrip);
                data.Trips.Add(gtfsTrip);
                addedTrips++;

                // In ungrouped mode a fresh route is built for every trip, so each added route
                // carries exactly one trip.
                if (!useGroups)
                    data.Routes.Add(gtfsRoute);
            }

            if (useGroups)
            {
                // Groups with no accepted trips are left out. Sorting by TimeToArrive puts "DLY"
                // trips (-1) first.
                if (gtfsRoute.Trips.Count > 0)
                {
                    gtfsRoute.Trips = gtfsRoute.Trips.OrderBy(t => t.TimeToArrive).Take(transportClip.NextTripsCount).ToList();
                    data.Routes.Add(gtfsRoute);
                }
            }

            // In ungrouped mode this also sets gtfsRoute for the current trip, which is why the
            // loop only assigns it when no filters exist.
            bool IncludeRoute(BusTimePrediction trip)
            {
                if (!hasRouteFilters)
                    return true;

                if (!useGroups)
                    gtfsRoute = GetGtfsRoute(trip);

                var routeId = gtfsRoute.Id;
                var directionName = trip.RouteDirection;

                // An empty include set admits every route, and exclusion wins over inclusion.
                // Example: include (R1, null) and exclude (R1, "North") keeps R1 trips in every
                // direction except "North".
                var isIncluded = includedRoutes.Count == 0 || includedRoutes.Contains((routeId, directionName)) || includedRoutes.Contains((routeId, null));
                var isExcluded = excludedRoutes.Contains((routeId, directionName)) || excludedRoutes.Contains((routeId, null));

                return isIncluded && !isExcluded;
            }
        }

        return data;

        // Looks the route up by short name; when it is not found, the ID, agency and colours stay
        // null, and the labels, stop and headsign come from the prediction.
        RouteDataType GetGtfsRoute(BusTimePrediction trip)
        {
            GtfsRoutesEntry gtfsRouteEntry = gtfsManager.GetRouteByShortName(trip.RouteNumber);

            RouteDataType route = new RouteDataType()
            {
                Id = gtfsRouteEntry?.RouteId,
                RouteLabel = trip.RouteDisplayName,
                RouteShortName = trip.RouteNumber,
                AgencyId = gtfsRouteEntry?.AgencyId,
                AgencyName = gtfsRouteEntry?.AgencyId == null ? null : gtfsManager.GetAgency(gtfsRouteEntry.AgencyId)?.AgencyName.FirstOrDefault().Value,
                StopNumber = trip.StopId,
                SortOrder = trip.Index,
                StopLabel = trip.StopDisplayName,
                Platform = gtfsManager.GetStopPlatform(trip.StopId).FirstOrDefault().Value,
                Headsign = trip.Destination
            };

            // The stored colour has no leading '#', so one is added here.
            if (!string.IsNullOrEmpty(gtfsRouteEntry?.RouteColor))
                route.RouteColor = "#" + gtfsRouteEntry.RouteColor;

            if (!string.IsNullOrEmpty(gtfsRouteEntry?.RouteTextColor))
                route.RouteTextColor = "#" + gtfsRouteEntry.RouteTextColor;

            return route;
        }
    }

    /// <summary>
    /// Minutes are rounded up. Example: a prediction at 10:04:30 with now at 10:02:00 gives 2.5,
    /// then "3". A prediction 30 seconds past gives ceiling(-0.5) = 0 and is kept; one 72 seconds
    /// past gives -1 and is dropped. New objects are built, so the cached list itself is never
    /// changed.
    /// </summary>
    private List<BusTimePrediction> AdjustPredictionsForElapsedTime(List<BusTimePrediction> apiData)
    {
        var now = CurrentTime;
        var adjustedPredictions = new List<BusTimePrediction>();

        foreach (var prediction in apiData)
        {
            var minutesUntilArrivalOrDeparture = (int)Math.Ceiling((TimeZoneInfo.ConvertTime(prediction.PredictedArrivalOrDeparture, TimeZone) - now).TotalMinutes);

            // Only include predictions that are still in the future (or very close to now)
            if (minutesUntilArrivalOrDeparture >= 0)
            {
                adjustedPredictions.Add(new BusTimePrediction
                {
                    Index = prediction.Index,
                    TripId = prediction.TripId,
                    StopId = prediction.StopId,
                    StopDisplayName = prediction.StopDisplayName,
                    RouteNumber = prediction.RouteNumber,
                    RouteDisplayName = prediction.RouteDisplayName,
                    RouteDirection = prediction.RouteDirection,
                    Destination = prediction.Destination,
                    PredictedArrivalOrDeparture = prediction.PredictedArrivalOrDeparture,
                    IsDelayed = prediction.IsDelayed,
                    DynamicActionType = prediction.DynamicActionType,
                    PredictionTimeLeft = minutesUntilArrivalOrDeparture.ToString(),
                    Occupancy = prediction.Occupancy,
                    ScheduleStartOfTripTimeSinceMidnight = prediction.ScheduleStartOfTripTimeSinceMidnight,
                    ScheduledStartOrTripDate = prediction.ScheduledStartOrTripDate,
                    Flagstop = prediction.Flagstop
                });
            }
        }

        return adjustedPredictions;
    }

    /// <summary>
    /// Adds to each base route the direction names for the ID after the first colon in its key.
    /// </summary>
    public override async Task<IEnumerable<IRoute>> GetRoutes(IServiceProvider serviceProvider)
    {
        var routes = await base.GetRoutes(serviceProvider);

        var routeIds = routes.Select(route => route.Key.Split(':')[1]).Distinct().ToList();

        // Try the shared cross-replica cache first. A fetch here can hit the
        // tracker once per route (10+ calls), so subsequent replicas/processes
        // reading from the shared store avoid the per-route fan-out.
        var cached = await cachingStore.GetObjectAsync<Dictionary<string, List<string>>>(
            BUSTRACKER_DIRECTIONS_CACHE_KEY,
            CachingDestination.MemoryAndDisk).ConfigureAwait(false);

        Dictionary<string, List<string>?> directionsByRoute;

        if (cached is null)
        {
            var directionsCache = new ConcurrentDictionary<string, List<string>>();
            var directionsFailed = false;
            // At most ten direction requests run at once; each result is written into the
            // concurrent dictionary under its route ID.
            await Parallel.ForEachAsync(
                routeIds,
                new ParallelOptions { MaxDegreeOfParallelism = 10 },
                async (routeId, ct) =>
                {
                    try
                    {
                        var directions = await BusTrackerApi.GetDirectionsForRoute(routeId).ConfigureAwait(false);
                        directionsCache[routeId] = directions.Select(d => d.Name).ToList();
                    }
                    catch (Exception ex)
                    {
                        logger?.Log(Microsoft.Extensions.Logging.LogLevel.Warning, ex, "Unable to retrieve directions for route {RouteId}", routeId);
                        // A failed route gets no directions for this call, and the result is not
                        // written to the shared cache.
                        directionsCache[routeId] = [];
                        // Any failing route sets the flag, which blocks the write-through below
                        // for the entire result.
                        directionsFailed = true;
                    }
                }).ConfigureAwait(false);

            // The result is copied into a plain dictionary. When every route succeeded, it is then
            // stored in memory and on disk for six hours.
            directionsByRoute = directionsCache.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)!;

            // Write-through so other replicas don't repeat the fan-out.
            if (!directionsFailed)
                await cachingStore.PutAsync(
                BUSTRACKER_DIRECTIONS_CACHE_KEY,
                directionsByRoute,
                new CachingOptions(CachingDestination.MemoryAndDisk, DateTimeOffset.Now, BusTrackerDirectionsCacheTtl)).ConfigureAwait(false);
        }
        else
        {
            // A cached result is used as is until it expires, so a route added in the meantime
            // gets no directions.
            directionsByRoute = cached;
        }

        foreach (var route in routes)
        {
            var filteredSvcId = route.Key[(route.Key.IndexOf(':') + 1)..];
            // A route missing from the dictionary gets an empty list rather than null.
            if (!directionsByRoute.TryGetValue(filteredSvcId, out var directions))
                directions = null;

            route.Directions.AddRange(directions ?? new List<string>());
        }

        return routes;
    }
}
