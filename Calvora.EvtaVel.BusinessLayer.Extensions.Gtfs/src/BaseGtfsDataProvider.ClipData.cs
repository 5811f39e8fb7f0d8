using System.Globalization;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using ProtoBuf;
using TimeZoneConverter;
using TransitRealtime;
using ZipFile = System.IO.Compression.ZipFile;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType,
    MessageDataType> : BaseTransportDataProvider<TransportDataType>
    where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
    where TripDataType : GtfsTripData, new()
    where RouteDataType : GtfsRouteData<TripDataType>, new()
    where ServiceDisruptionType : GtfsServiceDisruption, new()
    where MessageDataType : GtfsTransportMessage, new()
{
    protected override void SortData(TransportDataType data, TransportClip clip)
    {
        if (data?.Routes != null)
        {
            foreach (var route in data.Routes)
            {
                // Trips are cut to NextTripsCount per route. Route ordering below uses Trip1,
                // which this cut does not change.
                route.Trips = route.Trips.OrderBy(t => t.ArrivalDateTime).Take(clip.NextTripsCount).ToList();
            }

            // Sort values not listed here keep the incoming order. Null keys, such as a missing
            // Trip1, sort first.
            switch ((GtfsDataSortBy)clip.SortBy)
            {
                case GtfsDataSortBy.ArrivalTime:
                    data.Routes = data.Routes.OrderBy(r => r.Trip1?.ArrivalDateTime).ToList();
                    break;
                case GtfsDataSortBy.Key:
                    data.Routes = data.Routes.OrderBy(r => r.Id, new AlphanumComparator()).ToList();
                    break;
                case GtfsDataSortBy.DepartureTime:
                    data.Routes = data.Routes.OrderBy(r => (r.Trip1 as GtfsTripData)?.DepartureDateTime).ToList();
                    break;
                case GtfsDataSortBy.Destination:
                    data.Routes = data.Routes.OrderBy(r => r.Headsign, new AlphanumComparator()).ToList();
                    break;
                case GtfsDataSortBy.FeedSortOrder:
                    data.Routes = data.Routes.OrderBy(r => r.SortOrder).ToList();
                    break;
            }

            // A null or non-positive NextGroupsCount means no limit on the number of routes.
            if ((clip.NextGroupsCount ?? 0) > 0)
            {
                if (data.Routes.Count > (clip.NextGroupsCount ?? 0))
                {
                    data.Routes = data.Routes.Take(clip.NextGroupsCount.Value).ToList();
                }
            }
        }
    }

    private async Task<FeedMessage> DownloadFeedMessage(HttpRequestMessage request)
    {
        try
        {
            using var tokenSource = new CancellationTokenSource();
            // The same token covers both the headers and the body read, so the whole download is
            // limited to 25 seconds.
            tokenSource.CancelAfter(25000);
            // ResponseHeadersRead lets the body stream straight into the protobuf deserializer
            // without buffering.
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, tokenSource.Token).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return Serializer.Deserialize<FeedMessage>(await response.Content.ReadAsStreamAsync(tokenSource.Token).ConfigureAwait(false));
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            // The request is disposed after one use, which is why callers pass a factory and build
            // a fresh request for each send and retry.
            request.Dispose();
        }
    }

