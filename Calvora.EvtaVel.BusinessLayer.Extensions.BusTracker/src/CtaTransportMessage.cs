/*
 * Extends the GTFS transport message with values copied from a CTA customer alert: its identifier,
 * full description, severity score and colour, event start and end kept as text, and flags.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker
{
    public class CtaTransportMessage : GtfsTransportMessage
    {
        public string AlertId { get; set; }
        public string? FullDescription { get; set; }
        public int SeverityScore { get; set; }
        public string? SeverityColor { get; set; }
        public string? EventStart { get; set; }
        public string? EventEnd { get; set; }
        public bool TBD { get; set; }
        public bool MajorAlert { get; set; }
        public string? Impact { get; set; }
    }
}
