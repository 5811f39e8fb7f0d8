/*
 * Registers two data provider types with a per-session lifetime for dependency injection, and has
 * the assemblies of this class and of GtfsDataProvider scanned. The constructor stores the session
 * provider in a static field that the rest of this assembly can read. Starting the extension does
 * no work.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Iclient.Extensions;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Collections.Generic;
using System.Reflection;
using BusinessLayerGtfsExtension = Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.Gtfs
{
    /// <summary>
    /// GTFS extension
    /// </summary>
    public class GtfsExtension : IIclientExtension, IBaseExtension
    {
        private ILogger _logger;
        /// <summary>
        /// Shared by all instances, so whichever instance was constructed last sets the value every
        /// reader in this assembly sees.
        /// </summary>
        internal static ISessionProvider SessionProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        public GtfsExtension(ISessionProvider sessionProvider, ILogger logger = null)
        {
            // Stays null when the caller omits the logger.
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        /// <inheritdoc />
        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            return new DependencyInjectionConfiguration()
            {
                AssembliesToScan = new List<Assembly>() { GetType().Assembly, typeof(GtfsDataProvider).Assembly },
                Types = new List<DependencyInjectionType>()
                {
                    new DependencyInjectionType() { 
                        // Each provider is registered under its own concrete class, so a consumer
                        // must ask for that class rather than an interface.
                        Type = typeof(GtfsDataProvider), 
                        AsType = typeof(GtfsDataProvider), 
                        Lifetime=  DependencyInjectionLifetime.PerSession 
                    },
                    new DependencyInjectionType() {
                        Type = typeof(EvtaVelTransitTransportDataProvider),
                        AsType = typeof(EvtaVelTransitTransportDataProvider),
                        Lifetime=  DependencyInjectionLifetime.PerSession
                    }
                }
            };
        }

        /// <inheritdoc />
        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            // Returns an already completed task, so awaiting callers continue at once. The player,
            // logger and first-startup flag are ignored.
            return Task.CompletedTask;
        }

    }
}
