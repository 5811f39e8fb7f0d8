using System;

namespace Calvora.EvtaVel.Iclient.Common;

/// <summary>
/// The player's live connection to the server.
/// </summary>
public interface IConnectionManager
{
    ConnectionState ConnectionState { get; }

    event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;
}
