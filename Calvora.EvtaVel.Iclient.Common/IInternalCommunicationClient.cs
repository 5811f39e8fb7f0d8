using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Iclient.Common;

/// <summary>
/// Message channel between the player and the local watch service.
/// </summary>
public interface IInternalCommunicationClient
{
    bool IsConnected { get; }

    Task SendAsync(PlayerInternalCommunicationMessage value, CancellationToken cancellationToken = default);

    /// <summary>
    /// Sends the message and completes when the reply with the same Id arrives.
    /// </summary>
    Task InvokeAsync(PlayerInternalCommunicationMessage value, CancellationToken cancellationToken = default);
}
