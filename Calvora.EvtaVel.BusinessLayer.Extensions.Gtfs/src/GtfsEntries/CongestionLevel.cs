/*
 * Vehicle congestion levels using the GTFS Realtime numeric codes 0 to 4, handled in
 * Newtonsoft.Json through IntEnumConverter.
 */
using Calvora.Common.Serialization;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    [JsonConverter(typeof(IntEnumConverter))]
    public enum CongestionLevel
    {
        UnknownCongestionLevel = 0,
        RunningSmoothly = 1,
        StopAndGo = 2,
        Congestion = 3,
        SevereCongestion = 4,
    }
}
