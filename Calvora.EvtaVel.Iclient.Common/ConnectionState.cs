namespace Calvora.EvtaVel.Iclient.Common;

public enum ConnectionState
{
    Disconnected,
    Connected,
    /// <summary>
    /// The server connection is opened with the player's access token, so being connected means
    /// being authenticated.
    /// </summary>
    Authenticated = Connected
}
