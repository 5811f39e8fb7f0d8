/*
 * Finds plugin types, creates one instance of each into the registry kept on IWatchPlugin, and
 * then starts them with shared services. LoadPlugins first scans the assemblies already loaded in
 * the AppDomain, then loads each top-level .dll in the plugins folder, and finally calls
 * StartPlugins. StartPlugins gives every registered plugin the dispatcher, scheduler, server
 * access, player config, HTTP client, player status manager and logger from the constructor, then
 * runs it. Lookups and disposal read the same registry.
 */
using Calvora.EvtaVel.Iwatch.Core.Scheduler;
using Calvora.EvtaVel.Iwatch.Plugins;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Reflection;

namespace Calvora.EvtaVel.Iwatch.Core;

internal class IwatchPluginsManager : IIwatchPluginsManager
{
    private readonly string PluginsFolder;
    private EventsDispatcher _EventDispatcher;
    private IwatchScheduler _IwatchScheduler;
    private IServerAccess _ServerAccess;
    private ILogger logger;
    /// <summary>
    /// Makes a second Dispose call a no-op.
    /// </summary>
    private bool disposedValue;
    private HttpClient _HttpClient;
    private readonly PlayerStatusManager playerStatusManager;

    public IwatchPluginsManager(string pluginsFolder, EventsDispatcher eventDispatcher, IwatchScheduler iwatchScheduler, IServerAccess serverAccess, HttpClient httpClient, PlayerStatusManager playerStatusManager, ILogger logger)
    {
        PluginsFolder = pluginsFolder;
        _EventDispatcher = eventDispatcher;
        _IwatchScheduler = iwatchScheduler;
        _ServerAccess = serverAccess;
        this.logger = logger;
        _HttpClient = httpClient;
        this.playerStatusManager = playerStatusManager;
    }

    public void LoadPlugins(IwatchPlayerConfig playerConfig)
    {
        logger.LogInformation("Loading plugins");
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();

        foreach (Assembly assembly in assemblies)
        {
            try
            {

                // Only public, non-abstract types are taken; a type that fails to load is logged and
                // skipped, and an exception while listing types silently skips that assembly.
                var types = assembly.ExportedTypes
                    .Where(t => typeof(IWatchPlugin).IsAssignableFrom(t) && !t.IsAbstract);

                foreach (Type type in types)
                {
                    try
                    {
                        // For types found in the AppDomain, the source passed on is the
                        // assembly-qualified name, which is used only in the debug log.
                        LoadPlugin(type, type.AssemblyQualifiedName);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to load plugin {Type}", type.AssemblyQualifiedName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // A missing folder is not an error; only plugins from the AppDomain scan are loaded then.
        if (Directory.Exists(PluginsFolder))
        {
            string[] filePaths = Directory.GetFiles(PluginsFolder, "*.dll", SearchOption.TopDirectoryOnly);
            foreach (var filePath in filePaths)
            {
                // Each file handles its own exceptions, so one bad DLL does not stop the files
                // after it.
                LoadPlugin(filePath);
            }
        }

        // Counts everything in the registry after both passes, not just this call's additions.
        logger.LogInformation("{Count} plugins successfully loaded", IWatchPlugin.GetAllPlugins().Count);

        // Runs only after both discovery passes, so every plugin is registered before any is
        // initialized.
        StartPlugins(playerConfig);

    }

    protected void LoadPlugin(string path)
    {
        try
        {
            logger.LogDebug("Loading plugins from {0}", path);
            Assembly asm = Assembly.LoadFrom(path);

            LoadPlugin(asm, path);
        }
        catch (BadImageFormatException ex)
        {
            // A .dll that is not a managed assembly throws BadImageFormatException and is logged
            // only at information level. Other failures are logged as errors.
            logger.LogInformation(ex, "Failed to load plugins from {Path}", path);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to load plugins from {Path}", path);
        }
    }

    protected void LoadPlugin(Assembly assembly, string source)
    {
        // If any type cannot be loaded, GetTypes throws ReflectionTypeLoadException.
        // LoadPlugin(string) catches it, so the whole assembly is skipped.
        foreach (Type type in assembly.GetTypes())
        {
            // Matches only the simple name of the direct base type. A class derived from another
            // plugin class is not picked up, and the namespace is not checked.
            if (type.BaseType?.Name == nameof(IWatchPlugin))
            {
                LoadPlugin(type, source);
            }
        }
    }

    protected void LoadPlugin(Type type, string source)
    {
        logger.LogDebug("{Name} loaded from {Source}", type.Name, source);
        // Needs a public parameterless constructor; a throw here abandons the remaining types of
        // an assembly loaded from the plugins folder.
        IWatchPlugin.RegisterPlugin(Activator.CreateInstance(type) as IWatchPlugin);
    }

    protected void StartPlugins(IwatchPlayerConfig playerConfig)
    {
        foreach (var plugin in IWatchPlugin.GetAllPlugins())
        {
            try
            {
                // Run is reached only if Initialize succeeds. A throw from either is logged, and
                // the next plugin still starts.
                plugin.Initialize(_EventDispatcher, _IwatchScheduler, _ServerAccess, playerConfig, _HttpClient, playerStatusManager, logger);
                plugin.Run();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to run plugin {PluginName} because an exception occured", plugin.PluginName);
            }
        }
    }

    public IWatchPlugin GetPlugin(string name)
    {
        // Uses ordinal, case-sensitive equality and returns the first match, or null if there is
        // none.
        return IWatchPlugin.GetAllPlugins().FirstOrDefault(p => p.PluginName == name);
    }

    public IWatchPlugin GetPlugin(Type type)
    {
        // Compares the exact runtime type, so asking for a base class does not return its
        // subclasses.
        return IWatchPlugin.GetAllPlugins().FirstOrDefault(p => p.GetType() == type);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            // Plugins are disposed only on the disposing path, which Dispose() always takes.
            if (disposing)
            {
                foreach (var plugin in IWatchPlugin.GetAllPlugins())
                {
                    plugin.Dispose();
                }
            }
            // The flag is set even when disposing is false, so a later call will not dispose the
            // plugins.
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
