using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.Renravo;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Renravo
{
    /// <summary>
    /// Player extension for Renravo.
    /// </summary>
    public class RenravoExtension : IIclientExtension
    {
        private ILogger _logger;

        #region fields

        /// <summary>
        /// Static, so every new instance overwrites it, and internal code reads whichever session
        /// provider was passed last.
        /// </summary>
        internal static ISessionProvider SessionProvider;

        #endregion fields

        public RenravoExtension(ISessionProvider sessionProvider, ILogger logger = null)
        {
            // The logger defaults to null, so _logger may be null.
            _logger = logger;
            SessionProvider = sessionProvider;
        }

        /// <inheritdoc />
        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration()
        {
            // Scoped lifetime gives each dependency injection scope its own RenravoDataProvider,
            // rather than one shared instance.
            return new DependencyInjectionConfiguration()
            {
                AssembliesToScan = new List<Assembly>()
                {
                    // scan the current assembly...this one.
                    GetType().Assembly,
                    // scan the assembly that contains these types
                    typeof(RenravoDataProvider).Assembly
                },
                Types = new List<DependencyInjectionType>()
                {
                    new DependencyInjectionType()
                    {
                        // the default RenravoDataProvider does not implement interfaces, so the type and asType are the same.
                        Type = typeof(RenravoDataProvider),
                        AsType = typeof(RenravoDataProvider),
                        Lifetime = DependencyInjectionLifetime.PerSession
                    }
                }
            };
        }

        /// <inheritdoc />
        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            // Nothing is awaited here, so the player's startup never waits on this extension, even
            // on first startup.
            return Task.CompletedTask;
        }
    }
}
