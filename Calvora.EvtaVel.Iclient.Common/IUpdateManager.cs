using System.Threading.Tasks;
using Calvora.Common;

namespace Calvora.EvtaVel.Iclient.Common;

/// <summary>
/// Collects the entity updates the server announces and applies them to the local data.
/// </summary>
public interface IUpdateManager
{
    /// <summary>
    /// Queues the update; with runUpdate the queue is processed right away.
    /// </summary>
    void Add(SimpleEntityUpdate entityUpdate, bool runUpdate = true);

    /// <summary>
    /// Processes the queued updates.
    /// </summary>
    Task RunAsync();
}
