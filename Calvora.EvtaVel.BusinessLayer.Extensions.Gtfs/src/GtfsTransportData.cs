/*
 * Binds the GTFS transport data base to the GTFS route, trip, disruption and message types,
 * forwarding the clip to it.
 */
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public class GtfsTransportData
    : BaseGtfsTransportData<GtfsRouteData<GtfsTripData>, GtfsTripData, GtfsServiceDisruption, GtfsTransportMessage>
{
    public GtfsTransportData(TransportClip clip)
        : base(clip)
    {
    }
}
