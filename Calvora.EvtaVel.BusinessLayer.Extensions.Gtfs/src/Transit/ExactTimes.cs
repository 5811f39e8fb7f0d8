namespace Calvora.EvtaVel.Transit
{
    /// <summary>
    /// Values of exact_times in frequencies.txt: 1 means trips start exactly on the schedule.
    /// </summary>
    public enum ExactTimes
    {
        Schedule = 1,
    }
}