#if OTHER_VARIANT // another variant of this method, built on types this tree lacks; not compiled
    private Task<FeedMessage> GetFeedMessageAsync(Func<HttpRequestMessage> getRequest, TransportClip transportClip)
    {
        return Rescue.RetryAsync(async () =>
        {
            // Read on every attempt. The proxy path neither reads nor fills the local cache.
            var allocServices = Environment.GetEnvironmentVariable("ALLOCSERVICES") == "true";
            if (allocServices)
            {
                FeedMessage feedMessage;
                try
                {
                    var url = $"{Environment.GetEnvironmentVariable("ALLOCHOST")}api/tts/getFeedMessage?pbUrl={Uri.EscapeDataString($"{getRequest().RequestUri}")}";
                    var response = await httpClient.GetAsync(url);
                    response.EnsureSuccessStatusCode();

                    await using var stream = await response.Content.ReadAsStreamAsync();
                    feedMessage = Serializer.Deserialize<FeedMessage>(stream);
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(
                        $"Failed to download feed message for transport clip {transportClip.LongCode} ({transportClip.Name}) from url {getRequest().RequestUri}: {e.FullExceptionString()}",
                        e);
                }
                return feedMessage;
            }

            // --- Top-level cache with TTL eviction ---
            var cacheKey = getRequest().RequestUri?.ToString();
            if (!string.IsNullOrEmpty(cacheKey))
            {
                // A hit returns the cached message only while it is younger than the clip's refresh
                // rate less the buffer, so each refresh downloads the feed again.
                if (_feedMessageCache.TryGetValue(cacheKey, out var entry) &&
                    (timeProvider.GetUtcNow() - entry.timeCreated).TotalSeconds < Math.Max(0, transportClip.RefreshRate - RefreshRateBufferSeconds))
                {
                    // A hit keeps timeCreated, so age and eviction measure time since the download.
                    _feedMessageCache[cacheKey] = (entry.Message, entry.timeCreated, entry.size + 1);
                    return entry.Message;
                }
            }

            var result = await DownloadFeedMessage(getRequest()).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(cacheKey))
            {
                // Evict expired entries before inserting a new one
                EvictStaleFeedMessageCacheEntries(persistGtfsRTDataForXSeconds, timeProvider);

                _feedMessageCache[cacheKey] = (result, timeProvider.GetUtcNow(), 1);
            }

            return result;
        },
        100);
    }
#endif

    private static void EvictStaleFeedMessageCacheEntries(int persistGtfsRTDataForXSeconds, TimeProvider timeProvider)
    {
        var now = timeProvider.GetUtcNow();
        // The TTL is the larger of the two limits, e.g. a constant of 30 and a persist setting of
        // 60 give 60 seconds.
        var ttlSeconds = Math.Max(FeedMessageCacheMaxAgeSeconds, persistGtfsRTDataForXSeconds);

        foreach (var entry in _feedMessageCache)
        {
            if ((now - entry.Value.timeCreated).TotalSeconds > ttlSeconds)
            {
                // Removing by key and value pair drops the entry only if it still holds the value
                // that was read, so an entry refreshed by a concurrent hit stays.
                _feedMessageCache.TryRemove(entry);
            }
        }
    }

    protected override async Task<TransportDataType> GetLiveData(TransportClip transportClip, IServiceProvider serviceProvider)
    {
        var tasks = new List<Task<FeedMessage>>();
        // The trip-update feed must stay first, because the code below reads it as data[0].
        // Task.WhenAll returns results in task order.
        tasks.Add(GetFeedMessageAsync(GetBaseLiveDataRequest, transportClip));

        if (!string.IsNullOrEmpty(urlToPbVehiclePositionsFile))
        {
            tasks.Add(GetFeedMessageAsync(GetBaseLiveDataVehiclePositionsRequest, transportClip));
        }

        var data = await Task.WhenAll(tasks).ConfigureAwait(false);

        var tripsUpdate = data[0].Entities.ToList();

        if (data.Length >= 2)
        {
            var vehiclePositionsUpdates = data[1].Entities.ToList();
            foreach (var vehiclePositionsUpdate in vehiclePositionsUpdates)
            {
                // The check looks only at entities that carry a Vehicle, so TripUpdate-only
                // entities never block a position. Because the list grows in this loop, repeated
                // trip ids within the position feed are added once.
                var exists = tripsUpdate.Any(tu => tu.Vehicle != null && tu.Vehicle.Trip != null && tu.Vehicle.Trip.TripId == vehiclePositionsUpdate.Vehicle?.Trip?.TripId);

                if (!exists)
                {
                    tripsUpdate.Add(vehiclePositionsUpdate);
                }
            }
        }

        return await GetData(transportClip, serviceProvider, tripsUpdate).ConfigureAwait(false);
    }

    protected virtual HttpRequestMessage GetBaseLiveDataRequest()
    {
        // Requests HTTP/2 for the feed download.
        return new HttpRequestMessage(HttpMethod.Get, urlToPbFile) { Version = new Version(2, 0) };
    }

    protected virtual HttpRequestMessage GetBaseLiveDataVehiclePositionsRequest()
    {
        // Returns null without a URL. GetLiveData only uses this factory when the URL is set.
        if (string.IsNullOrEmpty(urlToPbVehiclePositionsFile))
        {
            return null;
        }

        return new HttpRequestMessage(HttpMethod.Get, urlToPbVehiclePositionsFile) { Version = new Version(2, 0) };
    }

    protected virtual HttpRequestMessage GetBaseLiveDataServiceAlertsRequest()
    {
        if (string.IsNullOrEmpty(urlToPbServiceAlertsFile))
        {
            return null;
        }

        return new HttpRequestMessage(HttpMethod.Get, urlToPbServiceAlertsFile) { Version = new Version(2, 0) };
    }

    public Task<TransportDataType> GetScheduleDataOnly(TransportClip transportClip, IServiceProvider serviceProvider)
    {
        return GetScheduleData(transportClip, serviceProvider);
    }

    protected override Task<TransportDataType> GetScheduleData(TransportClip transportClip, IServiceProvider serviceProvider)
    {
        return GetData(transportClip, serviceProvider);
    }

