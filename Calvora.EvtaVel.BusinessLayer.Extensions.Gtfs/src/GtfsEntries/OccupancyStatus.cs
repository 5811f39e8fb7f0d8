/*
 * Passenger occupancy levels using the GTFS Realtime codes 0 to 6, handled in Newtonsoft.Json
 * through IntEnumConverter.
 */
using Calvora.Common.Serialization;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    [JsonConverter(typeof(IntEnumConverter))]
    public enum OccupancyStatus
    {
        Empty = 0,
        ManySeatsAvailable = 1,
        FewSeatsAvailable = 2,
        StandingRoomOnly = 3,
        CrushedStandingRoomOnly = 4,
        Full = 5,
        NotAcceptingPassengers = 6,
    }
}
