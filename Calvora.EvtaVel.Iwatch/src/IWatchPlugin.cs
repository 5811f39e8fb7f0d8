/*
 * Base class for plugins that share a dispatcher, scheduler, server access, HTTP client, player
 * status manager and logger. Initialize hands in these services before Run is used, and it
 * subscribes the plugin to configuration update events so that PlayerConfig is replaced whenever
 * such an event arrives. A static registry holds registered plugins and rejects a second plugin
 * with a name already present.
 */
using Calvora.EvtaVel.Iwatch.Events;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch
{
    public abstract class IWatchPlugin : IDisposable
    {
        protected EventsDispatcher _EventsDispatcher;
        protected IIwatchScheduler _EventsScheduler;
        protected IServerAccess _ServerAccess;
        protected ILogger logger;
        protected HttpClient _HttpClient;

        protected PlayerStatusManager playerStatusManager;
        protected IwatchPlayerConfig PlayerConfig { get; private set; }

        public readonly string PluginName;

        public IWatchPlugin()
        {
            // The name is the concrete subclass's type name, so two instances of one subclass
            // share a name and the registry accepts only the first.
            PluginName = GetType().Name;
        }

        public void Initialize(EventsDispatcher eventDispatcher, 
            IIwatchScheduler eventScheduler, 
            IServerAccess serverAccess,
            IwatchPlayerConfig iwatchPlayerConfig,
            HttpClient httpClient,
            PlayerStatusManager playerStatusManager,
            ILogger logger)
        {
            _EventsDispatcher = eventDispatcher;
            _EventsScheduler = eventScheduler;
            _ServerAccess = serverAccess;
            this.playerStatusManager = playerStatusManager;
            this.logger = logger;
            _HttpClient = httpClient;
            PlayerConfig = iwatchPlayerConfig;
            // The configuration handler is attached only here, so PlayerConfig follows updates
            // only once Initialize has run.
            _AttachBaseEvents();
        }

        public readonly PluginRequirements Requirements;

        public abstract void Dispose();
        public abstract void Run();

        #region static
        static List<IWatchPlugin> Plugins = new List<IWatchPlugin>();

        public static bool CheckPlugin(string name)
        {
            // String equality here is ordinal and case-sensitive, so "Foo" and "foo" count as
            // different plugins.
            return Plugins.Any(p => p.PluginName == name);
        }

        public static void RegisterPlugin(IWatchPlugin plugin)
        {
            if (CheckPlugin(plugin.PluginName))
            {
                throw new InvalidOperationException($"Plugin {plugin.PluginName} already exists");
            }
            Plugins.Add(plugin);
        }

        public static ReadOnlyCollection<IWatchPlugin> GetAllPlugins()
        {
            // The result wraps the live list rather than a copy, so plugins registered later also
            // show through it.
            return Plugins.AsReadOnly();
        }

        #endregion


        private void _AttachBaseEvents()
        {
            _EventsDispatcher.Subscribe(ConfigurationUpdateHandler, UpdateEvent.EventType, ConfigurationUpdateEvent.SubEventType);
        }

        private Task ConfigurationUpdateHandler(IWatchEvent e)
        {
            if (e is ConfigurationUpdateEvent)
            {
                // Events that are not configuration updates are ignored, and a completed task is
                // returned in every case so the dispatcher can await the handler.
                PlayerConfig = (e as ConfigurationUpdateEvent).Configuration;
            }

            return Task.CompletedTask;
        }
    }
}