#if OTHER_VARIANT // another variant of this method, built on types this tree lacks; not compiled
    private async Task<TransportDataType> GetData(TransportClip transportClip, IServiceProvider serviceProvider, List<FeedEntity> liveData = null)
    {
        var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
        var validRoutes = await GetValidRoutesForClip(transportClip).ConfigureAwait(false);
        var validTrips = await GetValidTripsForClip(transportClip).ConfigureAwait(false);
        // This is the newest TripUpdate timestamp in the feed. Max over a nullable selector skips
        // nulls and yields null for an empty list or all-null values, so CurrentTime is then left
        // unchanged.
        DateTime? lastUpdated = liveData?.Max(l => l.TripUpdate?.Timestamp) is ulong timestamp
            ? DateTimeOffset.FromUnixTimeSeconds((long)timestamp).LocalDateTime
            : null;

        if (lastUpdated != null)
        {
            // Remaining minutes are measured against the feed clock plus the TIME_SHIFTER offset,
            // e.g. "00:02:00" adds two minutes. When the variable is unset, the offset is zero.
            CurrentTime = lastUpdated.Value + TimeSpan.Parse(Environment.GetEnvironmentVariable("TIME_SHIFTER") ?? "00:00:00");
        }

        var data = Activator.CreateInstance<TransportDataType>();
        // One entry is built per timetable route matching the clip across all managers. The
        // placeholder Trip1, marked "not-found", stands for a route with no trip yet.
        data.Routes = gtfsManagers.SelectMany(m => m.GetRoutes(validRoutes.ToArray())
                        .Select(r => new RouteDataType()
                        {
                            Trip1 = new TripDataType()
                            {
                                Id = "not-found",
                                ArrivalDateTime = CurrentTime.Date,
                                ArrivalDateTimeString = "Nenalezené jízdy",
                                DepartureDateTime = CurrentTime.Date,
                                DepartureDateTimeString = "Nenalezené jízdy",
                                RemainingMinutes = 0,
                                RemainingMinutesString = string.Empty,
                            },
                            Description = r.RouteLongName.FirstOrDefault()?.Value,
                            Number = r.RouteShortName.FirstOrDefault()?.Value.FormatToZeroWhenNull() ?? r.RouteId,
                            RouteId = r.RouteId,
                            Operator = r.AgencyId,
                            RouteColor = !string.IsNullOrEmpty(r.RouteColor) ? $"#{r.RouteColor}" : null,
                            RouteTextColor = !string.IsNullOrEmpty(r.RouteTextColor) ? $"#{r.RouteTextColor}" : null,
                        })
                    ).ToList();
        data.Messages = [];
        data.Errors = [];

        var trips = gtfsManagers.SelectMany(m => m.GetTrips(validTrips.ToArray())).ToList();

        // With no trips for the clip, the routes keep their placeholder Trip1 and only outages are
        // added.
        if (!trips.Any())
        {
            await AddServicesOutagesToDataAsync(data, transportClip).ConfigureAwait(false);
            data.Validate();
            return data;
        }

        foreach (var trip in trips)
        {
            // A TripUpdate entity takes precedence. A vehicle position is used only if its
            // timestamp lies within persistGtfsRTDataForXSeconds of CurrentTime, and it is then
            // converted to a trip update.
            var tripUpdate = liveData?.FirstOrDefault(l => l.TripUpdate != null && l.TripUpdate.Trip.TripId == trip.Trip.TripId)?.TripUpdate ??
                             liveData?.FirstOrDefault(l => l.Vehicle?.Trip?.TripId == trip.Trip.TripId && Math.Abs((CurrentTime - DateTimeOffset.FromUnixTimeSeconds((long)l.Vehicle.Timestamp)).TotalSeconds) < persistGtfsRTDataForXSeconds)?.Vehicle?.ToTripUpdate();

            var tripData = new TripDataType();
            tripData.FeedTimestamp = lastUpdated;

            if (tripUpdate != null)
            {
                tripData.GtfsRtUpdated = new GtfsTripTimes(tripUpdate);

                if (tripUpdate.Vehicle != null)
                {
                    tripData.GtfsRtUpdated.Accessible = tripUpdate.Vehicle.wheelchair_accessible ==
                                                        VehicleDescriptor.WheelchairAccessible.WHEELCHAIR_ACCESSIBLE;
                }
            }

            var route = data.Routes.FirstOrDefault(r => r.Id == trip.Trip.RouteId);

            if (route != null)
            {
                // The higher of the vehicle value and the stop boarding value is used.
                tripData.Accessible = GetTripAcessibility(trip) == 1;
                tripData.Gtfs = trip;
                tripData.Id = trip.Trip.TripId;
                tripData.ArrivalDateTime = trip.ArrivalTime.ToZonedDateTime();
                tripData.ArrivalDateTimeString = tripData.ArrivalDateTime.ToShortTimeString();
                tripData.DepartureDateTime = trip.DepartureTime.ToZonedDateTime();
                tripData.DepartureDateTimeString = tripData.DepartureDateTime.ToShortTimeString();
                var remainingMinutes = 0;

                // The live departure replaces the timetable departure only when it is not earlier
                // than CurrentTime less the clip duration, when positive, or else less
                // persistGtfsRTDataForXSeconds. Otherwise the scheduled departure stays and
                // remainingMinutes stays 0 at this point.
                if (tripData.GtfsRtUpdated?.DepartureTime != null && tripData.GtfsRtUpdated?.DepartureTime >= CurrentTime.AddSeconds(transportClip.Duration > 0 ? -transportClip.Duration : -persistGtfsRTDataForXSeconds))
                {
                    tripData.DepartureDateTime = tripData.GtfsRtUpdated.DepartureTime.Value.ToZonedDateTime();
                    tripData.DepartureDateTimeString = tripData.DepartureDateTime.ToShortTimeString();
                    remainingMinutes = (tripData.GtfsRtUpdated.DepartureTime.Value.ToZonedDateTime() - CurrentTime).ToMinutes();
                }

                if (tripData.GtfsRtUpdated?.ArrivalTime != null && tripData.GtfsRtUpdated?.ArrivalTime >= CurrentTime.AddSeconds(transportClip.Duration > 0 ? -transportClip.Duration : -persistGtfsRTDataForXSeconds))
                {
                    tripData.ArrivalDateTime = tripData.GtfsRtUpdated.ArrivalTime.Value.ToZonedDateTime();
                    tripData.ArrivalDateTimeString = tripData.ArrivalDateTime.ToShortTimeString();

                    // Arrival-based minutes replace departure-based ones only when the departure
                    // is already past and the arrival is not, e.g. departure -1 and arrival 2
                    // gives 2.
                    if (remainingMinutes < 0 && (tripData.GtfsRtUpdated.ArrivalTime.Value.ToZonedDateTime() - CurrentTime).ToMinutes() >= 0)
                    {
                        remainingMinutes = (tripData.GtfsRtUpdated.ArrivalTime.Value.ToZonedDateTime() - CurrentTime).ToMinutes();
                    }
                }
                else
                {
                    // Without a usable live arrival, minutes come from the scheduled arrival,
                    // replacing any value taken from the live departure above.
                    remainingMinutes = (trip.ArrivalTime.ToZonedDateTime() - CurrentTime).ToMinutes();
                }

                // The correction is applied before formatting, e.g. 25 minutes with a correction
                // of 2 shows 27.
                remainingMinutes += (transportClip.MinutesCorrection ?? 0);

                // Values below 60, including negatives, show the plain minute count. From 60 to
                // 179 they show whole hours, e.g. 135 gives "2 hod.", and from 180 they show e.g.
                // 200 as "(>3 hod.)".
                if (remainingMinutes < 30)
                {
                    tripData.RemainingMinutesString = remainingMinutes.ToString();
                }
                else if (remainingMinutes < 60)
                {
                    tripData.RemainingMinutesString = remainingMinutes.ToString();
                }
                else if (remainingMinutes < 180)
                {
                    tripData.RemainingMinutesString = $"{Math.Floor((double)remainingMinutes / 60)} hod.";
                }
                else
                {
                    tripData.RemainingMinutesString = $"(>{Math.Floor((double)remainingMinutes / 60)} hod.)";
                }

                tripData.RemainingMinutes = remainingMinutes;

                // Trip1 keeps the earliest-arriving trip seen so far, unless the current Trip1 is
                // marked "not-found", in which case it is always replaced.
                if (route.Trip1 == null || route.Trip1.ArrivalDateTime > tripData.ArrivalDateTime || route.Trip1.Id == "not-found")
                {
                    route.Trip1 = tripData;
                }

                route.Trips.Add(tripData);

                if (tripData.GtfsRtUpdated?.ActualDeparted == true)
                {
                    route.Departed = true;
                    route.DepartedString = $"Již z {trip.Stop.StopName.FirstOrDefault()?.Value}";
                }

                // The feed comes from the first calendar date when present, otherwise from the
                // calendar.
                route.Feed = trip.CalendarDates.FirstOrDefault()?.Feed ?? trip.Calendar.Feed;
                data.GtfsLastUpdate = lastUpdated;

                if (route.Feed != null)
                {
                    route.SortOrder = GetTripSortOrder(transportClip, tripData);
                }
            }
        }

        // Keeps only routes whose Trip1 is set, is not marked "not-found", and is the
        // earliest-arriving entry of the route's own Trips. A Trip1 that was never added to Trips,
        // such as the placeholder built above, fails this test, so its route is dropped.
        data.Routes = data.Routes.Where(r => r.Trip1 != null && r.Trip1.Id != "not-found" &&
                                             r.Trips.OrderBy(t => t.ArrivalDateTime).FirstOrDefault() ==
                                             r.Trip1).ToList();

        await AddServicesOutagesToDataAsync(data, transportClip).ConfigureAwait(false);

        data.Validate();

        return data;
    }
