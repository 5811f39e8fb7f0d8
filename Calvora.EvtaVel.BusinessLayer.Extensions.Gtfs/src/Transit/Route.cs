namespace Calvora.EvtaVel.Transit
{
    /// <summary>
    /// A route as the transit service lists it (Schedule/GetRoutesForDataProviders).
    /// </summary>
    public class Route
    {
        public string RouteId { get; set; }
        public string LongName { get; set; }
    }
}
