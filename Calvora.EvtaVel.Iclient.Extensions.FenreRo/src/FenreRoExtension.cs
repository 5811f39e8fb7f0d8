/*
 * Registers the FenreRo data provider with the host's dependency injection as one shared instance
 * and keeps the session provider in a static field; startup does nothing.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.FenreRo;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.FenreRo;

public class FenreRoExtension : IIclientExtension
{
    private ILogger _logger;
    /// <summary>
    /// Static, so each construction overwrites the value shared by every instance, and the field
    /// holds the last session provider passed in.
    /// </summary>
    internal static ISessionProvider SessionProvider;

    public FenreRoExtension(
        ISessionProvider sessionProvider,
        ILogger logger = null)
    {
        _logger = logger;
        SessionProvider = sessionProvider;
    }

    public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        => new DependencyInjectionConfiguration()
        {
            AssembliesToScan = new List<Assembly>()
            {
                GetType().Assembly,
                typeof(FenreRoDataProvider).Assembly
            },
            Types = new List<DependencyInjectionType>()
            {
                new DependencyInjectionType()
                {
                    // Registered under its own concrete type with SingleInstance lifetime, so
                    // every resolution yields the same object.
                    Type = typeof(FenreRoDataProvider),
                    AsType = typeof(FenreRoDataProvider),
                    Lifetime = DependencyInjectionLifetime.SingleInstance
                }
            }
        };

    /// <summary>
    /// Returns an already completed task, so startup ends at once whatever the player or
    /// first-startup flag.
    /// </summary>
    public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        => Task.CompletedTask;
}
