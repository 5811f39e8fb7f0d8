/*
 * Types for CytaRex transport data, built on the shared GTFS types. The transport data type fixes
 * the generic route, trip, disruption and message types. Route data adds source, direction and
 * provider, and trip data adds live or scheduled origin, adjustment age and bus type.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex
{
    public class CytaRexTransportData : BaseGtfsTransportData<CytaRexRouteData, CytaRexTripData, CytaRexServiceDisruption, GtfsTransportMessage>
    {
        public CytaRexTransportData(TransportClip clip) : base(clip)
        {
        }
    }

    public class CytaRexRouteData : GtfsRouteData<CytaRexTripData>
    {
        /// <summary>
        /// 1 when built from the live API, 2 when built from the timetable files.
        /// </summary>
        public int Source { get; set; }
        public string Direction { get; set; }
        public string DataProvider { get; set; }
    }

    public class CytaRexTripData : GtfsTripData
    {
        /// <summary>
        /// Live and Scheduled have the same numbers, 1 and 2, as the route's Source values for API
        /// and timetable data.
        /// </summary>
        public TripScheduleType TripScheduleType { get; set; }
        public decimal TripAdjustmentAge { get; set; }
        public string TripBusType { get; set; }
    }

    public class CytaRexServiceDisruption : GtfsServiceDisruption
    {
    }

    public enum TripScheduleType
    {
        Live = 1,
        Scheduled = 2
    }
}
