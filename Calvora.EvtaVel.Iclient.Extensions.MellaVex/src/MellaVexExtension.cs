/*
 * Hooks the MellaVex data provider into the host as an extension. The constructor stores the
 * session provider in a static field that the whole assembly shares.
 * GetDependencyInjectionConfiguration tells the container which assemblies to scan and registers
 * the provider per dependency. StartAsync finishes at once without doing any work.
 */
using System.Reflection;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Extensions;
using Calvora.EvtaVel.BusinessLayer.Extensions.MellaVex;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.MellaVex
{
    public class MellaVexExtension : IIclientExtension
    {
        private ILogger? _logger;

        /// <summary>
        /// This field is static and each construction overwrites it, so internal code sees the
        /// session provider from the most recently built extension. It holds null until a
        /// constructor has run.
        /// </summary>
        internal static ISessionProvider SessionProvider = null!;

        public MellaVexExtension(ISessionProvider sessionProvider, ILogger? logger = null)
        {
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            // The container scans this extension's assembly and the assembly that holds
            // MellaVexDataProvider.
            return new()
            {
                AssembliesToScan =
                [
                    GetType().Assembly,
                    typeof(MellaVexDataProvider).Assembly
                ],
                Types =
                [
                    new()
                    {
                        // Registered as its own concrete type, so consumers must request
                        // MellaVexDataProvider itself. Transient means every resolution gets a new
                        // instance.
                        Type = typeof(MellaVexDataProvider),
                        AsType = typeof(MellaVexDataProvider),
                        Lifetime = DependencyInjectionLifetime.PerDependency
                    }
                ]
            };
        }

        public Task StartAsync(Calvora.EvtaVel.Products.Player.PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            // No data initialization needed at startup
            return Task.CompletedTask;
        }
    }
}
