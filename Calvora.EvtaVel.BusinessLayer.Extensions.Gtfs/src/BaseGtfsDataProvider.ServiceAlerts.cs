/*
 * Turns GTFS-realtime service alerts into transport messages for a clip. The alert feed is fetched
 * and its entities are appended to the shared currentLiveData list, then every alert entity in
 * that list is considered. Calendars valid at CurrentTime supply the route and trip ids the clip
 * can see, narrowed to trips serving the clip's stops unless showAllServiceAlerts is set. An alert
 * becomes a message when it is active now and at least one informed-entity selector fits that
 * scope. Its routes, stops and trips are resolved through the GTFS managers, and matching routes
 * in data get HasAlert set.
 */
using TransitRealtime;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.Data.Transport;
using Microsoft.Extensions.Logging;
using Calvora.EvtaVel.Transit;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs
{
    public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType> : BaseTransportDataProvider<TransportDataType>
        where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
        where TripDataType : GtfsTripData, new()
        where RouteDataType : GtfsRouteData<TripDataType>, new()
        where ServiceDisruptionType : GtfsServiceDisruption,  new()
        where MessageDataType : GtfsTransportMessage, new()
    {
		/// <summary>
		/// Results land in data.Messages and in HasAlert flags on data.Routes. Nothing is cleared
		/// first, so a second call on the same data appends the same messages again.
		/// </summary>
		protected async Task GetTransportDataServiceAlerts(TransportDataType data, Calvora.EvtaVel.Playlist.Clips.TransportClip transportClip, List<FeedEntity> liveData)
        {
            var alertFeedMessage = await GetFeedMessageAsync(GetBaseLiveDataServiceAlertsRequest, transportClip).ConfigureAwait(false);

            // A null feed is not an early exit: alerts already held in currentLiveData are still
            // processed below.
            if (alertFeedMessage != null)
            {
                currentLiveData.AddRange(alertFeedMessage.Entities);
            }

            var alerts = currentLiveData.Where(f => f.Alert != null).Select(a => a.Alert);

            // With no alerts, the GTFS managers are never loaded and data is left untouched.
            if (alerts.Any())
            {
                Dictionary<string, GtfsRoutesEntry> routeDictionary = new();
                HashSet<string> tripIds = new HashSet<string>();
                List<GtfsCalendarEntry> validCalendars = new List<GtfsCalendarEntry>();

                var gtfsManagers = await GetGtfsManagers().ConfigureAwait(false);
                List<string> routesWithAlert = new List<string>();

                foreach (var gtfsManager in gtfsManagers)
                {
                    // Calendars are picked by the clock time of CurrentTime, with its offset
                    // dropped.
                    validCalendars.AddRange(gtfsManager.GetValidCalendarsForDate(CurrentTime.DateTime));
                }

                foreach (var calendar in validCalendars)
                {
                    // Unless showAllServiceAlerts is set, only trips stopping at one of the clip's
                    // StopsFilters count, so alerts for unrelated routes or trips fail the
                    // selector test below.
                    var trips = !showAllServiceAlerts ? calendar.Trips.Values.Where(f => f.Stops.Any(s => transportClip.StopsFilters.Contains(s))) :
                        calendar.Trips.Values;

                    foreach (var trip in trips)
                    {
                        // The first Route seen for an id is kept. The dictionary later answers
                        // both route-id and route-type selectors.
                        if (!routeDictionary.ContainsKey(trip.RouteId))
                        {
                            routeDictionary.Add(trip.RouteId, trip.Route);
                        }

                        if (!tripIds.Contains(trip.TripId))
                        {
                            tripIds.Add(trip.TripId);
                        }
                    }
                }

                foreach (var alert in alerts)
                {
                    DateTimeOffset? validTime = null;

                    // An alert with no active periods counts as always active, and validTime stays
                    // null, so the message Date is null.
                    if (alert.ActivePeriods?.Any() == true)
                    {
                        foreach (var period in alert.ActivePeriods)
                        {
                            var start = DateTimeOffset.FromUnixTimeSeconds((long)period.Start);
                            // An End of 0 means open-ended, and a Start of 0 maps to the Unix
                            // epoch. For example, Start 1000 and End 0 matches any time from 1000
                            // seconds after the epoch on.
                            var end = period.End == 0 ? DateTimeOffset.MaxValue : DateTimeOffset.FromUnixTimeSeconds((long)period.End);

                            // Periods are half-open, so the end instant is excluded. The first
                            // matching period's start becomes the message date.
                            if (CurrentTime >= start && CurrentTime < end)
                            {
                                validTime = start;
                                break;
                            }
                        }

                        if (!validTime.HasValue)
                        {
                            continue;
                        }
                    }

                    bool apply = false;

                    // Within one selector every set field must match, and empty fields act as
                    // wildcards. Across selectors one match is enough. An alert with no informed
                    // entities is never applied.
                    foreach (var selector in alert.InformedEntities)
                    {
                        if ((string.IsNullOrEmpty(selector.AgencyId) || gtfsManagers.Any(g => string.Equals(g.AgencyId, selector.AgencyId, StringComparison.OrdinalIgnoreCase))) &&
                           (string.IsNullOrEmpty(selector.StopId) || transportClip.StopsFilters.Contains(selector.StopId)) &&
                           (string.IsNullOrEmpty(selector.RouteId) || routeDictionary.ContainsKey(selector.RouteId)) &&
                           (!selector.ShouldSerializeRouteType() || (string.IsNullOrEmpty(selector.RouteId) ? routeDictionary.Values.Any(r => r.RouteType == selector.RouteType) : routeDictionary[selector.RouteId].RouteType == selector.RouteType)) &&
                           (selector.Trip?.TripId == null || tripIds.Contains(selector.Trip.TripId)))
                        {
                            apply = true;
                        }
                    }

                    if (apply)
                    {
                        var messageContent = new Dictionary<string, TransportMessageContent>();

                        // Header and description translations are merged per language. For
                        // example, header in en and fr plus description in en yields two contents,
                        // and the fr content has no Text.
                        if (alert.HeaderText is not null)
                        {
                            foreach (var translation in alert.HeaderText.Translations)
                            {
                                if (!messageContent.TryGetValue(translation.Language, out TransportMessageContent content))
                                {
                                    content = new TransportMessageContent
                                    {
                                        LanguageCode = translation.Language,
                                    };
                                    messageContent.Add(translation.Language, content);
                                }

                                content.Title = translation.Text;
                            }
                        }

                        if (alert.DescriptionText is not null)
                        {
                            foreach (var translation in alert.DescriptionText.Translations)
                            {
                                if (!messageContent.TryGetValue(translation.Language, out TransportMessageContent content))
                                {
                                    content = new TransportMessageContent
                                    {
                                        LanguageCode = translation.Language,
                                    };
                                    messageContent.Add(translation.Language, content);
                                }

                                content.Text = translation.Text;
                            }
                        }

                        MessageDataType message = new MessageDataType
                        {
                            Date = validTime.HasValue ? TimeZoneInfo.ConvertTime(validTime.Value, TimeZone).DateTime : (DateTime?)null,
                            Content = messageContent.Values.ToList(),
                            Cause = alert.cause,
                            Effect = alert.effect,
                            SeverityLevel = alert.severity_level,
                            Type = TransportMessageItemType.Urgent.ToString()
                        };

                        foreach (var entity in alert.InformedEntities)
                        {
                            if (!string.IsNullOrEmpty(entity.RouteId))
                            {
                                // Ids the managers cannot resolve return null and are skipped, so
                                // the affected lists can be shorter than InformedEntities.
                                var routeMessageInfo = GetTransportMessageRouteInfo(entity.RouteId, gtfsManagers);

                                if (routeMessageInfo is not null)
                                {
                                    message.AffectedRoutesList.Add(routeMessageInfo);
                                }
                            }

                            if (!string.IsNullOrEmpty(entity.StopId))
                            {
                                var stopMessageInfo = GetTransportMessageStopInfo(entity.StopId, gtfsManagers);

                                if (stopMessageInfo is not null)
                                {
                                    message.AffectedStopsList.Add(stopMessageInfo);
                                }
                            }

                            if (entity.Trip is not null)
                            {
                                if (!string.IsNullOrEmpty(entity.Trip?.TripId))
                                {
                                    var tripMessageInfo = GetTransportMessageTripInfo(entity.Trip.TripId, gtfsManagers);

                                    if (tripMessageInfo is not null)
                                    {
                                        message.AffectedTripsList.Add(tripMessageInfo);
                                    }
                                }
                            }
                        }

                        // Route ids are taken from every informed entity of an applied alert,
                        // including selectors that did not match the clip's scope.
                        routesWithAlert.AddRange(alert.InformedEntities.Where(i => !string.IsNullOrEmpty(i.RouteId)).Select(i => i.RouteId).Distinct());

                        data.Messages.Add(message);
                    }
                }

                foreach (var routeWithAlert in routesWithAlert.Distinct())
                {
                    // Ids are compared ordinally and case-sensitively, unlike the case-insensitive
                    // agency check above.
                    foreach (var route in data.Routes.Where(r => string.Equals(r.Id, routeWithAlert)))
                    {
                        route.HasAlert = true;
                    }
                }
            }
        }
    }
}
