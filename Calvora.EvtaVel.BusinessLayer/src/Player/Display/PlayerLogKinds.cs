namespace Calvora.EvtaVel.BusinessLayer.Player.Display
{
    /// <summary>
    /// Category stored in PlayerLog.LogCategory.
    /// </summary>
    public enum PlayerLogCategories : byte
    {
        Display = 1
    }

    /// <summary>
    /// Origin stored in PlayerLog.LogSource.
    /// </summary>
    public enum PlayerLogSources : byte
    {
        Server = 1
    }
}
