using System;

namespace Calvora.EvtaVel.Iclient.Common;

public class ConnectionStateEventArgs : EventArgs
{
    public ConnectionState ConnectionState { get; }

    /// <summary>
    /// Null when the state before the change is not known.
    /// </summary>
    public ConnectionState? PreviousState { get; }

    /// <summary>
    /// When the state changed before this change; null when it never did.
    /// </summary>
    public DateTimeOffset? LastConnectionChange { get; }

    public ConnectionStateEventArgs(ConnectionState connectionState, ConnectionState? previousState = null, DateTimeOffset? lastConnectionChange = null)
    {
        ConnectionState = connectionState;
        PreviousState = previousState;
        LastConnectionChange = lastConnectionChange;
    }
}
