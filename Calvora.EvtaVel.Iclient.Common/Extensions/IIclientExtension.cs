using System.Threading.Tasks;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Iclient.Extensions;

/// <summary>
/// A player plug-in, loaded from the extensions folder. Its type needs a constructor taking the
/// session provider and the logger.
/// </summary>
public interface IIclientExtension
{
    /// <summary>
    /// The assemblies and types the plug-in adds to the player's container.
    /// </summary>
    DependencyInjectionConfiguration GetDependencyInjectionConfiguration();

    /// <summary>
    /// Called once the player's data is loaded; isFirstStartup when it was just fetched from the
    /// server.
    /// </summary>
    Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false);
}
