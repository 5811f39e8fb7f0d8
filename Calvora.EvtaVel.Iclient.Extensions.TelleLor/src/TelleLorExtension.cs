/*
 * Connects a client extension to its host. The constructor stores the injected session provider in
 * an assembly-wide static field. GetDependencyInjectionConfiguration names the assemblies to scan
 * and the provider to register. StartAsync returns at once.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.TelleLor
{
    public class TelleLorExtension : IIclientExtension
    {
        private ILogger _logger = null;
        /// <summary>
        /// Because this field is static and internal, other code in this assembly can reach the
        /// provider without injection; each new instance overwrites it, so the last one constructed
        /// wins.
        /// </summary>
        internal static ISessionProvider SessionProvider;


        public TelleLorExtension(ISessionProvider sessionProvider, ILogger logger = null)
        {
            // This may be null, since the parameter defaults to null.
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            // Both this assembly and the one holding TelleLorDataProvider are scanned, so types in
            // either can be discovered.
            return new DependencyInjectionConfiguration()
            {
                AssembliesToScan = new List<Assembly>()
                {
                    GetType().Assembly,
                    typeof(BusinessLayer.Extensions.TelleLor.TelleLorDataProvider).Assembly
                }, Types = new List<DependencyInjectionType>()
                {
                    new DependencyInjectionType()
                    {
                        // Registered under its own concrete type as a singleton, so every consumer
                        // resolving TelleLorDataProvider shares one instance.
                        Type = typeof(BusinessLayer.Extensions.TelleLor.TelleLorDataProvider),
                        AsType = typeof(BusinessLayer.Extensions.TelleLor.TelleLorDataProvider),
                        Lifetime = DependencyInjectionLifetime.SingleInstance
                    },
                }
            };
        }

        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            // Awaiting callers continue immediately, whatever isFirstStartup is.
            return Task.CompletedTask;
        }
    }
}
