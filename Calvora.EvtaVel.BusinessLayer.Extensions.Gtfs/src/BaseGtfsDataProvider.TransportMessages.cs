/*
 * Picks which configured transport messages apply to a clip and adds them to the GTFS transport
 * data. LoadData fetches the GTFS managers and the clip's valid routes and trips once. It then
 * walks every message collection and keeps active messages that have content and at least one
 * valid date. Each message's targets are resolved directly and through its display groups, then
 * matched against the clip before AddMessageToData is called. The collected messages are finally
 * sorted by date.
 */
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using System.Collections.Concurrent;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

/// <summary>
/// Base class for handling transit data based on the GTFS format.
/// </summary>
/// <typeparam name="TransportDataType">The type of transport data.</typeparam>
/// <typeparam name="TripDataType">The type of trip data.</typeparam>
/// <typeparam name="RouteDataType">The type of route data.</typeparam>
/// <typeparam name="ServiceDisruptionType">The type of service disruption data.</typeparam>
/// <typeparam name="MessageDataType">The type of message data.</typeparam>
public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType> : BaseTransportDataProvider<TransportDataType>
    where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
    where TripDataType : GtfsTripData, new()
    where RouteDataType : GtfsRouteData<TripDataType>, new()
    where ServiceDisruptionType : GtfsServiceDisruption, new()
    where MessageDataType : GtfsTransportMessage, new()
{
    /// <summary>
    /// Asynchronously loads the main data related to GTFS transport.
    /// </summary>
    /// <param name="mainData">The main transport data instance.</param>
    /// <param name="clip">The transport clip data.</param>
    public async Task LoadData(TransportDataType? mainData, TransportClip clip)
    {
        // With null data nothing is loaded and no sorting happens.
        if (mainData != null)
        {
            // The time is read once, so every message's dates are checked against the same
            // instant.
            var now = CurrentTime.DateTime;
            // Managers, routes and trips are fetched once before the loops and shared by every
            // message.
            var managers = await GetGtfsManagers().ConfigureAwait(false);
            var routes = await GetValidRoutesForClip(clip).ConfigureAwait(false);
            var trips = await GetValidTripsForClip(clip).ConfigureAwait(false);
            var collections = Configuration.TransportMessageCollections.Select(c => c.TransportMessageCollection);
            foreach (var collection in collections)
            {
                foreach (var message in collection.Messages)
                {
                    if (message.Active && message.Content.Any())
                    {
                        // An empty result means the message has no date valid at now, so it is
                        // skipped.
                        var msgDates = message.GetValidDates(now);
                        if (msgDates.Any())
                        {
                            // Group targets hold ids that are converted to long so they can be
                            // compared with group Id.
                            var groupIds = message.Targets.Where(t => t.Type == TransportMessageItemTargetType.Group).Select(t => Convert.ToInt64(t.Value)).ToHashSet();
                            // Groups are gathered from all display-group collections of the
                            // current collection.
                            var groups = collection.DisplayGroupCollections.SelectMany(c => c.TransportMessageDisplayGroupCollection.Groups).Where(g => groupIds.Contains(g.Id)).ToList();
                            // Union joins the message's own stop targets with its groups' stop
                            // targets and removes duplicates.
                            var targetStops = message.Targets.Where(t => t.Type == TransportMessageItemTargetType.Stop).Select(t => t.Value).Union(groups.SelectMany(g => g.Targets).Where(t => t.Type == TransportMessageItemTargetType.Stop).Select(t => t.Value)).ToHashSet();
                            // Only the clip's stop filters that appear in the targets are kept, in
                            // the filter order.
                            var validStops = clip.StopsFilters.Where(f => targetStops.Contains(f)).ToList();
                            var targetRoutes = message.Targets.Where(t => t.Type == TransportMessageItemTargetType.Route).Select(t => t.Value).Union(groups.SelectMany(g => g.Targets).Where(t => t.Type == TransportMessageItemTargetType.Route).Select(t => t.Value)).ToHashSet();
                            var validRoutes = routes.Where(l => targetRoutes.Contains(l)).ToList();
                            var targetTrips = message.Targets.Where(t => t.Type == TransportMessageItemTargetType.All).Select(t => t.Value).Union(groups.SelectMany(g => g.Targets).Where(t => t.Type == TransportMessageItemTargetType.All).Select(t => t.Value)).ToHashSet();
                            // Trips are matched against the values of All-type targets from the
                            // message and its groups.
                            var validTrips = trips.Where(t => targetTrips.Contains(t)).ToList();
                            // For example, a message targets stop A and one of its groups targets
                            // route 5. If the clip filters only stop B but its routes include 5,
                            // validRoutes is [5] and the message is added.
                            if (message.Targets.Any(t => t.Type == TransportMessageItemTargetType.All) || validStops.Any() || validRoutes.Any())
                            {
                                AddMessageToData(mainData, message, validStops, validRoutes, msgDates, managers, validTrips);
                            }
                        }
                    }
                }
            }

            // Sorting runs after all messages are added. OrderBy is stable, so equal dates keep
            // their insertion order.
            mainData.Messages = mainData.Messages.OrderBy(m => m.Date).ToList();
        }
    }
}
