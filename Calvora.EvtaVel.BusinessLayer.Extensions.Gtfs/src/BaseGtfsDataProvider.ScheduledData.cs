/*
 * Builds the scheduled transport data for one clip from GTFS sources, with realtime feed entities
 * passed into each source's session. For each GTFS manager it opens a session and fetches the
 * trips for the clip's stops and routes within a time window. It then filters those trips stop by
 * stop and rewrites their text fields through any configured regexes. Each accepted trip becomes a
 * trip item inside a route entry: either one entry per trip, capped per stop by NextTripsCount, or
 * entries merged by a route and/or headsign key. Every manager adds to the same returned object,
 * and each session is disposed before the next manager's session starts.
 */
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Transport;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TransitRealtime;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType>
        : BaseTransportDataProvider<TransportDataType>
        where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
        where TripDataType : GtfsTripData, new()
        where RouteDataType : GtfsRouteData<TripDataType>, new()
        where ServiceDisruptionType : GtfsServiceDisruption, new()
        where MessageDataType : GtfsTransportMessage, new()
    {
        /// <summary>
        /// Returns a TransportDataType built from the clip. When no GTFS managers are available,
        /// the object is returned without any routes being added. liveData is only handed to each
        /// session and is not read directly here.
        /// </summary>
        public async Task<TransportDataType> GenerateScheduledData(TransportClip transportClip, List<FeedEntity> liveData)
        {
            var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);

            // This needs TransportDataType to have a public constructor that takes the
            // TransportClip. The instance is created before the manager check, so even the early
            // return gives an object.
            var toReturn = Activator.CreateInstance(typeof(TransportDataType), transportClip) as TransportDataType;

            if (!gtfsManagers.Any())
            {
                logger.Log(LogLevel.Warning, "Could not generate scheduled data because the required files are not available");
                return toReturn;
            }

            // A null or empty pattern leaves its regex object null, which disables that override.
            // The patterns are compiled once and reused for every trip of every manager.
            var routeLongNameRegexObj = string.IsNullOrEmpty(routeLongNameRegex) ? null : new Regex(routeLongNameRegex);
            var routeDescRegexObj = string.IsNullOrEmpty(routeDescRegex) ? null : new Regex(routeDescRegex);
            var tripHeadsignRegexObj = string.IsNullOrEmpty(tripHeadsignRegex) ? null : new Regex(tripHeadsignRegex);
            var tripShortNameRegexObj = string.IsNullOrEmpty(tripShortNameRegex) ? null : new Regex(tripShortNameRegex);
            var stopHeadsignRegexObj = string.IsNullOrEmpty(stopHeadsignRegex) ? null : new Regex(stopHeadsignRegex);
            var stopLabelRegexObj = string.IsNullOrEmpty(stopLabelRegex) ? null : new Regex(stopLabelRegex);

            foreach (var gtfsManager in gtfsManagers)
            {
                // The session is disposed at the end of this manager's iteration, before the next
                // manager's session starts.
                using var session = gtfsManager.StartSession(liveData, applyRtDelayToArrivalAndDeparture, strictTripIdMatching);

                // The clock is read once per manager, so the window and every minute offset in
                // this iteration share the same reference instant.
                var currentTime = CurrentTime;

                var fromDateTime = currentTime;
                // Example: at 10:00 with MinutesBeforeNextTrips 60 and nextStopTimeBuffer 30,
                // trips are shown up to 11:00 but fetched up to 11:30. The extra half hour serves
                // the later-trip lookup below rather than display.
                var toDateTime = currentTime.AddMinutes(transportClip.MinutesBeforeNextTrips);
                var toDateTimeBuffer = toDateTime.AddMinutes(nextStopTimeBuffer);

                if (delaysBuffer > 0)
                {
                    // This widens the fetch window backwards so recently departed or delayed trips
                    // are still fetched. With delaysBuffer 5 at 10:00, the query starts at 09:55.
                    // The shift is overwritten when ConsiderTime is set.
                    fromDateTime = fromDateTime.Subtract(TimeSpan.FromMinutes(delaysBuffer));
                }

                var clipGroupBy = (TransportClipGroupByFlags)transportClip.GroupBy;

                var routesRoutesClipHasNoRouteFilter = false;
                var ignoreTimes = false;

                // ConsiderTime replaces the window with the whole calendar day and sets
                // ignoreTimes. That lets trips outside the minute window through the gate below,
                // so their routes are still created, but a trip is attached only if it passes the
                // showTrip checks.
                if (clipGroupBy.HasFlag(TransportClipGroupByFlags.ConsiderTime))
                {
                    // This is midnight at the start of currentTime's day, expressed in
                    // currentTime's own offset.
                    fromDateTime = currentTime.Subtract(currentTime.TimeOfDay);

                    //if we are in a timezone thats after utc, end of the day is later than the current time. but we want all trips of the day, so just add 1 day
                    toDateTime = new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(currentTime.Date.AddDays(1), TimeZone), TimeSpan.Zero);
                    // The buffer is reapplied after the end-of-day bound, so the later-trip lookup
                    // can still reach past midnight.
                    toDateTimeBuffer = toDateTime.AddMinutes(nextStopTimeBuffer);
                    ignoreTimes = true;
                }

                // When there is exactly one agency, it is the fallback for routes with no
                // AgencyId. With zero or several agencies, such routes get a null agency id and
                // name.
                var agency = gtfsManager.Agencies.Count() == 1 ? gtfsManager.Agencies.First() : null;

                // A single query covers every stop and route filter. The per-stop loop below then
                // splits the result by StopId.
                var trips = session.GetTrips(new TripsRequest(fromDateTime, toDateTimeBuffer, transportClip.StopsFilters, transportClip.RoutesFilters), departureDateBuffer);
                Dictionary<(string, string), RouteDataType> routesAlreadyGrouped = null;
                Dictionary<(string, string), int> groupCounters = null;

                // A stop id listed twice in StopsFilters is processed twice, so its trips are
                // added again.
                foreach (var stopId in transportClip.StopsFilters)
                {
                    // Without GroupByHeadsign, both dictionaries start empty for each stop, so
                    // grouping and the NextTripsCount cap apply per stop. With it, they are
                    // created once per manager, and entries with the same key merge across stops,
                    // keeping the number, label and platform of the first stop.
                    if (routesAlreadyGrouped == null || !clipGroupBy.HasFlag(TransportClipGroupByFlags.GroupByHeadsign))
                    {
                        routesAlreadyGrouped = new Dictionary<(string, string), RouteDataType>();
                    }

                    if (groupCounters == null || !clipGroupBy.HasFlag(TransportClipGroupByFlags.GroupByHeadsign))
                    {
                        groupCounters = new Dictionary<(string, string), int>();
                    }

                    foreach (var trip in trips.Where(x => x.StopTime.StopId == stopId))
                    {
                        // A null PickupType counts as a regular pickup. Any positive value drops
                        // the trip for this stop.
                        if (trip.StopTime.PickupType != null && trip.StopTime.PickupType > 0)
                        {
                            // Does not stop at this stop
                            continue;
                        }


                        if (assumeLastStopNoPickup && trip.StopSequence == trip.TripLastStopSequence)
                        {
                            //alguns operadores nam definem corretamente se a paragem eh pickup ou nao, pelo que se for a ultima paragem 
                            //podemos assumir que nunca sera pickup (em condicoes normais nunca existe um trip que so termine aqui sem continuar)
                            continue;
                        }

                        // These are minutes relative to the snapshot, and negative values are
                        // already past. They stay fractional until the int casts in tripItem
                        // truncate them, so 2.9 becomes 2 and -0.5 becomes 0.
                        var arrivalTime = (trip.ArrivalTime - currentTime).TotalMinutes;
                        var departureTime = (trip.DepartureTime - currentTime).TotalMinutes;

                        //we ignore if its not cancelled and not live (so we ignore historical/ended trips) - if we keep them then we need to have the max time before departure option of the gtfs. for gtfs realtime, maybe thats not necessary
                        var showTrip = true;

                        // Example with MinutesBeforeNextTrips 60 and delaysBuffer 5: a departure
                        // in 61 minutes, or one 6 minutes ago, is hidden, while one 3 minutes ago
                        // stays eligible. With delaysBuffer 0, every past departure is hidden.
                        if (departureTime > transportClip.MinutesBeforeNextTrips || departureTime < -delaysBuffer)
                        {
                            showTrip = false;
                        }

                        // As a result, a past departure within delaysBuffer is kept only for trips
                        // flagged neither live nor possibly live.
                        if (departureTime < 0 && (trip.IsLive || trip.MightBeLive)) //not ended yet
                        {
                            showTrip = false;
                        }

                        if (!transportClip.ShowCancelledTrips && trip.IsCancelled)
                        {
                            showTrip = false;
                        }

                        if (!transportClip.ShowSkippedTrips && trip.IsSkipped)
                        {
                            showTrip = false;
                        }

                        // With ignoreTimes, a trip enters even when showTrip is false. It can then
                        // create its route entry and use up a NextTripsCount slot, but the trip
                        // item is attached only when showTrip is true.
                        if (showTrip || ignoreTimes)
                        {
                            if (roundArrivalDepartureToOneMinute)
                            {
                                // Any value whose integer part is 0, from just above -1 to just
                                // below 1, becomes 1. For example, 0.4 or -0.5 shows as 1 minute
                                // instead of 0.
                                arrivalTime = (int)arrivalTime == 0 ? 1 : arrivalTime;
                                departureTime = (int)departureTime == 0 ? 1 : departureTime;
                            }

                            // The stop-level headsign wins when its first value is non-empty;
                            // otherwise the trip headsign is used. This choice feeds Destination,
                            // the route entry's headsign and the grouping key, while Headsign
                            // always takes the trip headsign.
                            var headsign = !string.IsNullOrEmpty(trip.StopTime.StopHeadsign.FirstOrDefault().Value) ? trip.StopTime.StopHeadsign : trip.Trip.TripHeadsign;

                            var route = gtfsManager.GetRoute(trip.Trip.RouteId);

                            // This must run before tripItem is built, because it sets
                            // trip.LastTripOfSchedule, which tripItem copies. It is true when no
                            // fetched trip of the same route at this stop departs later, or when
                            // the earliest-departing one arrives at least nextStopTimeBuffer minutes
                            // later. With a 30-minute buffer, a next arrival 45 minutes later
                            // gives true.
                            if (nextStopTimeBuffer > 0)
                            {
                                //check if there is more trips today after this trip
                                var lastTripOfSchedule = trips.Where(x => x.StopTime.StopId == trip.StopTime.StopId && x.Trip.RouteId == trip.Trip.RouteId && x.DepartureTime > trip.DepartureTime).OrderBy(x => x.DepartureTime).FirstOrDefault();

                                trip.LastTripOfSchedule = lastTripOfSchedule == null || (lastTripOfSchedule.ArrivalTime - trip.ArrivalTime).TotalSeconds >= nextStopTimeBuffer * 60;
                            }

                            Dictionary<(string, string), string> overrides = null;

                            // The overrides dictionary exists only when at least one regex is
                            // configured; otherwise it stays null, and so does
                            // overridesTranslationsByField.
                            if (routeLongNameRegexObj != null || routeDescRegexObj != null || tripHeadsignRegexObj != null || tripShortNameRegexObj != null || stopHeadsignRegexObj != null || stopLabelRegexObj != null)
                            {
                                overrides = new Dictionary<(string, string), string>();
                            }

                            // This tuple is passed by ref through every regex and override helper
                            // below, so each call sees the state left by the previous one.
                            var overridesState = (overrideValue: (string)null, overrides, overridesTranslationsByField: (IReadOnlyDictionary<string, List<TranslationValue>>)null);

                            // All six regex passes must run before the grouping below, which turns
                            // the collected overrides into per-field lists.
                            ApplyRegexToTranslations(routeLongNameRegexObj, route?.RouteLongName, ref overridesState);
                            ApplyRegexToTranslations(routeDescRegexObj, route?.RouteDesc, ref overridesState);
                            ApplyRegexToTranslations(tripHeadsignRegexObj, trip.Trip.TripHeadsign, ref overridesState);
                            ApplyRegexToTranslations(tripShortNameRegexObj, trip.Trip.TripShortName, ref overridesState);
                            ApplyRegexToTranslations(stopHeadsignRegexObj, trip.StopTime.StopHeadsign, ref overridesState);
                            ApplyRegexToTranslations(stopLabelRegexObj, gtfsManager.GetStopLabel(stopId), ref overridesState);


                            // Keys are pairs grouped by their first part, with the second part
                            // becoming LanguageCode. For example, entries (X, en) and (X, pt)
                            // become X mapped to two TranslationValue items, with language codes
                            // en and pt.
                            var overridesTranslationsByField = overrides?.GroupBy(x => x.Key.Item1).ToDictionary(x => x.Key, x => x.Select(y => new TranslationValue { LanguageCode = y.Key.Item2, Value = y.Value }).ToList());
                            overridesState.overridesTranslationsByField = overridesTranslationsByField;

                            // The feed language is passed to each GetValueAndOverride call
                            // together with the GtfsTripData property name.
                            var language = gtfsManager.Language;

                            // Each text field pairs a single value, taken from the first
                            // translation, with a translation list, and both go through the
                            // override helpers. Destination and Headsign get an empty-string
                            // default, the others null. For the vehicle, a missing position gives
                            // zeros and missing ids give empty strings. A timestamp of 0 gives
                            // DateTime.MinValue; otherwise the Unix seconds are converted into
                            // TimeZone. The reported status is used only when the vehicle's stop
                            // id or current sequence matches this stop; otherwise it reads
                            // InTransitTo. Enums are mapped by their integer values.
                            var tripItem = new TripDataType()
                            {
                                IsLive = trip.IsLive,
                                Id = trip.Trip.TripId,
                                ArrivalDateTime = trip.ArrivalTime.DateTime,
                                ScheduledArrivalDateTime = trip.ScheduledArrivalTime.DateTime,
                                DepartureDateTime = trip.DepartureTime.DateTime,
                                ScheduledDepartureDateTime = trip.ScheduledDepartureTime.DateTime,
                                TimeToArrive = (int)arrivalTime,
                                TimeToDepart = (int)departureTime,
                                Destination = GetValueAndOverride(nameof(GtfsTripData.Destination), language, headsign?.FirstOrDefault().Value, "", ref overridesState),
                                DestinationTranslations = GetTranslationsAndOverride(nameof(GtfsTripData.Destination), headsign, ref overridesState),
                                Headsign = GetValueAndOverride(nameof(GtfsTripData.Headsign), language, trip.Trip.TripHeadsign?.FirstOrDefault().Value, "", ref overridesState),
                                HeadsignTranslations = GetTranslationsAndOverride(nameof(GtfsTripData.Headsign), trip.Trip.TripHeadsign, ref overridesState),
                                NextStopName = trip.NextStopName,
                                NextStopCode = trip.NextStopCode,
                                IsCancelled = trip.IsCancelled,
                                IsSkipped = trip.IsSkipped,
                                IsDuplicated = trip.IsDuplicate,
                                DepartureDelay = trip.DepartureDelay,
                                ArrivalDelay = trip.ArrivalDelay,
                                Frequency = trip.Frequency,
                                WheelchairAccessible = GetTripAcessibility(trip),
                                BikesAllowed = trip.Trip.BikesAllowed ?? 0,
                                DirectionId = trip.Trip.DirectionId != null ? (int?)trip.Trip.DirectionId : null,
                                TripShortName = GetValueAndOverride(nameof(GtfsTripData.TripShortName), language, trip.Trip.TripShortName?.FirstOrDefault().Value, null, ref overridesState),
                                TripShortNameTranslations = GetTranslationsAndOverride(nameof(GtfsTripData.TripShortName), trip.Trip.TripShortName, ref overridesState),
                                RouteLabel = GetValueAndOverride(nameof(GtfsTripData.RouteLabel), language, route?.RouteLongName.FirstOrDefault().Value, null, ref overridesState),
                                RouteLabelTranslations = GetTranslationsAndOverride(nameof(GtfsTripData.RouteLabel), route?.RouteLongName, ref overridesState),
                                RouteShortName = GetValueAndOverride(nameof(GtfsTripData.RouteShortName), language, route?.RouteShortName.FirstOrDefault().Value, null, ref overridesState),
                                RouteShortNameTranslations = GetTranslationsAndOverride(nameof(GtfsTripData.RouteShortName), route?.RouteShortName, ref overridesState),
                                LastTripOfSchedule = trip.LastTripOfSchedule,
                                Platform = GetValueAndOverride(nameof(GtfsTripData.Platform), language, gtfsManager.GetStopPlatform(stopId)?.FirstOrDefault().Value, null, ref overridesState),
                                PlatformTranslations = GetTranslationsAndOverride(nameof(GtfsTripData.Platform), gtfsManager.GetStopPlatform(stopId), ref overridesState),
                                StopSequence = trip.StopSequence,
                                Vehicle = trip.Vehicle != null ? new GtfsVehicle()
                                {
                                    Latitude = trip.Vehicle.Position?.Latitude ?? 0,
                                    Longitude = trip.Vehicle.Position?.Longitude ?? 0,
                                    Bearing = trip.Vehicle.Position?.Bearing ?? 0,
                                    Odometer = trip.Vehicle.Position?.Odometer ?? 0,
                                    Speed = trip.Vehicle.Position?.Speed ?? 0,
                                    Id = trip.Vehicle.Vehicle?.Id ?? "",
                                    Label = trip.Vehicle.Vehicle?.Label ?? "",
                                    LicencePlate = trip.Vehicle.Vehicle?.LicensePlate ?? "",
                                    Timestamp = trip.Vehicle.Timestamp <= 0 ? DateTime.MinValue : TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeSeconds((long)trip.Vehicle.Timestamp), TimeZone).DateTime,
                                    CongestionLevel = (CongestionLevel)(int)trip.Vehicle.congestion_level,
                                    OccupancyStatus = (OccupancyStatus)(int)trip.Vehicle.occupancy_status,
                                    Status = trip.Vehicle.StopId == stopId
                                        || trip.Vehicle.CurrentStopSequence == trip.StopTime.StopSequence
                                        ? (VehicleStopStatus)(int)trip.Vehicle.CurrentStatus : VehicleStopStatus.InTransitTo,
                                    WheelchairAccessible = (WheelchairAccessible)(int)(trip.Vehicle.Vehicle?.wheelchair_accessible ?? VehicleDescriptor.WheelchairAccessible.NO_VALUE)
                                } : null
                            };

                            (string, string) key = (null, null);

                            // GroupByRoute takes precedence, keying on route id plus headsign.
                            // Without either flag, the key stays (null, null), so every trip at
                            // the stop shares one counter.
                            if (clipGroupBy.HasFlag(TransportClipGroupByFlags.GroupByRoute))
                            {
                                key = (trip.Trip.RouteId, headsign.FirstOrDefault().Value);
                                // Once set, this flag stays true for the rest of this manager's
                                // loop. Because the group flags are fixed for the clip, it is set
                                // before its first use whenever a group flag is present.
                                routesRoutesClipHasNoRouteFilter = true;
                            }
                            else if (clipGroupBy.HasFlag(TransportClipGroupByFlags.GroupByHeadsign))
                            {
                                key = (null, headsign.FirstOrDefault().Value);
                                routesRoutesClipHasNoRouteFilter = true;
                            }

                            int groupCounter = 0;

                            // In grouping mode this always enters, with no NextTripsCount cap
                            // here. In ungrouped mode, a missing key leaves groupCounter at 0, so
                            // each stop allows up to NextTripsCount entries. With a count of 3,
                            // the first three trips each create an entry, and the fourth finds 3
                            // and is skipped.
                            if (routesRoutesClipHasNoRouteFilter || !groupCounters.TryGetValue(key, out groupCounter) || groupCounter < transportClip.NextTripsCount)
                            {
                                RouteDataType route2 = null;

                                // Ungrouped mode creates a new route entry for every accepted
                                // trip. Grouped mode reuses the entry stored for the key and
                                // creates one only for the first trip with that key.
                                if (!routesRoutesClipHasNoRouteFilter || !routesAlreadyGrouped.TryGetValue(key, out route2))
                                {
                                    // The incremented value is stored back only in ungrouped mode;
                                    // in grouped mode it is discarded.
                                    groupCounter++;

                                    // The agency comes from the route's AgencyId when present,
                                    // otherwise from the single-agency fallback. The stop number,
                                    // label and platform are those of the stop that created the
                                    // entry.
                                    route2 = new RouteDataType()
                                    {
                                        Id = trip.Trip.RouteId,
                                        RouteLabel = route?.RouteLongName?.FirstOrDefault().Value,
                                        RouteLabelTranslations = route?.RouteLongName?.ToList() ?? new List<TranslationValue>(),
                                        RouteDescription = route?.RouteDesc?.FirstOrDefault().Value,
                                        RouteDescriptionTranslations = route?.RouteDesc?.ToList() ?? new List<TranslationValue>(),
                                        RouteShortName = route?.RouteShortName.FirstOrDefault().Value,
                                        RouteShortNameTranslations = route?.RouteShortName?.ToList() ?? new List<TranslationValue>(),
                                        AgencyId = route?.AgencyId ?? agency?.AgencyId,
                                        AgencyName = route?.AgencyId == null ? agency?.AgencyName.FirstOrDefault().Value : gtfsManager.GetAgency(route.AgencyId)?.AgencyName.FirstOrDefault().Value,
                                        AgencyNameTranslations = route?.AgencyId == null ? agency?.AgencyName.ToList() ?? new List<TranslationValue>() : gtfsManager.GetAgency(route.AgencyId)?.AgencyName.ToList() ?? new List<TranslationValue>(),
                                        StopNumber = stopId,
                                        SortOrder = route?.RouteSortOrder ?? 0,
                                        StopLabel = gtfsManager.GetStopLabel(stopId)?.FirstOrDefault().Value,
                                        StopLabelTranslations = gtfsManager.GetStopLabel(stopId)?.ToList() ?? new List<TranslationValue>(),
                                        Platform = gtfsManager.GetStopPlatform(stopId)?.FirstOrDefault().Value,
                                        PlatformTranslations = gtfsManager.GetStopPlatform(stopId)?.ToList() ?? new List<TranslationValue>(),
                                        Headsign = headsign.FirstOrDefault().Value,
                                        HeadsignTranslations = headsign?.ToList() ?? new List<TranslationValue>()
                                    };

                                    // Colors get a leading hash, so FF0000 becomes #FF0000. A null
                                    // or empty value leaves the property unset.
                                    if (!string.IsNullOrEmpty(route.RouteColor))
                                    {
                                        route2.RouteColor = "#" + route.RouteColor;
                                    }

                                    if (!string.IsNullOrEmpty(route.RouteTextColor))
                                    {
                                        route2.RouteTextColor = "#" + route.RouteTextColor;
                                    }

                                    if (routesRoutesClipHasNoRouteFilter)
                                    {
                                        // Add cannot meet a duplicate here, because TryGetValue
                                        // has just failed for this key.
                                        routesAlreadyGrouped.Add(key, route2);
                                    }
                                    else
                                    {
                                        groupCounters[key] = groupCounter;
                                    }

                                    // Each entry is appended to the result once, when it is
                                    // created; reused grouped entries are not appended again.
                                    toReturn.Routes.Add(route2);
                                }

                                // Under ignoreTimes, a trip that failed the checks still created
                                // or reused its entry above but is not attached, so an entry can
                                // hold no trips.
                                if (showTrip)
                                {
                                    route2.Trips.Add(tripItem);
                                }
                            }
                        }
                    }
                }
            }

            // Routes from all managers sit in one list, in the order the managers, stops and trips
            // were processed.
            return toReturn;
        }
    }
}
