/*
 * Specializes the GTFS transport data to hold CtaTransportMessage items so alerts keep their
 * CTA-specific fields; it adds nothing beyond the base constructor.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker
{
    public class CtaTransportData : BaseGtfsTransportData<GtfsRouteData<GtfsTripData>, GtfsTripData, GtfsServiceDisruption, CtaTransportMessage>
    {
        public CtaTransportData(TransportClip clip) : base(clip)
        {
        }
    }
}
