/*
 * Plugs a data provider into the host's dependency injection by returning settings that scan two
 * assemblies and register one shared provider instance. It also keeps the session provider passed
 * to the constructor in a static field that code elsewhere in this assembly can read. Startup does
 * no work.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System.Reflection;

namespace Calvora.EvtaVel.Iclient.Extensions.TeltaTia
{
    public class TeltaTiaExtension : IIclientExtension
    {
        private ILogger? _logger;
        /// <summary>
        /// Shared by all instances. Each construction overwrites it, so the most recently built
        /// extension's provider wins, and it stays null until the first instance is built.
        /// </summary>
        internal static ISessionProvider SessionProvider = null!;

        public TeltaTiaExtension(ISessionProvider sessionProvider, ILogger? logger = null)
        {
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        /// <summary>
        /// Builds a fresh configuration on every call, scanning this assembly and the one that
        /// holds TeltaTiaDataProvider.
        /// </summary>
        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            return new DependencyInjectionConfiguration
            {
                AssembliesToScan = new List<Assembly>
                {
                    GetType().Assembly,
                    typeof(TeltaTiaDataProvider).Assembly
                },
                Types = new List<DependencyInjectionType>
                {
                    new DependencyInjectionType
                    {
                        // Registered as its own concrete type, so consumers must request
                        // TeltaTiaDataProvider itself; Singleton shares one instance.
                        Type = typeof(TeltaTiaDataProvider),
                        AsType = typeof(TeltaTiaDataProvider),
                        Lifetime = DependencyInjectionLifetime.SingleInstance
                    }
                }
            };
        }

        /// <summary>
        /// Completes at once without doing any startup work, whatever isFirstStartup is.
        /// </summary>
        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            return Task.CompletedTask;
        }
    }
}
