/*
 * Vehicle position relative to a stop, using GTFS Realtime codes 0 to 2.
 */
using Calvora.Common.Serialization;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    [JsonConverter(typeof(IntEnumConverter))]
    public enum VehicleStopStatus
    {
        IncomingAt = 0,
        StoppedAt = 1,
        InTransitTo = 2,
    }
}
