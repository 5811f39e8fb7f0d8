/*
 * Starts the iWatch process. It sets up daily-rolling file logging and awaits the token provider's
 * ReadAsync before handing its PlayerId and the provider itself to a new IWatchCore. It then runs
 * the core, marking it watcher-controlled when the /watcher argument is present, and keeps the
 * process alive until it is told to exit. The core is disposed before the Serilog logger is
 * flushed and closed, so messages logged during disposal still reach the file.
 */
using Calvora.EvtaVel.Iwatch.Core;
using Calvora.EvtaVel.Login.LoginProviders;
using Serilog;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch
{
    internal static class Program
    {
        private static async Task Main(string[] args)
        {
            // Relative paths (data, logs, iWatchPlugins) resolve against the install folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            GlobalConfiguration.Initialize("data");

            // The daily upload looks for logs/iWatch_log-*.txt.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(Path.Combine(GlobalConfiguration.LogsPath, "iWatch_log-.txt"), rollingInterval: RollingInterval.Day, fileSizeLimitBytes: 10 * 1024 * 1024, retainedFileCountLimit: 10)
                .CreateLogger();
            // With a null logger the provider writes through the static Log.Logger configured
            // above, and false leaves disposing it to Log.CloseAndFlush.
            var logger = new Serilog.Extensions.Logging.SerilogLoggerProvider(null, false).CreateLogger("Iwatch");

            var tokenProvider = new PlayerIdentityProvider(
                new HttpClient(),
                ConfigurationManager.AppSettings["TokenFile"],
                ConfigurationManager.AppSettings["IdentityServerUrl"],
                "Calvora.Iclient",
                ConfigurationManager.AppSettings["ClientSecret"],
                300,
                logger);
            await tokenProvider.ReadAsync().ConfigureAwait(false);

            var core = new IWatchCore("iWatchPlugins", "data", logger)
            {
                ServerAccessUrl = ConfigurationManager.AppSettings["ApiUrl"],
                ControlledByWatcher = args.Contains("/watcher")
            };
            core.SetPlayerId(tokenProvider.PlayerId);
            core.CreateServerAccess(tokenProvider);

            var exit = new TaskCompletionSource();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => exit.TrySetResult();
            // Setting e.Cancel to true stops Ctrl+C from ending the process at once, so the code
            // after the wait still disposes the core and flushes the log.
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; exit.TrySetResult(); };

            await core.RunAsync().ConfigureAwait(false);
            await exit.Task.ConfigureAwait(false);

            await core.Dispose().ConfigureAwait(false);
            Log.CloseAndFlush();
        }
    }
}