#endif

    /// <summary>
    /// Builds the clip's data from the timetables with the live entities applied, then adds the
    /// feed's service alerts.
    /// </summary>
    private async Task<TransportDataType> GetData(TransportClip transportClip, IServiceProvider serviceProvider, List<FeedEntity> liveData = null)
    {
        var data = await GenerateScheduledData(transportClip, liveData).ConfigureAwait(false);
        await GetTransportDataServiceAlerts(data, transportClip, liveData).ConfigureAwait(false);
        return data;
    }

    public override async Task<BaseTransportData> GetDataForClipAsync(TransportClip clip, IServiceProvider serviceProvider)
    {
        knownStops.AddRange(clip.StopsFilters);
        var data = await base.GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false);

        if (clip.RetrieveMessages)
        {
            await LoadData(data as TransportDataType, clip).ConfigureAwait(false);
            // Outages were built from the messages before the manual ones were added, so they are
            // rebuilt. An override that reads its own feed instead has already run and is not rerun.
            if (((Func<TransportDataType, TransportClip, Task>)AddServicesOutagesToDataAsync).Method.DeclaringType == typeof(BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType>))
            {
                await AddServicesOutagesToDataAsync(data as TransportDataType, clip).ConfigureAwait(false);
            }
        }

        // Applied whether or not manual messages were retrieved.
        ApplyBilingualChanges(data as TransportDataType);

        return data;
    }

