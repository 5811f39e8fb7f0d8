/*
 * Registers an Amilia schedule data provider with the host's dependency injection and does no work
 * at startup. The DI configuration scans this assembly and the provider's assembly, and registers
 * the provider once per session.
 */
using System.Reflection;
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.Amilia;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Amilia;
public class AmiliaExtension : IIclientExtension
{
    private ILogger? _logger;
    /// <summary>
    /// Static and shared by all instances, so each construction overwrites it and the last one
    /// wins; it stays null until the first instance is built.
    /// </summary>
    internal static ISessionProvider SessionProvider;
    public AmiliaExtension(ISessionProvider sessionProvider, ILogger? logger = null)
    {
        _logger = logger;
        SessionProvider = sessionProvider;
    }

    public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
    {
        return new DependencyInjectionConfiguration
        {
            AssembliesToScan = new List<Assembly> { GetType().Assembly, typeof(AmiliaScheduleDataProvider).Assembly },
            Types = new List<DependencyInjectionType>
            {
                new()
                {
                    // The provider is registered as its own concrete type, not behind an
                    // interface.
                    Type = typeof(AmiliaScheduleDataProvider),
                    AsType = typeof(AmiliaScheduleDataProvider),
                    Lifetime = DependencyInjectionLifetime.PerSession
                }
            }
        };
    }

    public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
    {
        // Returns an already completed task, whatever the value of isFirstStartup.
        return Task.CompletedTask;

    }

}
