namespace Calvora.EvtaVel.Transit
{
    /// <summary>
    /// Values of timepoint in stop_times.txt: 0 approximate times, 1 exact times.
    /// </summary>
    public enum Timepoint
    {
        PassThrough = 0,
        Exact = 1,
    }
}