#if OTHER_VARIANT // another variant of this method, built on types this tree lacks; not compiled
    protected async Task AddManualMessages(TransportDataType mainData, TransportClip clip)
    {
        var data = mainData;
        var validRoutes = await GetValidRoutesForClip(clip).ConfigureAwait(false);
        var validTrips = await GetValidTripsForClip(clip).ConfigureAwait(false);
        var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
        var validStops = new List<string>();

        var osmState = Environment.GetEnvironmentVariable("APP_ENV") == "Dev" ? "TEST" : "PROD";
        var messagesOsm = await httpClient.GetFromJsonAsync<List<TransportMessageItem>>($"https://messages.example/api/feed/message-item/{osmState}").ConfigureAwait(false);
        var notFoundFiles = new Dictionary<long, string>();

        // An empty StopsFilters widens matching to every stop of every manager.
        if (clip.StopsFilters.Length > 0)
        {
            validStops.AddRange(clip.StopsFilters);
        }
        else
        {
            foreach (var gtfsManager in gtfsManagers)
            {
                validStops.AddRange(gtfsManager.Stops.Select(s => s.StopId));
            }
        }

        var dir = Environment.GetEnvironmentVariable("OSM_PATH") ?? string.Empty;

        foreach (var message in messagesOsm)
        {
            var files = new List<string>();

            // A message counts only if some non-ignored date range covers today and some
            // non-ignored state is STAV_DISP.
            var validDates = message.Dates.Where(d => !d.IsIgnored && d.StartDate <= CurrentTime.Date &&
                                                      d.EndDate >= CurrentTime.Date).ToList();
            var validStates = message.States.Where(s => !s.IsIgnored && s.State == P_HastusState.STAV_DISP)
                .ToList();

            if (validDates.Any() && validStates.Any())
            {
                var routes = message.Routes.Where(r => !r.IsIgnored).Select(r => r.RouteId).ToList();
                var stops = message.Stops.Where(r => !r.IsIgnored).Select(r => r.Stop.Id).ToList();
                var trips = message.Trips.Where(r => !r.IsIgnored).Select(r => r.TripId).ToList();
                var isIncluded = false;

                if (validRoutes.Any(r => routes.Contains(r)))
                {
                    files.AddRange(message.Content.Where(c => c.File != null).Select(c => c.File.RealFileName));
                    isIncluded = true;
                }

                if (clip.RetrieveStops)
                {
                    if (validStops.Any(s => stops.Contains(s)))
                    {
                        isIncluded = true;

                        // Files are collected once per message, even when it matches by route,
                        // stop and trip.
                        if (!files.Any())
                        {
                            files.AddRange(message.Content.Where(c => c.File != null).Select(c => c.File.RealFileName));
                        }
                    }
                }

                if (clip.RetrieveTrips)
                {
                    if (validTrips.Any(s => trips.Contains(s)))
                    {
                        isIncluded = true;

                        if (!files.Any())
                        {
                            files.AddRange(message.Content.Where(c => c.File != null).Select(c => c.File.RealFileName));
                        }
                    }
                }

                if (isIncluded)
                {
                    if (clip.ServiceOutage)
                    {
                        data.Operator = GtfsFeedHelper.SetDetailedOperatorInfoFromConfig(validRoutes, data.Operator);
                    }

                    foreach (var file in files)
                    {
                        var filepath = Path.Combine(dir, file);

                        if (File.Exists(filepath))
                        {
                            // A file found on disk removes any earlier missing entry with its
                            // FileId. The key is 0 when no content item refers to the file.
                            notFoundFiles.Remove(message.Content.FirstOrDefault(c => c.File != null && c.File.RealFileName == file)?.FileId ?? 0,
                                out _);
                            continue;
                        }

                        notFoundFiles.TryAdd(message.Content.FirstOrDefault(c => c.File != null && c.File.RealFileName == file)?.FileId ?? 0, file);
                    }

                    AddMessageToData(data, message, validStops.Where(s => stops.Contains(s)).ToList(), validRoutes.Where(r => routes.Contains(r)).ToList(), validDates, gtfsManagers, validTrips.Where(t => trips.Contains(t)).ToList());
                }

                // These flags depend only on valid dates and states, not on whether the message
                // matched this clip.
                switch (message.MessageType)
                {

                    // Both service and other information set the same OtherInformation flag.
                    case TransportMessageItemType.ServiceInformation when clip.RetrieveServicesInformations:
                    case TransportMessageItemType.OtherInformation when clip.RetrieveOtherTransportInformations:
                        data.OtherInformation = true;
                        break;
                    case TransportMessageItemType.DriverShift when clip.RetrieveDriverShift:
                        data.DriverShift = true;
                        break;
                    case TransportMessageItemType.CustomerService when clip.RetrieveCustomerService:
                        data.CustomerService = true;
                        break;
                }
            }
        }

        // Missing attachments are requested only through the proxy host. Otherwise the list is
        // discarded.
        if (notFoundFiles.Any())
        {
            var allocServices = Environment.GetEnvironmentVariable("ALLOCSERVICES") == "true";

            if (allocServices)
            {
                var response = await httpClient.PostAsJsonAsync(
                    $"{Environment.GetEnvironmentVariable("ALLOCHOST")}api/tts/getMessageAttachments", notFoundFiles).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
            }
        }
    }
