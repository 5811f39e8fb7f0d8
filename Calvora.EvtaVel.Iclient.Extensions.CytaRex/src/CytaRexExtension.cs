/*
 * Plugs the CytaRex extension into the Iclient host. The constructor stores the session provider
 * in a static field shared across the assembly. GetDependencyInjectionConfiguration tells the
 * container which assemblies to scan and registers two data providers per session. StartAsync
 * finishes at once without doing any work.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex;
using Calvora.EvtaVel.Iclient.Extensions;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.CytaRex
{
    public class CytaRexExtension : IIclientExtension, IBaseExtension
    {
        private ILogger _logger;
        /// <summary>
        /// Static, so every instance shares one value, and each construction overwrites it with the
        /// most recent provider.
        /// </summary>
        internal static ISessionProvider SessionProvider;

        public CytaRexExtension(ISessionProvider sessionProvider, ILogger logger = null)
        {
            // The logger defaults to null when omitted, so any use of it must allow for null.
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            // Scanning covers this extension's assembly and the assembly that holds
            // CytaRexDataProvider.
            return new DependencyInjectionConfiguration()
            {
                AssembliesToScan = new List<Assembly>() { this.GetType().Assembly, typeof(CytaRexDataProvider).Assembly },
                Types = new List<DependencyInjectionType> {
                    new DependencyInjectionType {
                        // Type and AsType match, so consumers resolve the concrete class itself,
                        // one instance per session.
                        Type = typeof(CytaRexDataProvider),
                        AsType = typeof(CytaRexDataProvider),
                        Lifetime = DependencyInjectionLifetime.PerSession
                    },
                    new DependencyInjectionType
                    {
                        Type = typeof(CytaRexEvtaVelTransitDataProvider),
                        AsType = typeof(CytaRexEvtaVelTransitDataProvider),
                        Lifetime = DependencyInjectionLifetime.PerSession
                    }
                }
            };
        }

        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            // Returns an already-completed task, so awaiting startup finishes immediately and the
            // player, logger and first-startup flag are all ignored.
            return Task.CompletedTask;
        }
    }
}
