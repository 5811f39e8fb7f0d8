namespace Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Api
{
    /// <summary>
    /// The API's answer for one stop (format=json): the stop, its platforms and the next trips of
    /// each route serving it.
    /// </summary>
    public class PidApiResponse
    {
        public string StopNo { get; set; }
        public string StopPlatform { get; set; }
        /// <summary>
        /// The platform used at night; null when the stop has none.
        /// </summary>
        public NightStop NightStop { get; set; }
        public List<Route> Routes { get; set; } = new List<Route>();
    }

    public class NightStop
    {
        public string StopPlatform { get; set; }
    }

    public class Route
    {
        public string RouteNo { get; set; }
        public string RouteLabel { get; set; }
        public string Direction { get; set; }
        public List<Trip> Trips { get; set; } = new List<Trip>();
    }

    public class Trip
    {
        public string TripId { get; set; }
        public string TripDestination { get; set; }
        /// <summary>
        /// Minutes from the time of the answer to the trip's arrival.
        /// </summary>
        public double AdjustedScheduleTime { get; set; }
        /// <summary>
        /// Age of the real-time adjustment in minutes, as text; zero or less means the time is
        /// the scheduled one.
        /// </summary>
        public string AdjustmentAge { get; set; }
        public bool LastTrip { get; set; }
        public string BusType { get; set; }
    }
}
