/*
 * Starts the client as a desktop app: it reads app settings, sets up logging and a shared HTTP
 * client, then runs the UI loop while a background task does the real work. That task first starts
 * a loopback web server that serves the player's index page, its definition and data scripts, and
 * local or streamed files. It then builds an IclientCore and a ScreenStarter, logs in, and starts
 * the screens, retrying every 15 s until it succeeds or shutdown begins. The static fields hold
 * the state these steps share, and shutdown is driven by the _Exiting flag and by cancelling
 * AppLifeTimeManager's token, which ends the UI loop. With "/login" on the command line, only the
 * login runs, and its result becomes the exit code.
 */
using Avalonia;
using Avalonia.Controls;
using DotNetBrowser;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Core;
using Calvora.EvtaVel.Iclient.DisplayForm;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Login;
using Calvora.EvtaVel.Login.LoginProviders;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Serilog;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Calvora.EvtaVel.Iclient
{
  internal static class Program
  {
    /// <summary>
    /// Set by Start on each attempt and reset to null when it is disposed, so a non-null value
    /// means a live core that shutdown must dispose.
    /// </summary>
    private static IclientCore _IclientCore;
    /// <summary>
    /// Created lazily by GetLoginProvider and shared by ScreenStarter, IclientCore and the login
    /// flow; disposing it and setting it to null makes the next call build a new one.
    /// </summary>
    private static PlayerIdentityProvider _LoginProvider;
    /// <summary>
    /// Set once by OnApplicationExit; the startup retry loop in AppMain checks it so it stops
    /// instead of retrying after shutdown has begun.
    /// </summary>
    private static bool _Exiting = false;
    internal static ILogger _Logger;
    private static ILogger _AnalyticsLogger;
    private static HttpClient httpClient;
    private static ScreenStarter screenStarter;
    private static LoginPage loginPage;
    private static WebApplication webApplication;
    /// <summary>
    /// Defaults to the Extensions folder beside the executable; Main can replace it with the
    /// "/extensionsPath:" argument before any core is built.
    /// </summary>
    private static string extensionsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Extensions");

    /// <summary>
    /// Main passes this to Environment.Exit after the UI loop returns, so whatever path ends the
    /// app must set it before cancelling the app token.
    /// </summary>
    public static int ExitCode { get; set; } = 0;

    [STAThread]
    private static void Main(string[] args)
    {
      // The one HttpClient is shared by the login provider, the version updater and IclientCore;
      // it decompresses responses where the handler allows it and asks for HTTP/2 by default.
      HttpClientHandler textCompressedHandler = new HttpClientHandler();
      if (textCompressedHandler.SupportsAutomaticDecompression)
      {
        textCompressedHandler.AutomaticDecompression = DecompressionMethods.All;
      }
      httpClient = new HttpClient(textCompressedHandler) { DefaultRequestVersion = new Version(2, 0) };
      ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

      // Registers the code-page encodings, which .NET Core does not provide unless this provider
      // is registered.
      Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

      // HeadlessMode has to be read before IsActuallyRunning, because headless mode skips the
      // duplicate-process check.
      if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["HeadlessMode"]))
      {
        IclientGlobalConfiguration.HeadlessMode = bool.Parse(ConfigurationManager.AppSettings["HeadlessMode"]);
      }

      if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["CleanOnStart"]))
      {
        IclientGlobalConfiguration.CleanOnStart = bool.Parse(ConfigurationManager.AppSettings["CleanOnStart"]);
      }

      if (IsActuallyRunning())
      {
        // Exit code 2 means another process with the same name is already running.
        Environment.Exit(2);
      }

      // Sets the working directory to the executable's folder, so the relative "logs", "data",
      // "files" and "iplayer" paths used later resolve there wherever the app was launched from.
      Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

      if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["Debug"]))
      {
        // Read before the logger is built, because this flag picks Debug or Information as the
        // minimum file log level.
        IclientGlobalConfiguration.Debug = bool.Parse(ConfigurationManager.AppSettings["Debug"]);
      }

      string overrideExtenionFolder = args.FirstOrDefault(a => a.StartsWith("/extensionsPath:"));
      if (overrideExtenionFolder != null)
      {
        // Takes the text after the prefix, so "/extensionsPath:ext2" gives "ext2"; only the first
        // matching argument is used.
        extensionsFolder = overrideExtenionFolder.Substring("/extensionsPath:".Length);
      }

      // Serilog writes one file per day, putting the date before the extension. Each file is
      // capped at 10 MiB without rolling to a new file, so events past the cap are dropped until
      // the next day, and 10 files are kept.
      Serilog.Log.Logger = new LoggerConfiguration()
            .WriteTo.File("logs/iClient_log-.txt", IclientGlobalConfiguration.Debug ? Serilog.Events.LogEventLevel.Debug : Serilog.Events.LogEventLevel.Information, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", null, 10 * 1024 * 1024, null, false, false, null, Serilog.RollingInterval.Day, false, 10, null, null, null)
            .CreateLogger();

      _Logger = new Serilog.Extensions.Logging.SerilogLoggerProvider(null, false).CreateLogger("Iclient");

      // A separate Serilog pipeline writes analytics lines as "timestamp,message" with no level,
      // into daily files under logs/analytics, each capped at 1 GiB.
      _AnalyticsLogger = new Serilog.Extensions.Logging.SerilogLoggerProvider(new LoggerConfiguration()
            .WriteTo.File("logs/analytics/.txt", Serilog.Events.LogEventLevel.Debug, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz},{Message:lj}{NewLine}", null, 1024 * 1024 * 1024, null, false, false, null, Serilog.RollingInterval.Day, false, 10, null, null, null)
            .CreateLogger()).CreateLogger("Analytics");

      // Creates the content and data folders before anything reads them; CreateDirectory does
      // nothing if they already exist.
      Directory.CreateDirectory("data");
      Directory.CreateDirectory("files");

      IclientCore.AddDefaultHeadersToHttpClient(httpClient);

      // Ignores the setting unless it is an integer that names a defined LogLevel member.
      if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["MinLogLevelSend"]) && int.TryParse(ConfigurationManager.AppSettings["MinLogLevelSend"], out int level))
      {
        if (Enum.IsDefined(typeof(LogLevel), level))
        {
          Calvora.Common.Logging.Log.MinLevelToSend = (LogLevel)level;
        }
      }

      FontConfigManager.SetFontConfigEnvironmentVariable(_Logger);

      // Start blocks until AppMain returns, which happens when the app token is cancelled, and
      // then the process exits with whatever ExitCode was set.
      BuildAvaloniaApp().Start(AppMain, args);
      Environment.Exit(ExitCode);
    }

    /// <summary>
    /// Runs on the UI thread: it starts the background work and then blocks in app.Run until
    /// AppLifeTimeManager's token is cancelled.
    /// </summary>
    private static void AppMain(Application app, string[] args)
    {
      AppLifeTimeManager.OnExitRequested += OnApplicationExit;

      if (args.Contains("/login"))
      {
        // Login-only mode does not start the web server or a core; success gives exit code 0 and
        // failure gives 1, and cancelling the token ends app.Run.
        Task.Run(async () =>
        {
          bool success = await _Login();
          _LoginProvider?.Dispose();
          _LoginProvider = null;
          ExitCode = success ? 0 : 1;
          AppLifeTimeManager.appCancellationToken.Cancel();
        });
      }
      else
      {

        Task.Run(async () =>
        {
          // Errors in StartWebServer are logged inside it, so startup continues even if the local
          // server did not come up.
          await StartWebServer();

          while (true)
          {
            try
            {
              var definition = await Program.Start();
              if (definition == null)
              {
                // A null definition means the login failed in Start; throwing sends it through the
                // same logging, disposal and 15 s retry as any other startup error.
                throw new InvalidOperationException("Login failed");
              }
              await _IclientCore.StartScreensAsync(definition);
              // Once the screens have started the loop ends; a later failure is not retried here.
              break;
            }
            catch (Exception e)
            {
              if (e is ReflectionTypeLoadException)
              {
                // For type-load failures each loader exception is logged, because the outer
                // exception alone does not say which types failed.
                foreach (var ex in (e as ReflectionTypeLoadException).LoaderExceptions)
                {
                  _Logger.LogCritical(ex, "Failed to load type");
                }
              }
              else
              {
                _Logger.LogCritical(e, "Fatal error while starting iClient");
              }

              if (_IclientCore != null)
              {
                await _IclientCore.DisposeAsync(_Exiting);
              }
              _IclientCore = null;
              // If shutdown has started, the loop stops for good with exit code 1 instead of
              // retrying.
              if (_Exiting)
              {
                _LoginProvider?.Dispose();
                _LoginProvider = null;
                ExitCode = 1;
                AppLifeTimeManager.appCancellationToken.Cancel();
                break;
              }
            }
            // Waits 15 s between attempts; each retry calls Start again, which builds a new
            // ScreenStarter and IclientCore.
            await Task.Delay(15000);
          }
        });
      }

      // Blocks this thread until the token is cancelled, either by the login-only task, the
      // failed-startup path, or OnApplicationExit.
      app.Run(AppLifeTimeManager.appCancellationToken.Token);
    }

    /// <summary>
    /// Hosts an HTTP/1 server on a port the OS picks on the loopback interface; after start its
    /// real address is stored as LocalServerBaseUrl, which the index page uses to build every local
    /// URL.
    /// </summary>
    internal static async Task StartWebServer()
    {
      string streamingUrl;
      try
      {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel((context, serverOptions) =>
        {
          // Port 0 makes the OS choose a free port, so the address is only known after StartAsync.
          serverOptions.Listen(IPAddress.Loopback, 0, listenOptions =>
          {
            listenOptions.Protocols = HttpProtocols.Http1;
          });
          // Disable the default Server header to prevent server identification
          serverOptions.AddServerHeader = false;
        });

        webApplication = builder.Build();

        // Add middleware to prevent caching
        webApplication.Use(async (context, next) =>
        {
          context.Response.Headers.Append("Cache-Control", "no-store");
          await next(context);
        });

        // Captured by the local files function; an empty value turns off streaming redirects.
        streamingUrl = ConfigurationManager.AppSettings["StreamingUrl"];


        webApplication.MapGet("/files/{*path}", async context => await files(context, "files"));
        // Font requests look in files/fonts and never fall back to the streaming server.
        webApplication.MapGet("/fonts/{*path}", async context => await files(context, "fonts", "fonts", false));

        webApplication.MapGet("/index/{dipslayId}", async context =>
        {
          try
          {
            // The id is read from the path instead of the route value, so "/index/42" gives 42; a
            // non-numeric id throws and returns 500.
            long displayId = long.Parse(context.Request.Path.Value.Substring("/index/".Length));
            var screen = screenStarter.Get(displayId);
            context.Response.ContentType = "text/html; charset=utf-8";

            string content = IplayerIndexCreator.Get(
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/iplayer/iplayer.js",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/iplayer/iplayerConfig.js",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/iplayer/connection.js",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/definition/{screen.DisplayId}",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/data/{screen.DisplayId}",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/iplayer/styles",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/iplayer/js",
                $"{IclientGlobalConfiguration.LocalServerBaseUrl}/iplayer/images",
                ConfigurationManager.AppSettings["ApiUrl"],
                screen.SendProofOfPlay,
                screen.PlayerId,
                screen.DisplayId);

            await context.Response.WriteAsync(content, Encoding.UTF8);
          }
          catch (Exception ex)
          {
            _Logger.LogCritical(ex, "Failed to get index page for display {displayId}", context.Request.Path);
            context.Response.StatusCode = 500;
            await context.Response.WriteAsync("An unknown error has occured");
          }
        });

        webApplication.MapGet("/definition/{dipslayId}", async (CancellationToken token, HttpContext context) =>
        {
          try
          {
            // Polls every 100 ms until the core is ready; the token ends the wait if the client
            // disconnects.
            while (!IclientCore.Ready)
            {
              token.ThrowIfCancellationRequested();
              await Task.Delay(100);
            }

            long displayId = long.Parse(context.Request.Path.Value.Substring("/definition/".Length));
            var screen = screenStarter.Get(displayId);
            context.Response.ContentType = "text/javascript; charset=utf-8";

            IplayerDefinition definition = await screenStarter.DefinitionProvider.GetPlayerDefinitionAsync(
                screen.DisplayId, IclientCore.FilePath);

            // The response is a script that assigns the JSON to a global variable, so the page can
            // load it with a script tag.
            await context.Response.WriteAsync("var _localAdapter_playerDefinition = ", Encoding.UTF8);
            using var writer = new StreamWriter(context.Response.BodyWriter.AsStream(false), Encoding.UTF8);
            definition.SerializeToJsonStream(writer);

          }
          catch (Exception ex)
          {
            // Returns without logging when the request was cancelled, since a disconnected client
            // is not an error.
            if (token.IsCancellationRequested) { return; }
            _Logger.LogCritical(ex, "Failed to get definition for display {displayId}", context.Request.Path);
            context.Response.StatusCode = 500;
            await context.Response.WriteAsync("An unknown error has occured");
          }
        });

        webApplication.MapGet("/data/{dipslayId}", async (CancellationToken token, HttpContext context) =>
        {
          try
          {
            while (!IclientCore.Ready)
            {
              token.ThrowIfCancellationRequested();
              await Task.Delay(100);
            }

            long displayId = long.Parse(context.Request.Path.Value.Substring("/data/".Length));
            var screen = screenStarter.Get(displayId);
            context.Response.ContentType = "text/javascript; charset=utf-8";

            // Same as the definition endpoint, but it serves player data into
            // _localAdapter_playerData.
            var definition = await screenStarter.DefinitionProvider.GetPlayerDataAsync(screen.DisplayId, false, IclientCore.FilePath);

            await context.Response.WriteAsync("var _localAdapter_playerData = ", Encoding.UTF8);
            using var writer = new StreamWriter(context.Response.BodyWriter.AsStream(false), Encoding.UTF8);
            definition.SerializeToJsonStream(writer);
          }
          catch (Exception ex)
          {
            if (token.IsCancellationRequested) { return; }
            _Logger.LogCritical(ex, "Failed to get data for display {displayId}", context.Request.Path);
            context.Response.StatusCode = 500;
            await context.Response.WriteAsync("An unknown error has occured");
          }
        });

        string currentDir = Directory.GetCurrentDirectory();
        // Serves the player's own scripts, styles and images from the iplayer folder under
        // /iplayer.
        webApplication.UseStaticFiles(new StaticFileOptions()
        {
          FileProvider = new PhysicalFileProvider(Path.Combine(currentDir, "iplayer")),
          RequestPath = "/iplayer"
        });

        // Target of the local-file redirects from /files and /fonts; unknown file types are served
        // too, so any content type in the folder can be downloaded.
        webApplication.UseStaticFiles(new StaticFileOptions()
        {
          FileProvider = new PhysicalFileProvider(Path.Combine(currentDir, "files")),
          RequestPath = "/localfiles",
          ServeUnknownFileTypes = true
        });

        await webApplication.StartAsync();

        IclientGlobalConfiguration.LocalServerBaseUrl = webApplication.Urls.First();
      }
      catch (Exception ex)
      {
        _Logger.LogError(ex, "Failed to start web server");
      }

      // Redirects a request under /files or /fonts to a local copy if one exists, else to the
      // streaming server, else returns 404. For example "/files/a/b.mp4" gives file "a/b.mp4" and
      // redirects to "/localfiles/a/b.mp4" when files/a/b.mp4 exists.
      async Task files(HttpContext context, string prefix, string subDir = "", bool allowStreaming = true)
      {
        // Any "nostreaming" query key turns off the streaming fallback for this request.
        if (context.Request.Query.Any(q => q.Key == "nostreaming"))
        {
          allowStreaming = false;
        }

        string file = context.Request.Path.Value.Substring(("/" + prefix + "/").Length);
        if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "files", subDir, file)))
        {
          context.Response.StatusCode = 302;
          context.Response.Headers.Add(new KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>("Location", "/localfiles/" + (subDir.Length > 0 ? subDir + "/" : "") + file.TrimStart('/')));
        }
        else if (!string.IsNullOrEmpty(streamingUrl) & allowStreaming)
        {
          _Logger.Log(LogLevel.Information, "Streaming file {Filed}", file);
          context.Response.StatusCode = 302;
          // Adds the player id to the query: with no query it becomes "?fpid=ID", and "?a=1"
          // becomes "?a=1&fpid=ID".
          string query = $"{(string.IsNullOrEmpty(context.Request.QueryString.ToString()) ? "?" : context.Request.QueryString.ToString() + "&")}fpid={IclientCore.PlayerId}";
          context.Response.Headers.Add(new KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>("Location",
              streamingUrl.TrimEnd('/') + "/" + file.TrimStart('/') + query));
        }
        else
        {
          context.Response.StatusCode = 404;
          await context.Response.WriteAsync("File not found");
        }
      }
    }

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace();

    /// <summary>
    /// Logging errors are swallowed so the process still exits with code 1, even when the logger
    /// cannot be used.
    /// </summary>
    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      try
      {
        _Logger.LogCritical(e.ExceptionObject as Exception, "Unhandled exception");
      }
      catch (Exception)
      {

      }
      Environment.Exit(1);
    }

    private static void OnApplicationExit(object sender, EventArgs e)
    {
      // Starts shutdown with the current ExitCode; the task is not awaited, so this handler
      // returns at the first await.
      OnApplicationExit(ExitCode);
    }

    /// <summary>
    /// Without a core, only the app loop is ended. Otherwise disposal of the login page and core is
    /// bounded to 30 s before the web server is disposed and the app loop ends.
    /// </summary>
    private static async Task OnApplicationExit(int exitCode)
    {
      // Set before anything else so the startup loop in AppMain stops retrying while the core is
      // being disposed.
      _Exiting = true;
      if (_IclientCore != null)
      {
        _Logger.LogInformation("Exiting");
        using CancellationTokenSource tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var waitTask = Task.Delay(TimeSpan.FromSeconds(30), tokenSource.Token);

        try
        {
          await Task.WhenAny(Task.Run(async () =>
          {
            if (loginPage != null)
            {
              await loginPage?.DisposeAsync();
            }

            await _IclientCore?.DisposeAsync(true);
          }), waitTask);
        }
        catch (Exception)
        {
        }

        // If disposal finished first, the 30 s delay is still pending, so it is cancelled and the
        // exit counts as graceful; if the delay finished, disposal timed out.
        if (!waitTask.IsCompleted && !waitTask.IsCanceled && !waitTask.IsFaulted)
        {
          tokenSource.Cancel();
          _Logger.LogInformation("iClient exited gracefully");
        }
        else
        {
          _Logger.LogWarning("iClient did not exit gracefully within the timeout, forcing exit");
        }
        ExitCode = exitCode;

        // The web server is disposed only after the core, so open player pages keep their
        // endpoints while the core shuts down.
        await webApplication.DisposeAsync();
        AppLifeTimeManager.appCancellationToken.Cancel();
      }
      else
      {
        ExitCode = exitCode;
        AppLifeTimeManager.appCancellationToken.Cancel();
      }
    }

    private static PlayerIdentityProvider GetLoginProvider()
    {
      if (_LoginProvider == null)
      {
        // The meaning of the number 300 cannot be seen from this code; it is passed as given.
        _LoginProvider = new PlayerIdentityProviderWithValidation(
              httpClient,
              ConfigurationManager.AppSettings["TokenFile"],
              ConfigurationManager.AppSettings["IdentityServerUrl"],
              Calvora.Identity.Clients.Iclient,
              ConfigurationManager.AppSettings["ClientSecret"],
              300,
              logger: _Logger);
      }
      return _LoginProvider;
    }

    private static async Task<PlayerDefinition> Start()
    {
      // Start builds the whole client for one startup attempt: the updater, the screen starter and
      // the core, then it initialises the core, logs in and runs it.
      string localDatabaseConnection = ConfigurationManager.AppSettings["LocalDatabaseConnectionString"];

      var versionUpdater = new VersionUpdater(
          httpClient,
          ConfigurationManager.AppSettings["UpdateUrl"],
          TimeProvider.System,
          null, null);

      // ScreenStarter is passed to IclientCore twice and is also read by the definition and data
      // endpoints through the static field.
      screenStarter = new ScreenStarter(Directory.GetCurrentDirectory(), GetLoginProvider(), _Logger, _AnalyticsLogger);

      string currentDir = Directory.GetCurrentDirectory();
      PathsConfiguration configuration = new PathsConfiguration()
      {
        Content = Path.Combine(currentDir, "files"),
        Data = Path.Combine(currentDir, "data"),
        WorkingDirectory = currentDir
      };

      _IclientCore = new IclientCore(
          localDatabaseConnection,
          extensionsFolder,
          GetLoginProvider(),
          ConfigurationManager.AppSettings["ApiUrl"],
          configuration,
          screenStarter,
          OnApplicationExit,
          versionUpdater,
          screenStarter,
          _Logger);

      string licenseOfflineTime = ConfigurationManager.AppSettings["AllowedOfflineTime"];
      // The setting is in seconds, so "3600" allows one hour offline; a non-integer value throws
      // and fails this attempt.
      if (!string.IsNullOrEmpty(licenseOfflineTime))
      {
        LicenceManager.AllowedOfflineTime = TimeSpan.FromSeconds(int.Parse(licenseOfflineTime));
        _Logger.LogInformation("Allowed offline time: {seconds}", LicenceManager.AllowedOfflineTime.TotalSeconds);
      }

      // InitAsync runs before _Login, because _Login may call StartAutoUpdater and SetPlayerId on
      // the core.
      await _IclientCore.InitAsync();
      if (await _Login())
      {
        return await _IclientCore.RunAsync();
      }

      // After a failed login the core is disposed and cleared, so the retry starts from a fresh
      // core.
      await _IclientCore.DisposeAsync(true);
      _IclientCore = null;
      return null;
    }

    /// <summary>
    /// Uses the stored login first; only when ReadAsync returns false is the login page opened and
    /// awaited until a token arrives.
    /// </summary>
    private static async Task<bool> _Login()
    {
      var loginProvider = GetLoginProvider();
      if (await loginProvider.ReadAsync())
      {
        _IclientCore?.SetPlayerId(loginProvider.PlayerId);
        return true;
      }

      if (_IclientCore != null)
      {
        // Starts the auto updater before the login page opens, so updates can still run while the
        // player waits for a login.
        await _IclientCore.StartAutoUpdater();
      }

      try
      {
        // Kept in the static field so OnApplicationExit can dispose the page if the app closes
        // during login.
        loginPage = new LoginPage(loginProvider, _Logger);

        _Logger.LogInformation("Opening login page");
        await loginPage.OpenPage();
        await loginPage.WaitForTokenAsync();
      }
      catch (Exception ex)
      {
        _Logger.LogError(ex, "Failed to validate pin");
        if (loginPage != null)
        {
          await loginPage.DisposeAsync();
        }
        return false;
      }

      _IclientCore?.SetPlayerId(loginProvider.PlayerId);
      return true;
    }

    /// <summary>
    /// Returns true when the number of processes with this process's name is anything but one,
    /// unless in headless mode; any error in the lookup is ignored and reported as not running.
    /// </summary>
    private static bool IsActuallyRunning()
    {
      try
      {
        Process currentProcess = Process.GetCurrentProcess();
        Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);

        if (processes.Length != 1 && !IclientGlobalConfiguration.HeadlessMode)
        {
          return true;
        }
      }
      catch
      {
      }
      return false;
    }

  }
}
