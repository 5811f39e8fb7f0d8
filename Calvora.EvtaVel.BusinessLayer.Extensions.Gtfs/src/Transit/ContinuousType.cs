namespace Calvora.EvtaVel.Transit
{
    /// <summary>
    /// Values of continuous_pickup and continuous_drop_off in routes.txt and stop_times.txt; 1 means
    /// no continuous stopping, which is also what an empty field means.
    /// </summary>
    public enum ContinuousType
    {
        Forbidden = 1,
        Unavailable = Forbidden,
    }
}
