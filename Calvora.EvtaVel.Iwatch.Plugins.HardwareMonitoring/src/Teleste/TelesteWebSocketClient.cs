/*
 * Puts ClientWebSocket behind an interface and a factory, so code that depends on them never
 * constructs the socket itself. The wrapper forwards each member straight to its own socket. A
 * wrapper serves one connection, and a new connection attempt asks the factory for a new client.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.Teleste;

/// <summary>
/// The WebSocket connection the display controller pushes its digital input changes on.
/// </summary>
internal interface ITelesteWebSocketClient : IDisposable
{
    WebSocketState State { get; }
    Task ConnectAsync(Uri uri, CancellationToken cancellationToken);
    Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken);
    /// <summary>
    /// The result gives the byte count, the message type and whether the message ended. One message
    /// may need several receives.
    /// </summary>
    Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken);
    Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken);
}

/// <summary>
/// Gives a new client for each connection attempt, since a WebSocket connects only once.
/// </summary>
internal interface ITelesteWebSocketClientFactory
{
    ITelesteWebSocketClient Create();
}

internal class TelesteWebSocketClientFactory : ITelesteWebSocketClientFactory
{
    /// <summary>
    /// Each call builds a new client with its own unconnected socket.
    /// </summary>
    public ITelesteWebSocketClient Create() => new TelesteWebSocketClient();
}

internal class TelesteWebSocketClient : ITelesteWebSocketClient
{
    private readonly ClientWebSocket socket = new ClientWebSocket();

    /// <summary>
    /// Read from the socket on each access, so it reflects closes and aborts as they happen.
    /// </summary>
    public WebSocketState State => socket.State;

    public Task ConnectAsync(Uri uri, CancellationToken cancellationToken) => socket.ConnectAsync(uri, cancellationToken);

    public Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken)
        => socket.SendAsync(buffer, messageType, endOfMessage, cancellationToken);

    public Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken) => socket.ReceiveAsync(buffer, cancellationToken);

    public Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken)
        => socket.CloseAsync(closeStatus, statusDescription, cancellationToken);

    /// <summary>
    /// Disposing the wrapper disposes its socket, so a used client is not reused.
    /// </summary>
    public void Dispose() => socket.Dispose();
}
