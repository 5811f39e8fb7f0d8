namespace Calvora.EvtaVel.Transit
{
    /// <summary>
    /// A stop as the transit service lists it (Schedule/GetStopsForDataProviders).
    /// </summary>
    public class Stop
    {
        public string StopId { get; set; }
        public string Name { get; set; }
    }
}
