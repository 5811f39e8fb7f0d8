/*
 * Plugs the bus tracker into the host client. The constructor stores the session provider in a
 * static field shared by all instances. The container is told which two assemblies to scan and
 * gets two data providers registered as single instances, and StartAsync completes at once without
 * doing anything.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.BusTracker
{
    public class BusTrackerExtension : IIclientExtension
    {
        private ILogger? _logger;
        /// <summary>
        /// Static, so every construction overwrites the value left by the previous one; it stays
        /// null until the first construction.
        /// </summary>
        internal static ISessionProvider SessionProvider;

        public BusTrackerExtension(
            ISessionProvider sessionProvider,
            ILogger? logger = null)
        {
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            return new DependencyInjectionConfiguration()
            {
                AssembliesToScan = new List<Assembly>()
                {
                    GetType().Assembly,
                    typeof(Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.BusTrackerDataProvider).Assembly
                },
                Types = new List<DependencyInjectionType>()
                {
                    new DependencyInjectionType()
                    {
                        // Type and AsType name the same class, so consumers resolve the concrete
                        // provider; SingleInstance means one shared object per container.
                        Type = typeof(BusinessLayer.Extensions.BusTracker.BusTrackerDataProvider),
                        AsType =  typeof(BusinessLayer.Extensions.BusTracker.BusTrackerDataProvider),
                        Lifetime = DependencyInjectionLifetime.SingleInstance
                    },
                    new DependencyInjectionType()
                    {
                        Type = typeof(BusinessLayer.Extensions.BusTracker.CtaBusTrackerDataProvider),
                        AsType =  typeof(BusinessLayer.Extensions.BusTracker.CtaBusTrackerDataProvider),
                        Lifetime = DependencyInjectionLifetime.SingleInstance
                    }
                }
            };
        }

        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            // The player, logger and first-startup flag are all ignored.
            return  Task.CompletedTask;
        }
    }
}
