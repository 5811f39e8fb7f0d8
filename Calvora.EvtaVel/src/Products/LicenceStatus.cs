namespace Calvora.EvtaVel.Products
{
    /// <summary>
    /// The player's licence state, as the player's licence manager sets it and its displays show it.
    /// </summary>
    public enum LicenceStatus
    {
        Licenced,
        Unlicenced_with_valid_request,
        Unlicenced_with_unknown_request
    }
}
