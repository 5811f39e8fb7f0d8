using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Hastus
{
    /// <summary>
    /// One row of the TIS data file: a trip passing at a stop.
    /// </summary>
    public class HastusTrip
    {
        [Name("trip_id")]
        public string TripIdentifier { get; set; }

        [Name("service_id")]
        public string ServiceId { get; set; }

        [Name("route_number")]
        public string RouteNumber { get; set; }

        [Name("route_destination")]
        public string RouteDestination { get; set; }

        [Name("stop_number")]
        public string StopNumber { get; set; }

        [Name("stop_platform")]
        public string StopPlatform { get; set; }

        /// <summary>
        /// The platform used at night, when the stop has one.
        /// </summary>
        [Name("alternative_stop_platform")]
        public string AlternativeStopPlatform { get; set; }

        /// <summary>
        /// Time of day on the service day, "HH:mm:ss"; may pass 24:00 for trips after midnight.
        /// </summary>
        [Name("time")]
        [TypeConverter(typeof(GtfsTimeConverter))]
        public TimeSpan? Time { get; set; }

        /// <summary>
        /// 1 for the last trip of the day, else 0.
        /// </summary>
        [Name("last_trip_of_the_day")]
        public int LastTripOfTheDay { get; set; }
    }

    public class HastusTripOccurence
    {
        public HastusTrip Trip { get; set; }
        public DateTime DateTime { get; set; }
    }
}
