namespace Calvora.EvtaVel.Data.Transport
{
    /// <summary>
    /// How transport data was gathered.
    /// </summary>
    public enum DataGatheringType
    {
        Schedule
    }
}
