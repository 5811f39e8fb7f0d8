/*
 * Hooks this extension into the client host: the constructor stores the session provider for
 * assembly-wide use, the dependency injection configuration registers the schedule data provider
 * per session, and startup does nothing.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;


namespace Calvora.EvtaVel.Iclient.Extensions.MelraRa
{
    public class MelraRaExtension : IIclientExtension
    {
        private ILogger _logger;
        /// <summary>
        /// Static and internal, so each new instance overwrites the provider that every reader in
        /// this assembly sees.
        /// </summary>
        internal static ISessionProvider SessionProvider;

        public MelraRaExtension(ISessionProvider sessionProvider, ILogger logger = null)
        {
            // May be null, since the parameter defaults to null.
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
                    typeof(MelraRaScheduleDataProvider).Assembly,
                },
                Types = new List<DependencyInjectionType>()
                {    
                    new DependencyInjectionType()
                    {
                        // Registered as its own concrete type, so consumers must request the class
                        // itself.
                        Type = typeof(MelraRaScheduleDataProvider),
                        AsType = typeof(MelraRaScheduleDataProvider),
                        Lifetime = DependencyInjectionLifetime.PerSession,
                    },
                }
            };
        }

        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
      
            // Returns an already-completed task, so callers awaiting startup continue immediately.
            return Task.CompletedTask;
        }
    }
}