#endif

    protected virtual async Task<List<string>> GetValidRoutesForClip(TransportClip clip)
    {
        var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
        var calendars = new List<GtfsCalendarEntry>();

        foreach (var gtfsManager in gtfsManagers)
        {
            calendars.AddRange(gtfsManager.GetValidCalendarsForDate(CurrentTime.DateTime));
        }

        var calendarsWithStops = new HashSet<string>();

        foreach (var gtfsCalendarEntry in calendars)
        {
            // A route is valid when any of its trips in a calendar valid today stops at one of the
            // clip's filtered stops.
            foreach (var pair in gtfsCalendarEntry.Trips.Where(t => t.Value.Stops.Any(s => clip.StopsFilters.Contains(s))))
            {
                if (!calendarsWithStops.Contains(pair.Value.RouteId))
                {
                    calendarsWithStops.Add(pair.Value.RouteId);
                }
            }
        }

        return calendarsWithStops.ToList();
    }

    protected virtual async Task<List<string>> GetValidTripsForClip(TransportClip clip)
    {
        var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
        var calendars = new List<GtfsCalendarEntry>();

        foreach (var gtfsManager in gtfsManagers)
        {
            calendars.AddRange(gtfsManager.GetValidCalendarsForDate(CurrentTime.DateTime));
        }

        var calendarsWithStops = new HashSet<string>();

        foreach (var gtfsCalendarEntry in calendars)
        {
            // Same selection as for routes, but the trip ids are collected.
            foreach (var pair in gtfsCalendarEntry.Trips.Where(t => t.Value.Stops.Any(s => clip.StopsFilters.Contains(s))))
            {
                if (!calendarsWithStops.Contains(pair.Key))
                {
                    calendarsWithStops.Add(pair.Key);
                }
            }
        }

        return calendarsWithStops.ToList();
    }

    protected virtual MessageDataType AddMessageToData(TransportDataType data, TransportMessageItem message, List<string> validStops, List<string> validRoutes, List<TransportMessageItemDate> validDates, List<GtfsManager> gtfsManagers, List<string> validTrips = null)
    {
        var transportMessage = Activator.CreateInstance(typeof(MessageDataType)) as MessageDataType;

        transportMessage.Date = validDates.FirstOrDefault()?.StartDate;
        transportMessage.Type = message.MessageType.ToString();
        transportMessage.TextColor = message.TextColor;
        transportMessage.BackgroundColor = message.BackgroundColor;
        foreach (var route in validRoutes.OrderBy(r => r, new AlphanumComparator()))
        {
            var transportMessageRouteInfo = GetTransportMessageRouteInfo(route, gtfsManagers);
            if (transportMessageRouteInfo != null)
            {
                transportMessage.AffectedRoutesList.Add(transportMessageRouteInfo);
            }
        }

        foreach (var stop in validStops.OrderBy(r => r, new AlphanumComparator()))
        {
            var stopInfo = GetTransportMessageStopInfo(stop, gtfsManagers);
            if (stopInfo != null)
            {
                transportMessage.AffectedStopsList.Add(stopInfo);
            }
        }
        foreach (var trip in (validTrips ?? new List<string>()).OrderBy(r => r, new AlphanumComparator()))
        {
            var tripInfo = GetTransportMessageTripInfo(trip, gtfsManagers);
            if (tripInfo != null)
            {
                transportMessage.AffectedTripsList.Add(tripInfo);
            }
        }

        transportMessage.Content = message.Content.Select(c => new TransportMessageContent()
        {
            LanguageCode = c.LanguageCode,
            Title = c.Title,
            Text = c.Text,
            MediaFilePath = c.File?.RealFileName,
        }).ToList();
        // Each file id is listed once even if several content items share it.
        transportMessage.Files.AddRange(message.Content.Where(m => m.FileId != null).Select(m => (long)m.FileId).Distinct());

        data.Messages.Add(transportMessage);

        // Every displayed route named by the message is flagged as having a message.
        foreach (var routeWithAlert in validRoutes)
        {
            foreach (var route in data.Routes.Where(r => r.Id == routeWithAlert))
            {
                route.HasMessage = true;
            }
        }

        return transportMessage;
    }

    protected virtual TransportMessageRouteInfo GetTransportMessageRouteInfo(string routeId, List<GtfsManager> gtfsManagers)
    {
        foreach (var gtfsManager in gtfsManagers)
        {
            var route = gtfsManager.GetRoute(routeId);
            if (route != null)
            {
                return new TransportMessageRouteInfo()
                {
                    RouteId = routeId,
                    RouteLabel = route.RouteLongName.FirstOrDefault().Value,
                    RouteShortName = route.RouteShortName.FirstOrDefault().Value,
                    RouteDescription = route.RouteDesc.FirstOrDefault().Value,
                    AgencyId = route.AgencyId,
                    RouteColor =  !string.IsNullOrEmpty(route.RouteColor) ? $"#{route.RouteColor}" : null,
                    RouteTextColor = !string.IsNullOrEmpty(route.RouteTextColor) ? $"#{route.RouteTextColor}" : null,
                };
            }
        }

        return null;
    }
    protected virtual TransportMessageStopInfo GetTransportMessageStopInfo(string stopId, List<GtfsManager> gtfsManagers)
    {
        foreach (var gtfsManager in gtfsManagers)
        {
            var stop = gtfsManager.GetStopById(stopId);
            if (stop != null)
            {
                return new TransportMessageStopInfo()
                {
                    StopId = stopId,
                    StopCode = stop.StopCode.FirstOrDefault().Value,
                    StopLabel = stop.StopName.FirstOrDefault().Value,
                    StopPlatform = stop.PlatformCode.FirstOrDefault().Value,
                };
            }
        }

        return null;
    }

    protected virtual TransportMessageTripInfo GetTransportMessageTripInfo(string tripId, List<GtfsManager> gtfsManagers)
    {
        foreach (var gtfsManager in gtfsManagers)
        {
            var trip = gtfsManager.GetTrip(tripId);
            if (trip != null)
            {
                return new TransportMessageTripInfo()
                {
                    TripId = tripId,
                    TripLabel = trip.TripHeadsign.FirstOrDefault().Value,
                    TripShortName = trip.TripShortName.FirstOrDefault().Value,
                };
            }
        }

        return null;
    }

    protected override async Task AddServicesOutagesToDataAsync(TransportDataType data, TransportClip transportClip)
    {
        var transportMessages = data.Messages.Where(m => m.Type == TransportMessageItemType.Urgent.ToString()).ToList();

        // Disruptions are rebuilt from scratch on each call, one per affected route of each
        // ServiceOutage message.
        data.ServiceDisruptions = [];
        foreach (var transportMessage in transportMessages)
        {
            var routes = transportMessage.AffectedRoutesList;

            foreach (var route in routes)
            {
                data.ServiceDisruptions.Add(new ServiceDisruptionType()
                {
                    AffectedRoutes = { route.RouteId },
                });
            }
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Vehicle values map to 0 unknown, 1 accessible and 2 inaccessible. Other values, or no
    /// vehicle, fall back to the trip's own value.
    /// </summary>
    protected virtual int GetTripAcessibility(GtfsTripOccurence trip)
    {
        var acessibility = trip.Trip.WheelchairAccessible ?? 0;

        if (trip.Vehicle?.Vehicle?.wheelchair_accessible != null)
        {
            acessibility = trip.Vehicle?.Vehicle?.wheelchair_accessible switch
            {
                VehicleDescriptor.WheelchairAccessible.UNKNOWN => 0,
                VehicleDescriptor.WheelchairAccessible.WHEELCHAIR_ACCESSIBLE => 1,
                VehicleDescriptor.WheelchairAccessible.WHEELCHAIR_INACCESSIBLE => 2,
                _ => trip.Trip.WheelchairAccessible ?? 0
            };
        }

        var acessibilityByStops = trip.StopTime?.Stop?.WheelchairBoarding ?? 0;

        // The larger code wins, e.g. a vehicle value of 1 with a stop value of 2 returns 2.
        return Math.Max(acessibility, acessibilityByStops);
    }
}
