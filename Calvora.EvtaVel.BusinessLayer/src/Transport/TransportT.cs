/*
 * Holds two read-only trip request types. One covers a whole service day and filters with
 * transport route filters; the other covers a start-to-end time window and filters with playlist
 * clip route filters. Both keep the given stop identifiers.
 */
using Calvora.EvtaVel.Transport;

namespace Calvora.EvtaVel.BusinessLayer.Transport;

public class ServiceDayTripsRequest {
    public ServiceDayTripsRequest(DateTime serviceDay, IEnumerable<string> stopsIdentifiers, IEnumerable<TransportComponentRouteFilter>? routesFilters = null) {
        ServiceDay = serviceDay;
        StopsIdentifiers = stopsIdentifiers;
        // A null filter argument becomes an empty list, so readers can enumerate RoutesFilters
        // without a null check.
        RoutesFilters = routesFilters ?? new List<TransportComponentRouteFilter>();
    }

    public DateTime ServiceDay { get; }
    public IEnumerable<string> StopsIdentifiers { get; }
    public IEnumerable<TransportComponentRouteFilter> RoutesFilters { get; }
}

public class TripsRequest {
    public TripsRequest(DateTimeOffset start, DateTimeOffset end, IEnumerable<string> stopsIdentifiers, IEnumerable<Playlist.Clips.RouteFilter>? routesFilters = null) {
        Start = start;
        End = end;
        StopsIdentifiers = stopsIdentifiers;
        // A null filter argument becomes the shared empty array, so RoutesFilters is never null.
        RoutesFilters = routesFilters ?? Array.Empty<Playlist.Clips.RouteFilter>();
    }

    public DateTimeOffset Start { get; }
    public DateTimeOffset End { get; }
    public IEnumerable<string> StopsIdentifiers { get; }
    public IEnumerable<Playlist.Clips.RouteFilter> RoutesFilters { get; }
}
