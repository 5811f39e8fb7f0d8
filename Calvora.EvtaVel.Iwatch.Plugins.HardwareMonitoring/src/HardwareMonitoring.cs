/*
 * Collects machine health, hardware specs and external display sensor readings for a player, keeps
 * them in daily log files and in playerStatusManager, and uploads them and other log folders to
 * the server. Run first replays the saved log lines into playerStatusManager, then
 * AttachBaseEvents binds handlers to the events dispatcher and schedules recurring events on the
 * events scheduler, so all later work is driven by dispatched events. Health and spec requests
 * build a base snapshot, dispatch a Processing event that lets platform handlers (the Linux ones
 * here) fill more fields on the same object, and then store or send it. On Linux it also answers
 * commands to switch outputs on and off with wlr-randr, set the volume, open a terminal and
 * reboot. The displays list set by DefinitionUpdateHandler is the shared state that decides which
 * sensor wrappers are queried.
 */
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using Calvora.Common.Utils;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.Events;
using Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.Teleste;
using Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring.Watchdog;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Products.Player;
using Calvora.Logger;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using EDIDParser;

namespace Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring
{
    /// <summary>
    /// Handlers are private methods with the IWatchEvent signature and are reached through the
    /// subscriptions made in AttachBaseEvents; RebootComputer and the two internal static EDID
    /// helpers can also be called directly.
    /// </summary>
    public class HardwareMonitoring : IWatchPlugin
    {
        /// <summary>
        /// Key returned by the scheduler for the repeating health send, kept so
        /// ConfigurationUpdateHandler can unregister it before registering again; it is null while
        /// no such registration is active. RegisterRequest overwrites it, so an earlier key can no
        /// longer be unregistered through this field.
        /// </summary>
        private string? requestEventKey = null;
        /// <summary>
        /// Same role as requestEventKey for the repeating display monitoring send, managed by
        /// RegisterDisplayMonitoirngRequest and ConfigurationUpdateHandler.
        /// </summary>
        private string? displayMonitoringRequestEventKey = null;
        /// <summary>
        /// Last DisplayMonitoringValues seen per DisplayId. DisplayMonitoringRequest reads it to
        /// decide whether an OK reading changed or whether a repeated error should be held back,
        /// and then replaces the entry with every new reading, whether or not it was sent.
        /// </summary>
        private Dictionary<long, DisplayMonitoringValues> lastMonitoringValuesByDisplay = [];
        /// <summary>
        /// Display definitions from the latest DisplaysUpdateEvent. It is null until the first one
        /// arrives, and while null both CheckDisplays and GetDisplayMonitoringValues return without
        /// querying anything.
        /// </summary>
        private ReadOnlyCollection<DisplayDefinition>? displays;
        /// <summary>
        /// Writes each health snapshot taken for the status manager to a daily file under the logs
        /// path; Run replays the same files at startup and SendPlayerHealthHistoryToServer uploads
        /// them.
        /// </summary>
        private EvvavioDailyFileLogger<PlayerHealth>? healthLogger;
        /// <summary>
        /// Being public and static, it can be reached without an instance; it stays null until Run
        /// assigns it, which is why every use here goes through ?.
        /// </summary>
        public static EvvavioDailyFileLogger<DisplayMonitoringValues>? DisplayMonitoringValuesLogger;
        /// <summary>
        /// Binary names probed once by ValidateDisplayTools; GetDisplayNamesAndInfosLinux uses the
        /// first one found in the order swaymsg, wlr-randr, xrandr, while OpenDisplay and
        /// CloseDisplay need wlr-randr itself.
        /// </summary>
        private const string SWAYMSG_BIN_NAME = "swaymsg";
        private const string WLR_RANDR_BIN_NAME = "wlr-randr";
        private const string XRANDR_RANDR_BIN_NAME = "xrandr";

        private const string ALACRITTY_BIN_NAME = "alacritty";
        private const string FOOT_BIN_NAME = "foot";
        private const string GNOME_TERMINAL_BIN_NAME = "gnome-terminal";
        private const string KONSOLE_BIN_NAME = "konsole";
        private const string XFCE4_TERMINAL_BIN_NAME = "xfce4-terminal";
        private const string XTERM_TERMINAL_BIN_NAME = "xterm";

        /// <summary>
        /// Terminal programs tried in this order by LaunchShellLinux. Each is paired with the
        /// argument IsToolAvailable passes when probing it, and the first whose probe exits with
        /// code 0 is started with no arguments.
        /// </summary>
        private readonly static (string, string)[] TERMINAL_BIN_NAMES =
        [
            (ALACRITTY_BIN_NAME, "--version"),
            (FOOT_BIN_NAME, "--version"),
            (GNOME_TERMINAL_BIN_NAME, "--help"),
            (KONSOLE_BIN_NAME, "--version"),
            (XFCE4_TERMINAL_BIN_NAME, "--version"),
            (XTERM_TERMINAL_BIN_NAME, "-version")
        ];

        /// <summary>
        /// True until ValidateDisplayTools first runs. The three availability flags below are
        /// probed once and cached for the life of the plugin, so a tool installed later is not seen
        /// until restart.
        /// </summary>
        private bool firstRunDisplayTools = true;
        private bool swaymsgAvailable;
        private bool wlrrandrAvailable;
        private bool xrandrAvailable;
        /// <summary>
        /// Admits one holder at a time, so OpenDisplay and CloseDisplay never interleave their
        /// wlr-randr calls or their updates of _displayIsClose.
        /// </summary>
        private SemaphoreSlim _DisplaySemaphore = new(1, 1);

        /// <summary>
        /// Created in Run on Linux only, and left null if its constructor throws.
        /// PlayerHealthProcessingLinux wraps its use in a try; AdjustVolumeLinux calls it directly.
        /// </summary>
        private LinuxVolumeManager? linuxVolumeManager;

        /// <summary>
        /// Both loggers must exist before AttachBaseEvents schedules the handlers that write to
        /// them, and the replay of stored files into playerStatusManager runs before any new
        /// snapshot is added, so history enters in file order. Unless a DisplaysUpdateEvent has
        /// already been handled by then, displays is still null and the final CheckDisplays returns
        /// at once.
        /// </summary>
        public override void Run()
        {
            healthLogger = new EvvavioDailyFileLogger<PlayerHealth>(GlobalConfiguration.LogsPath, 10);
            try
            {
                if (Directory.Exists(healthLogger.BasePath))
                {
                    // Files are sorted by full path with the default string ordering, so when
                    // names are date based the older days are replayed first. Each line of a file
                    // holds one JSON-serialized PlayerHealth.
                    var files = Directory.GetFiles(healthLogger.BasePath).OrderBy(f => f);
                    foreach (var filePath in files)
                    {
                        using (var sr = new StreamReader(filePath))
                        {
                            while (!sr.EndOfStream)
                            {
                                try
                                {
                                    // Replayed entries pass false, while new snapshots in
                                    // SendPlayerHealthToStatusManager pass true. A line that fails
                                    // to deserialize is skipped by the empty catch so that one
                                    // corrupt line does not stop the rest of the file.
                                    playerStatusManager.AddPlayerHealth(Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerHealth>(sr.ReadLine()!), false);
                                }
                                catch (Exception ex)
                                {
                                    //event is invalid
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to read player healths from disk");
            }
            DisplayMonitoringValuesLogger = new EvvavioDailyFileLogger<DisplayMonitoringValues>(GlobalConfiguration.LogsPath, 10);
            try
            {
                if (Directory.Exists(DisplayMonitoringValuesLogger.BasePath))
                {
                    var files = Directory.GetFiles(DisplayMonitoringValuesLogger.BasePath).OrderBy(f => f);
                    foreach (var filePath in files)
                    {
                        using (var sr = new StreamReader(filePath))
                        {
                            while (!sr.EndOfStream)
                            {
                                try
                                {
                                    // Same line-by-line replay as for health, for
                                    // DisplayMonitoringValues; a failing line is skipped and a
                                    // failure to list or open the folder is logged once for the
                                    // whole replay.
                                    playerStatusManager.AddDisplayMonitorValues(Newtonsoft.Json.JsonConvert.DeserializeObject<DisplayMonitoringValues>(sr.ReadLine()!));
                                }
                                catch (Exception ex)
                                {
                                    //event is invalid
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to read display monitoring values from disk");
            }

            // The volume manager serves only the Linux handlers subscribed in AttachBaseEvents
            // (health processing and AdjustVolume), so it is not created on other platforms.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    linuxVolumeManager = new(logger);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to read display monitoring values from disk");
                }
            }


            AttachBaseEvents();
            CheckDisplays();
        }

        /// <summary>
        /// Each Subscribe binds a handler to an event type and subtype, and each Register schedules
        /// the same type and subtype pair, so a scheduled occurrence reaches its handler through
        /// the dispatcher. The flows are chained: a Request handler builds a snapshot and awaits
        /// the dispatch of a Processing event, which the Linux handlers use to enrich the same
        /// object before it is stored or sent.
        /// </summary>
        private void AttachBaseEvents()
        {
            _EventsDispatcher.Subscribe(SendPlayerHealthToServer, HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.SendToServer.ToString());
            _EventsDispatcher.Subscribe(ConfigurationUpdateHandler, UpdateEvent.EventType, ConfigurationUpdateEvent.SubEventType);
            _EventsDispatcher.Subscribe(DefinitionUpdateHandler, UpdateEvent.EventType, DisplaysUpdateEvent.SubEventType);
            if (PlayerConfig.HealthTimer)
            {
                // first set to true delays the first send by 30 seconds after startup;
                // re-registrations from ConfigurationUpdateHandler start at once instead.
                RegisterRequest(true);
            }
            _EventsDispatcher.Subscribe(PlayerSpecsRequest, SystemSpecsEvent.TypeName, SystemSpecsEvent.SubTypesList.Request.ToString());
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // On Linux the Processing subtype fills the DMI model, the manufacturer and the
                // monitor names into the specs object before PlayerSpecsRequest sends it.
                _EventsDispatcher.Subscribe(PlayerSpecsProcessingLinux, SystemSpecsEvent.TypeName, SystemSpecsEvent.SubTypesList.Processing.ToString());                
            }
            // One specs request 30 seconds after startup, with no recurrence rule, unlike the
            // minutely and daily registrations below.
            _EventsScheduler.Register(DateTime.Now.AddSeconds(30), null, SystemSpecsEvent.TypeName, SystemSpecsEvent.SubTypesList.Request.ToString(), true);

            //display monitoring
            _EventsDispatcher.Subscribe(DisplayMonitoringRequest, DisplayMonitoringEvent.TypeName, DisplayMonitoringEvent.SubTypesList.SendToServer.ToString());
            if (PlayerConfig.DisplayStatusTimer)
            {
                RegisterDisplayMonitoirngRequest(true);
            }

            //commands
            _EventsDispatcher.Subscribe(AdjustBrightness, IWatchCommand.EventType, "AdjustBrightness");


            //health monitoring
            _EventsDispatcher.Subscribe(SendPlayerHealthToStatusManager, HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.Request.ToString());
            // Every handler in this block reads Linux files or starts Linux tools, so it is
            // subscribed only there; on other platforms these commands and MonitorStateEvent
            // subtypes get no handler from this plugin.
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                _EventsDispatcher.Subscribe(PlayerHealthProcessingLinux, HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.Processing.ToString());
                _EventsDispatcher.Subscribe(OpenDisplay, IWatchCommand.EventType, "OpenDisplay");
                _EventsDispatcher.Subscribe(CloseDisplay, IWatchCommand.EventType, "CloseDisplay");
                // MonitorState's on/off schedule switches the displays the same way.
                _EventsDispatcher.Subscribe(OpenDisplay, "MonitorStateEvent", "Open");
                _EventsDispatcher.Subscribe(CloseDisplay, "MonitorStateEvent", "Close");
                _EventsDispatcher.Subscribe(RestartComputerHandlerLinux, IWatchCommand.EventType, "RestartComputer");
                _EventsDispatcher.Subscribe(AdjustVolumeLinux, IWatchCommand.EventType, "AdjustVolume");
                _EventsDispatcher.Subscribe(LaunchShellLinux, IWatchCommand.EventType, "LaunchShell");

            }

            // The start is the next whole minute: seconds are dropped and one minute added, so a
            // start at 10:42:37 first fires at 10:43:00 and then every minute. This path feeds the
            // status manager and the health log, separately from the timer-driven server sends.
            _EventsScheduler.Register(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0).AddMinutes(1), "FREQ=MINUTELY", HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.Request.ToString());
            _EventsDispatcher.Subscribe(SendDisplayMonitoringValuesToStatusManager, DisplayMonitoringEvent.TypeName, DisplayMonitoringEvent.SubTypesList.Request.ToString());
            // Display readings for the status manager use the same minute boundary; RoomAlert
            // readings are filtered out later in the handler.
            _EventsScheduler.Register(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0).AddMinutes(1), "FREQ=MINUTELY", DisplayMonitoringEvent.TypeName, DisplayMonitoringEvent.SubTypesList.Request.ToString());

            //daily Sending
            var rnd = new Random();

            // When the plugin starts between midnight and 01:59, the daily uploads and the cleanup
            // run once in a background task, since the daily registrations below first fire
            // tomorrow. The task is not awaited. Here the HTTP log uploads are gated by
            // DailyOtherLogSending, and cleanup runs after all uploads so files renamed in this
            // run are already in place.
            if (DateTime.Now.Hour <= 1)
            {
                Task.Run(async () =>
                {
                    if (PlayerConfig.DailyOtherLogSending)
                    {
                        await SendDisplayMonitoringHistoryToServer().ConfigureAwait(false);
                        await SendPlayerHealthHistoryToServer().ConfigureAwait(false);
                        await SendAnalyticsHistoryToServer().ConfigureAwait(false);
                    }
                    if (PlayerConfig.DailyLogSending)
                    {
                        await SendIwatchLogsHistoryToServer().ConfigureAwait(false);
                        await SendIclientLogsHistoryToServer().ConfigureAwait(false);
                    }
                    if (PlayerConfig.DailyOtherLogSending)
                    {
                        await SendIclientHttpLogsHistoryToServer().ConfigureAwait(false);
                        await SendIwatchHttpLogsHistoryToServer().ConfigureAwait(false);
                    }
                    await CleanOldLogFilesAsync().ConfigureAwait(false);
                });
            }
            // Daily registrations start tomorrow. Random.Next excludes its upper bound, so
            // rnd.Next(0, 1) is always 0 and every upload lands at 00:MM:SS, with minute and
            // second each drawn in 0..58 separately for each registration; one may fall at
            // 00:17:42 and another at 00:03:09.
            DateTime tomorrowMidnight = DateTime.Today.AddDays(1);

            if (PlayerConfig.DailyOtherLogSending)
            {
                _EventsDispatcher.Subscribe(SendDisplayMonitoringHistoryToServer, DisplayMonitoringEvent.TypeName, DisplayMonitoringEvent.SubTypesList.DailySendToServer.ToString());
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", DisplayMonitoringEvent.TypeName, DisplayMonitoringEvent.SubTypesList.DailySendToServer.ToString());

                _EventsDispatcher.Subscribe(SendPlayerHealthHistoryToServer, HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.DailySendToServer.ToString());
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.DailySendToServer.ToString());

                _EventsDispatcher.Subscribe(SendAnalyticsHistoryToServer, "AnalyticsLogsSendToServer", "AnalyticsLogsSendToServer");
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", "AnalyticsLogsSendToServer", "AnalyticsLogsSendToServer");
            }

            if (PlayerConfig.DailyLogSending)
            {
                _EventsDispatcher.Subscribe(SendIwatchLogsHistoryToServer, nameof(SendIwatchLogsHistoryToServer), nameof(SendIwatchLogsHistoryToServer));
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", nameof(SendIwatchLogsHistoryToServer), nameof(SendIwatchLogsHistoryToServer));

                _EventsDispatcher.Subscribe(SendIclientLogsHistoryToServer, nameof(SendIclientLogsHistoryToServer), nameof(SendIclientLogsHistoryToServer));
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", nameof(SendIclientLogsHistoryToServer), nameof(SendIclientLogsHistoryToServer));
            }
            if (PlayerConfig.DailyHttpLogSending)
            {
                _EventsDispatcher.Subscribe(SendIclientHttpLogsHistoryToServer, nameof(SendIclientHttpLogsHistoryToServer), nameof(SendIclientHttpLogsHistoryToServer));
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", nameof(SendIclientHttpLogsHistoryToServer), nameof(SendIclientHttpLogsHistoryToServer));

                _EventsDispatcher.Subscribe(SendIwatchHttpLogsHistoryToServer, nameof(SendIwatchHttpLogsHistoryToServer), nameof(SendIwatchHttpLogsHistoryToServer));
                _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, rnd.Next(0, 1), rnd.Next(0, 59), rnd.Next(0, 59)), "FREQ=DAILY", nameof(SendIwatchHttpLogsHistoryToServer), nameof(SendIwatchHttpLogsHistoryToServer));
            }

            _EventsDispatcher.Subscribe(CleanOldLogFilesAsync, "CleanOldLogFiles", "CleanOldLogFiles");
            // Cleanup runs daily at 03:00, after the upload window that ends before 01:00. It
            // removes only files last written more than 10 days ago, so files renamed with the _
            // prefix that night stay until they age out.
            _EventsScheduler.Register(new DateTime(tomorrowMidnight.Year, tomorrowMidnight.Month, tomorrowMidnight.Day, 3, 0, 0), "FREQ=DAILY", "CleanOldLogFiles", "CleanOldLogFiles");
        }

        /// <summary>
        /// Registers a repeating SendToServer event every HealthInterval seconds; the TimeSpan is
        /// built from seconds only, so 300 gives five minutes. The returned key is kept so the
        /// registration can be removed later.
        /// </summary>
        private void RegisterRequest(bool first = false)
        {
            requestEventKey = _EventsScheduler.Register(first ? DateTime.Now.AddSeconds(30) : DateTime.Now, new TimeSpan(0, 0, PlayerConfig.HealthInterval), HardwareMonitoringEvent.TypeName, HardwareMonitoringEvent.SubTypesList.SendToServer.ToString());
        }

        /// <summary>
        /// Same pattern as RegisterRequest, using DisplayStatusInterval seconds and the
        /// DisplayMonitoringEvent SendToServer subtype.
        /// </summary>
        private void RegisterDisplayMonitoirngRequest(bool first = false)
        {
            displayMonitoringRequestEventKey = _EventsScheduler.Register(first ? DateTime.Now.AddSeconds(30) : DateTime.Now, new TimeSpan(0, 0, PlayerConfig.DisplayStatusInterval), DisplayMonitoringEvent.TypeName, DisplayMonitoringEvent.SubTypesList.SendToServer.ToString());
        }

        /// <summary>
        /// On every configuration update both timers are removed and rebuilt from the current
        /// PlayerConfig, so an interval change or a disabled timer takes effect. The rebuilt timers
        /// start immediately instead of after 30 seconds, and events of any other type on this
        /// subscription are ignored.
        /// </summary>
        private Task ConfigurationUpdateHandler(IWatchEvent e)
        {
            if (e is ConfigurationUpdateEvent)
            {
                if (!string.IsNullOrEmpty(requestEventKey))
                {
                    _EventsScheduler.UnRegister(requestEventKey);
                    requestEventKey = null;
                }
                if (PlayerConfig.HealthTimer)
                {
                    RegisterRequest();
                }
                if (!string.IsNullOrEmpty(displayMonitoringRequestEventKey))
                {
                    _EventsScheduler.UnRegister(displayMonitoringRequestEventKey);
                    displayMonitoringRequestEventKey = null;
                }
                if (PlayerConfig.DisplayStatusTimer)
                {
                    RegisterDisplayMonitoirngRequest();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Any event here runs CheckDisplays again, but only a DisplaysUpdateEvent changes the
        /// display list, and it replaces the list whole rather than merging it.
        /// </summary>
        private Task DefinitionUpdateHandler(IWatchEvent e)
        {
            if (e is DisplaysUpdateEvent)
            {
                displays = (e as DisplaysUpdateEvent)!.Displays;
            }
            CheckDisplays();
            return Task.CompletedTask;

        }

        /// <summary>
        /// Creates or reuses a cached wrapper for each EDisplayModel.Teleste display, so its
        /// digital input monitoring starts as soon as the list is known, without waiting for a
        /// monitoring request. Other models are skipped here. A null IpAddress is cached under the
        /// empty-string key.
        /// </summary>
        private void CheckDisplays()
        {
            if (displays is null)
            {
                return;
            }
            foreach (var disp in displays.Where(d => d.ComConfig != EDisplayModel.None))
            {
                switch (disp.ComConfig)
                {
                    case EDisplayModel.Teleste:
                        {
                            GetTelesteSensorWrapperForDisplay(disp.IpAddress ?? "");
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Minute-driven snapshot for the local status manager. The Processing dispatch is awaited
        /// first so platform handlers can enrich the object, and then it is written to the daily
        /// health file and added with true. OnDemand is set only when the triggering event came on
        /// demand.
        /// </summary>
        private async Task SendPlayerHealthToStatusManager(IWatchEvent request)
        {
            var playerHealth = await GetBasePlayerHealthAsync().ConfigureAwait(false);            
            if (request.EventSource == IWatchEventSource.OnDemand)
            {
                playerHealth.OnDemand = true;
            }
            var ev = new HardwareMonitoringEvent(HardwareMonitoringEvent.SubTypesList.Processing, playerHealth, request.EventSource);
            await _EventsDispatcher.DispatchEventAsync(ev).ConfigureAwait(false);
            healthLogger?.Log(playerHealth);
            playerStatusManager.AddPlayerHealth(playerHealth, true);
        }

        /// <summary>
        /// RoomAlert readings are left out of the file and the status manager here, although
        /// GetDisplayMonitoringValues still queries those sensors and DisplayMonitoringRequest
        /// still sends them. An exception from any sensor ends the loop before anything is logged.
        /// </summary>
        private async Task SendDisplayMonitoringValuesToStatusManager(IWatchEvent request)
        {
            foreach (var monitoringValue in (await GetDisplayMonitoringValues().ConfigureAwait(false)).Where(v => v.Type != EDisplayModel.RoomAlert))
            {
                DisplayMonitoringValuesLogger?.Log(monitoringValue);
                playerStatusManager.AddDisplayMonitorValues(monitoringValue);
            }
        }


        /// <summary>
        /// Timer-driven send. It builds the same snapshot as the status-manager path but always
        /// marks the Processing event Internal, does not set OnDemand, and neither logs nor stores
        /// the snapshot; it goes straight to the server.
        /// </summary>
        private async Task SendPlayerHealthToServer(IWatchEvent request)
        {
            var playerHealth = await GetBasePlayerHealthAsync().ConfigureAwait(false);
            var ev = new HardwareMonitoringEvent(HardwareMonitoringEvent.SubTypesList.Processing, playerHealth, IWatchEventSource.Internal);
            await _EventsDispatcher.DispatchEventAsync(ev).ConfigureAwait(false);
            await SendToServer(playerHealth).ConfigureAwait(false);
        }

        /// <summary>
        /// Uploads every file the health logger lists. SendLogFileToServer sends only files whose
        /// name without extension is a yyyyMMdd date before today, so today's file and files
        /// already renamed with the _ prefix are skipped.
        /// </summary>
        private async Task SendPlayerHealthHistoryToServer(IWatchEvent? request = null)
        {
            var files = healthLogger?.GetFiles() ?? [];
            foreach (var path in files)
            {
                await SendLogFileToServer(path, "PlayerHealth").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same as the health history upload, for the display monitoring logger's files, sent with
        /// type DisplayMonitoring.
        /// </summary>
        private async Task SendDisplayMonitoringHistoryToServer(IWatchEvent? request = null)
        {
            var files = DisplayMonitoringValuesLogger?.GetFiles() ?? [];
            foreach (var path in files)
            {
                await SendLogFileToServer(path, "DisplayMonitoring").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uploads every file in the analytics subfolder of the logs path; files whose names are
        /// not a bare yyyyMMdd date are ignored by SendLogFileToServer, and a missing folder means
        /// nothing to do.
        /// </summary>
        private async Task SendAnalyticsHistoryToServer(IWatchEvent? request = null)
        {
            var folder = Path.Combine(GlobalConfiguration.LogsPath, "analytics");
            if(!Directory.Exists(folder))
            {
                return;
            }
            var files = Directory.EnumerateFiles(folder);

            foreach (var path in files)
            {
                await SendLogFileToServer(path, "Analytics").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes, anywhere under the logs path, files matching _*.txt, which includes uploaded
        /// .txt logs renamed with the _ prefix, and all .bak files, once their last write is more
        /// than 10 days old. A file that cannot be deleted is left for the next run. Path.Combine
        /// with one argument returns it unchanged, and Directory.GetFiles throws when the logs path
        /// is missing, which is not caught here.
        /// </summary>
        private Task CleanOldLogFilesAsync(IWatchEvent? request = null)
        {
            string logsDirectory = Path.Combine(GlobalConfiguration.LogsPath);
            var filesInLogsPath = Directory.GetFiles(
                    logsDirectory,
                    "_*.txt",
                    SearchOption.AllDirectories)
                .Concat(Directory.GetFiles(
                    logsDirectory,
                    "*.bak",
                    SearchOption.AllDirectories));

            foreach (var file in filesInLogsPath)
            {
                // A file last written 11 days ago gives TotalDays of about 11 and is deleted; one
                // written exactly 10 days ago is kept until the difference passes 10.
                var diff = DateTime.UtcNow - File.GetLastWriteTimeUtc(file);
                if (diff.TotalDays > 10)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        //logsendingfailed
                    }
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes only iWatch_log-*.txt files directly in the logs folder. The date is the 8
        /// characters after the 11-character prefix iWatch_log-, so iWatch_log-yyyyMMdd.txt yields
        /// its yyyyMMdd part; a stem shorter than 19 characters makes Substring throw, which stops
        /// the remaining files.
        /// </summary>
        private async Task SendIwatchLogsHistoryToServer(IWatchEvent? request = null)
        {
            string logDirectory = Path.Combine(GlobalConfiguration.LogsPath);
            if (!Directory.Exists(logDirectory))
            {
                return;
            }
            var logPaths = Directory.EnumerateFiles(logDirectory, "iWatch_log-*.txt");

            foreach (var path in logPaths)
            {
                if (DateOnly.TryParseExact(Path.GetFileNameWithoutExtension(path).Substring(11, 8), "yyyyMMdd", out var date))
                {
                    await SendLogFileToServer(path, "IWatch", date).ConfigureAwait(false); ;
                }
            }
        }

        /// <summary>
        /// Same as the iWatch logs, with the 12-character prefix iClient_log-, so the date sits at
        /// index 12 and a stem needs at least 20 characters.
        /// </summary>
        private async Task SendIclientLogsHistoryToServer(IWatchEvent? request = null)
        {
            string logDirectory = Path.Combine(GlobalConfiguration.LogsPath);
            if (!Directory.Exists(logDirectory))
            {
                return;
            }
            var logPaths = Directory.EnumerateFiles(logDirectory, "iClient_log-*.txt");

            foreach (var path in logPaths)
            {
                if (DateOnly.TryParseExact(Path.GetFileNameWithoutExtension(path).Substring(12, 8), "yyyyMMdd", out var date))
                {
                    await SendLogFileToServer(path, "IClient", date).ConfigureAwait(false); ;
                }
            }
        }

        /// <summary>
        /// Uploads files from the iclient-http subfolder, whose names must themselves be bare
        /// yyyyMMdd dates to be sent.
        /// </summary>
        private async Task SendIclientHttpLogsHistoryToServer(IWatchEvent? request = null)
        {
            var folder = Path.Combine(GlobalConfiguration.LogsPath, "iclient-http");
            if(!Directory.Exists(folder))
            {
                return;
            }
            var logPaths = Directory.EnumerateFiles(folder);
            foreach (var path in logPaths)
            {
                await SendLogFileToServer(path, "IClient-HTTP").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same as the iclient-http upload, for the iwatch-http subfolder, sent with type
        /// IWatch-HTTP.
        /// </summary>
        private async Task SendIwatchHttpLogsHistoryToServer(IWatchEvent? request = null)
        {
            var folder = Path.Combine(GlobalConfiguration.LogsPath, "iwatch-http");
            if(!Directory.Exists(folder))
            {
                return;
            }
            var logPaths = Directory.EnumerateFiles(folder);
            foreach (var path in logPaths)
            {
                await SendLogFileToServer(path, "IWatch-HTTP").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Overload for folders whose file names are just the date. The name without extension must
        /// be exactly yyyyMMdd, otherwise the file is skipped silently, which also covers files
        /// already renamed with the _ prefix.
        /// </summary>
        private async Task SendLogFileToServer(string path, string type)
        {
            if (DateOnly.TryParseExact(Path.GetFileNameWithoutExtension(path), "yyyyMMdd", out var date))
            {
                await SendLogFileToServer(path, type, date).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends one log file dated before today and then renames it with a _ prefix, so its name
        /// no longer parses as a date, it is not sent again and CleanOldLogFilesAsync can later
        /// match it. The path must resolve inside the logs folder and the name must pass
        /// IoUtils.IsValidFileName. Any failure, including a rejected path or a failed send or
        /// rename, is logged as a warning and the file stays in place for the next run; a false
        /// result from SendLogFileAsync leaves it unrenamed.
        /// </summary>
        private async Task SendLogFileToServer(string path, string type, DateOnly date)
        {
            if (date < new DateOnly(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day)) //do not send current day
            {
                try
                {
                    // Canonicalize both paths to prevent directory traversal
                    var baseDir = Path.GetFullPath(GlobalConfiguration.LogsPath).TrimEnd(Path.DirectorySeparatorChar);
                    var fullPath = Path.GetFullPath(path);
                    if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidOperationException("Invalid Path: " + path);
                    }


                    var fileName = Path.GetFileName(path);
                    if (!IoUtils.IsValidFileName(fileName))
                    {
                        throw new InvalidOperationException("Invalid file name: " + fileName);
                    }

                    bool logSent;
                    // FileShare.ReadWrite lets the file be opened while another writer still holds
                    // it. The stream is disposed when the using block ends, before File.Move runs,
                    // so the rename does not contend with this handle.
                    await using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        logSent = await _ServerAccess.SendLogFileAsync(stream, type, date).ConfigureAwait(false);
                    }
                    if (logSent)
                    {
                        // For example dir/yyyyMMdd.txt becomes dir/_yyyyMMdd.txt in the same
                        // folder; File.Move throws if that target already exists, which lands in
                        // the catch below.
                        File.Move(path, Path.Combine(Path.GetDirectoryName(path)!, "_" + fileName));
                    }
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to upload {Type} {Date} log file", type, date);
                }
            }
        }


        /// <summary>
        /// Builds the specs from GetBasePlayerSpecs, overrides RAM, OS name and version and CPU
        /// data from /proc and /etc on Linux, and then dispatches a Processing event so platform
        /// handlers add more fields before the object is sent. Each failure here is logged and
        /// keeps the earlier values, and the send still happens.
        /// </summary>
        private async Task PlayerSpecsRequest(IWatchEvent request)
        {
            var playerSpecs = GetBasePlayerSpecs();
            try
            {
                // MemTotal in /proc/meminfo is in kB, so dividing by 1024 gives MB; 16303512 kB
                // becomes about 15921.4. When the value cannot be read GetValueFromProcMeminfo
                // returns 0, so TotalRam becomes 0.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {

                    // Read Total RAM from /proc/meminfo
                    playerSpecs.TotalRam = (decimal)GetValueFromProcMeminfo("MemTotal") / 1024;

                    // Read OS Info from /etc/os-release
                    var osFile = "/etc/os-release";
                    if (File.Exists(osFile))
                    {
                        var osLines = File.ReadAllLines(osFile);
                        string? osName = null, osVersion = null;

                        foreach (var line in osLines)
                        {
                            // os-release lines are KEY=value with an optional quoted value;
                            // splitting at the first = and trimming double quotes turns
                            // NAME="Example OS" into Example OS. PRETTY_NAME does not match
                            // because the test is StartsWith, and a repeated key keeps its last
                            // value.
                            if (line.StartsWith("NAME="))
                            {
                                osName = line.Split('=', 2)[1].Trim('"');
                            }
                            else if (line.StartsWith("VERSION_ID="))
                            {
                                osVersion = line.Split('=', 2)[1].Trim('"');
                            }
                        }
                        // A key that is missing falls back to the generic name or to the runtime's
                        // OS version, the same values used when the file does not exist.
                        playerSpecs.OperatingSystem = osName ?? "GNU/Linux";
                        playerSpecs.OperatingSystemVersion = osVersion ?? Environment.OSVersion.Version.ToString();
                    }
                    else
                    {
                        playerSpecs.OperatingSystem = "GNU/Linux";
                        playerSpecs.OperatingSystemVersion = Environment.OSVersion.Version.ToString();
                    }

                    try
                    {
                        // Get processor information
                        string cpuInfoFile = "/proc/cpuinfo";
                        if (File.Exists(cpuInfoFile))
                        {
                            var cpuInfoLines = File.ReadAllLines(cpuInfoFile);
                            string? model = null;
                            int? maxClockSpeed = null;
                            foreach (var line in cpuInfoLines)
                            {
                                // The first model name line sets the brand, while every cpu MHz
                                // line is checked and the highest rounded value wins; lines of
                                // 799.999 and 3400.012 give 3400. Both properties are assigned
                                // even when null, when no such lines exist.
                                if (model is null && line.StartsWith("model name", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    var parts = line.Split(':', 2);
                                    if (parts.Length == 2)
                                    {
                                        model = parts[1].Trim();
                                    }
                                }
                                if (line.StartsWith("cpu MHz", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    var parts = line.Split(':', 2);
                                    // The invariant culture makes the dot decimal separator parse
                                    // regardless of the system locale.
                                    if (parts.Length == 2 && double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var mhz))
                                    {
                                        var mhzInt = (int)Math.Round(mhz);
                                        if (!maxClockSpeed.HasValue || mhzInt > maxClockSpeed.Value)
                                        {
                                            maxClockSpeed = mhzInt;
                                        }
                                    }
                                }
                            }
                            playerSpecs.ProcessorBrand = model;
                            playerSpecs.ProcessorClockSpeed = maxClockSpeed;
                        }
                    }
                    catch(Exception ex)
                    {
                        logger.LogWarning(ex, "Failed to read processor info from /proc/cpuinfo");
                    }
                }

            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get hardware information");
            }

            // The event carries request.EventSource along, and handlers such as
            // PlayerSpecsProcessingLinux modify playerSpecs through the event before
            // SendSpecsToServer sends it.
            var ev = new SystemSpecsEvent(SystemSpecsEvent.SubTypesList.Processing, playerSpecs, request.EventSource);
            await _EventsDispatcher.DispatchEventAsync(ev).ConfigureAwait(false);
            await SendSpecsToServer(playerSpecs).ConfigureAwait(false);

        }

        /// <summary>
        /// Probes the display tools on the first call only. The flag is cleared before the probes
        /// run, so every later call returns at once with whatever results were cached.
        /// </summary>
        private async Task ValidateDisplayTools()
        {
            if(!firstRunDisplayTools)
            {
                return;
            }
            firstRunDisplayTools = false;
            swaymsgAvailable = await IsToolAvailable(SWAYMSG_BIN_NAME);
            wlrrandrAvailable = await IsToolAvailable(WLR_RANDR_BIN_NAME);
            // xrandr is probed with -q --current rather than with no arguments, while the other
            // two tools are run bare.
            xrandrAvailable = await IsToolAvailable(XRANDR_RANDR_BIN_NAME, "-q --current");
        }

        /// <summary>
        /// Two-step check: which must print a path, and then the tool itself, run with the given
        /// arguments, must exit with code 0. Any exception, such as which itself failing to start,
        /// yields false, and the finally block logs the outcome on every path.
        /// </summary>
        private async Task<bool> IsToolAvailable(string toolName, string arguments = "")
        {
            bool result = false;
            try
            {
                var whichInfo = new ProcessStartInfo
                {
                    FileName = "which",
                    Arguments = toolName,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using var whichProcess = new Process { StartInfo = whichInfo };
                whichProcess.Start();
                var output = await whichProcess.StandardOutput.ReadToEndAsync();
                await whichProcess.WaitForExitAsync();
                // Empty output from which means the name was not found on PATH, and the tool
                // itself is then never started.
                if (string.IsNullOrWhiteSpace(output))
                {
                    result = false;
                    return result;
                }

                var toolInfo = new ProcessStartInfo
                {
                    FileName = toolName,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using var toolProcess = new Process { StartInfo = toolInfo };
                toolProcess.Start();

                await toolProcess.WaitForExitAsync();
                result = toolProcess.ExitCode == 0;

                return result;
            }
            catch
            {
                return result;
            }
            finally
            {
                logger.LogInformation("{ToolName} is {Available}", toolName, result ? "available" : "not available");
            }
        }

        /// <summary>
        /// Uses only the first available tool in the order swaymsg, wlr-randr, xrandr, and returns
        /// an empty sequence when none was found. Each item is a display name and an optional mode
        /// text. The final Select rewrites one manufacturer string in the name to a shorter form
        /// and runs lazily each time the result is enumerated.
        /// </summary>
        private async Task<IEnumerable<(string, string?)>> GetDisplayNamesAndInfosLinux()
        {
            await ValidateDisplayTools();
            List<(string, string?)> displayNamesAndInfo = [];

            if (swaymsgAvailable)
            {
                displayNamesAndInfo.AddRange(await GetDisplaysNamesAndInfosUsingSway());
            }
            else if (wlrrandrAvailable)
            {
                displayNamesAndInfo.AddRange(await GetDisplaysNamesAndInfosUsingWlrRandr());
            }
            else if (xrandrAvailable)
            {
                displayNamesAndInfo.AddRange(await GetDisplaysNamesAndInfoUsingXRandr());
            }
            return displayNamesAndInfo.Select(d => (d.Item1.Replace("Goldstar Company Ltd", "LG"), d.Item2));
        }

        /// <summary>
        /// Parses the raw JSON array that swaymsg prints. The name joins make and model with a
        /// space, or is Unknown Display when both are absent. Any failure, including invalid JSON
        /// or a mode without width, height or refresh, is logged and the displays collected so far
        /// are returned.
        /// </summary>
        private async Task<IEnumerable<(string, string?)>> GetDisplaysNamesAndInfosUsingSway()
        {
            List<(string, string?)> displays = [];
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = SWAYMSG_BIN_NAME,
                    Arguments = "-t get_outputs -r",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using var process = new Process { StartInfo = startInfo };
                process.Start();
                string output = await process.StandardOutput.ReadToEndAsync();
                await process.WaitForExitAsync();

                var json = JsonDocument.Parse(output).RootElement;

                foreach (var outputElement in json.EnumerateArray())
                {
                    List<string> nameInfos = [];
                    if (outputElement.TryGetProperty("make", out var make))
                    {
                        nameInfos.Add(make.GetString()!);
                    }
                    if (outputElement.TryGetProperty("model", out var model))
                    {
                        nameInfos.Add(model.GetString()!);
                    }

                    var name = nameInfos.Count > 0 ? string.Join(" ", nameInfos) : "Unknown Display";
                    string? additionalInfo = null;

                    if (outputElement.TryGetProperty("current_mode", out var currentMode))
                    {
                        var width = currentMode.GetProperty("width").GetInt32();
                        var height = currentMode.GetProperty("height").GetInt32();
                        var refresh = currentMode.GetProperty("refresh").GetInt32(); // Hz*1000
                        // Width 1920, height 1080 and refresh 59951 give 1920x1080x59.95Hz; the
                        // format drops trailing zeros, so refresh 60000 gives 60Hz.
                        additionalInfo = $"{width}x{height}x{refresh / 1000.0:0.##}Hz";
                    }

                    displays.Add((name, additionalInfo));
                }

            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get outputs from swaymsg");
            }
            return displays;
        }

        /// <summary>
        /// Runs wlr-randr with no arguments and returns all of its standard output; both parsers
        /// below rely on unindented header lines followed by indented detail lines.
        /// </summary>
        private async Task<string> GetWlrRandrOutput()
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = WLR_RANDR_BIN_NAME,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using var process = new Process { StartInfo = startInfo };
            process.Start();
            string output = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            return output;
        }

        /// <summary>
        /// Each unindented line is taken as a header made of a connector and a description; its
        /// indented lines are scanned for one containing current, which gives the resolution and an
        /// optional "@ N Hz" rate. Failures are logged and the displays found so far are returned.
        /// </summary>
        private async Task<IEnumerable<(string, string?)>> GetDisplaysNamesAndInfosUsingWlrRandr()
        {
            List<(string, string?)> displays = [];
            try
            {
                string output = await GetWlrRandrOutput();
                var lines = output.Split('\n');

                for (int i = 0; i < lines.Length; i++)
                {
                    var line = lines[i];
                    if (string.IsNullOrWhiteSpace(line)) continue;

                    if (!line.StartsWith(' '))
                    {
                        var parts = line.Split(' ', 2);
                        if (parts.Length == 2)
                        {
                            var connector = parts[0];
                            // Quotes are trimmed from both ends and any "(connector)" text
                            // removed, so a header HDMI-A-1 "Some Monitor (HDMI-A-1)" yields "Some
                            // Monitor " with its trailing space kept.
                            var description = parts[1].Trim('"').Replace($"({connector})", "");

                            string? resolution = null;
                            string? refreshRate = null;

                            // Scanning stops at the next unindented line or at the first line
                            // containing current, whether or not a rate was found on it.
                            for (int j = i + 1; j < lines.Length; j++)
                            {
                                if (!lines[j].StartsWith(' '))
                                {
                                    break;
                                }
                                if (lines[j].Contains("current"))
                                {
                                    var resMatch = Regex.Match(lines[j], @"(\d+x\d+)");
                                    // A line such as "  1920x1080 @ 60Hz current" gives resolution
                                    // 1920x1080 and rate 60; the decimal part is optional, so
                                    // 59.94 is also accepted.
                                    var rateMatch = Regex.Match(lines[j], @"@ (\d+(\.\d+)?)Hz");

                                    if (resMatch.Success) resolution = resMatch.Groups[1].Value;
                                    if (rateMatch.Success)
                                    { 
                                        refreshRate = rateMatch.Groups[1].Value + "Hz"; 
                                        break;
                                    } 
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            string? additionalInfo = resolution != null ? $"{resolution}" : null;
                            // Info is null without a resolution; with one it is the resolution,
                            // followed by x and the rate when present, giving 1920x1080x60Hz or
                            // just 1920x1080.
                            additionalInfo = additionalInfo != null ? $"{additionalInfo}" + (refreshRate != null ? $"x{refreshRate}" : null) : null;

                            displays.Add((description, additionalInfo));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get outputs from wlr-randr");
            }
            return displays;
        }

        /// <summary>
        /// Collects only the connector names, the first word of each unindented line that contains
        /// a space; OpenDisplay and CloseDisplay pass them as --output arguments. Blank lines are
        /// not skipped explicitly, but they split into one part and are dropped by the length
        /// check.
        /// </summary>
        private async Task<IEnumerable<string>> GetDisplaysOutputsUsingWlrRandr()
        {
            List<string> outputs = [];
            try
            {
                string output = await GetWlrRandrOutput();
                var lines = output.Split('\n');

                for (int i = 0; i < lines.Length; i++)
                {
                    var line = lines[i];

                    if (!line.StartsWith(' '))
                    {
                        var parts = line.Split(' ', 2);
                        if (parts.Length == 2)
                        {
                            var connector = parts[0];
                            outputs.Add(connector);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get outputs from wlr-randr");
            }
            return outputs;
        }


        /// <summary>
        /// Parses xrandr text as a small state machine: an unindented line flushes the previous
        /// display through AddDisplay and starts a new one when its second word is connected.
        /// Indented lines of a connected display either open an EDID block (a tab and EDID:), add
        /// hex to it (two tabs), or, with four spaces and a star, give the current mode. The final
        /// AddDisplay flushes the last display, and disconnected outputs reset the state without
        /// adding anything.
        /// </summary>
        private async Task<IEnumerable<(string, string?)>> GetDisplaysNamesAndInfoUsingXRandr()
        {
            List<(string, string?)> displays = [];

            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = XRANDR_RANDR_BIN_NAME,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using var process = new Process { StartInfo = startInfo };
                process.Start();
                string output = await process.StandardOutput.ReadToEndAsync();
                await process.WaitForExitAsync();

                var lines = output.Split('\n');
                bool parsingEdid = false;
                bool parsingConnectedDisplay = false;
                string? currentDisplayId = null;
                string? currentResolution = null;
                string? currentRefreshRate = null;
                StringBuilder edidAsString = new StringBuilder();

                // Local function closing over the parser state. It adds an entry only when a
                // connected display was being parsed, preferring the EDID product name over the
                // connector id, and always resets all state so the next header starts clean.
                void AddDisplay()
                {
                    if (!string.IsNullOrEmpty(currentDisplayId))
                    {
                        var name = currentDisplayId;
                        string? additionalInfo = null;
                        if(edidAsString.Length > 0)
                        {
                            name = GetMonitorNameFromEdidAsText(edidAsString.ToString());
                        }
                        if (!string.IsNullOrEmpty(currentResolution))
                        {
                            additionalInfo = currentResolution + (currentRefreshRate != null ? $"@{currentRefreshRate}Hz" : "");
                        }
                        displays.Add((name, additionalInfo));
                    }
                    currentDisplayId = null;
                    currentResolution = null;
                    currentRefreshRate = null;
                    edidAsString.Clear();
                    parsingConnectedDisplay = false;
                    parsingEdid = false;
                }


                foreach (var line in lines)
                {
                    if (!line.StartsWith('\t') && !line.StartsWith(" "))
                    {
                        AddDisplay();

                        var parts = line.Split(' ', 3);
                        // Splitting into at most three parts turns "HDMI-1 connected primary ..."
                        // into the id HDMI-1 and the word connected; the comparison is exact apart
                        // from case, so disconnected does not match.
                        if (parts.Length >= 2 && parts[1].Equals("connected", System.StringComparison.OrdinalIgnoreCase))
                        {
                            parsingConnectedDisplay = true;
                            currentDisplayId = parts[0];
                        }

                    }
                    else if (parsingConnectedDisplay)
                    {
                        if (line.StartsWith("\tEDID:"))
                        {
                            parsingEdid = true;
                            edidAsString.Clear();
                        }
                        else if (parsingEdid && line.StartsWith("\t\t"))
                        {
                            edidAsString.Append(line.Trim());
                        }
                        else if (parsingEdid && !line.StartsWith("\t\t"))
                        {
                            parsingEdid = false;
                        }
                        else if (line.StartsWith("    ") && line.Contains('*'))
                        {
                            // A mode line such as "   1920x1080     60.00*+  50.00" yields
                            // resolution 1920x1080 and rate 60.00 once the star and plus are
                            // trimmed from the second token. If several lines contain a star, the
                            // last one wins.
                            var resolutionMatch = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            if (resolutionMatch.Length >= 2)
                            {
                                currentResolution = resolutionMatch[0];
                                currentRefreshRate = resolutionMatch[1].Trim('*', '+');
                            }
                        }
                    }
                }
                AddDisplay();
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get outputs from xrandr");
            }

            return displays;
        }

        /// <summary>
        /// Converts the collected hex to bytes and returns the value of the first valid
        /// product-name string descriptor, or Unknown Monitor when there is none or its value is
        /// null. Invalid hex throws from HexStringToBytes, which the xrandr parser's catch logs.
        /// </summary>
        internal static string GetMonitorNameFromEdidAsText(string edidAsHex)
        {
            return new EDID(HexStringToBytes(edidAsHex)).Descriptors.FirstOrDefault(d => d.IsValid && d is EDIDParser.Descriptors.StringDescriptor stringDescriptor && stringDescriptor.Type == EDIDParser.Enums.StringDescriptorType.ProductName) is EDIDParser.Descriptors.StringDescriptor productNameDescriptor ? productNameDescriptor?.Value ?? "Unknown Monitor" : "Unknown Monitor";
        }

        /// <summary>
        /// Reads two hex characters per byte, so 00FF gives the bytes 0x00 and 0xFF. An odd length
        /// makes the last Substring run past the end and throw, and non-hex characters make
        /// Convert.ToByte throw.
        /// </summary>
        internal static byte[] HexStringToBytes(string hex)
        {
            var hexLength = hex.Length;
            var byteArray = new byte[hexLength / 2];
            for (var startIndex = 0; startIndex < hexLength; startIndex += 2)
                byteArray[startIndex / 2] = Convert.ToByte(hex.Substring(startIndex, 2), 16);
            return byteArray;
        }

        /// <summary>
        /// Linux enrichment of a specs event. It reads the DMI product name and vendor from sysfs,
        /// logging each failure on its own, and puts display names into the first free of
        /// DisplayMonitor1..4, so at most four are kept and later ones are dropped; slots already
        /// set are not overwritten.
        /// </summary>
        private async Task PlayerSpecsProcessingLinux(IWatchEvent request)
        {
            if (request is SystemSpecsEvent e)
            {
                var details = e.PlayerAdvanceDetails;
                try
                {
                    details.ModelName = File.ReadAllText("/sys/class/dmi/id/product_name").Trim();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to read product name from /sys/class/dmi/id/product_name");
                }

                try
                {
                    details.Manufacturer = File.ReadAllText("/sys/class/dmi/id/sys_vendor").Trim();
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to read manufacturer from /sys/class/dmi/id/sys_vendor");
                }

                foreach (var name in await GetDisplayNamesAndInfosLinux().ConfigureAwait(false))
                {
                    if (details.DisplayMonitor1 is null)
                    {
                        details.DisplayMonitor1 = name.Item1;
                    }
                    else if (details.DisplayMonitor2 is null)
                    {
                        details.DisplayMonitor2 = name.Item1;
                    }
                    else if (details.DisplayMonitor3 is null)
                    {
                        details.DisplayMonitor3 = name.Item1;
                    }
                    else if (details.DisplayMonitor4 is null)
                    {
                        details.DisplayMonitor4 = name.Item1;
                    }
                }
            }
        }

        /// <summary>
        /// Linux enrichment of a health event: fills RAM, CPU temperature, volume and up to four
        /// display names with their mode texts. Each step falls back to a default instead of
        /// aborting: RAM to 0, temperature to null, and the volume keeps its earlier value when the
        /// volume call throws.
        /// </summary>
        private async Task PlayerHealthProcessingLinux(IWatchEvent request)
        {
            if (request is HardwareMonitoringEvent e)
            {
                var details = e.PlayerHealth;
                // MemAvailable and MemTotal in kB, unconverted, or 0 when they cannot be read.
                details.FreeRam = GetValueFromProcMeminfo("MemAvailable");
                details.TotalRam = GetValueFromProcMeminfo("MemTotal");

                details.CPUTemperature = GetCpuTemperatureFromProc();
                try
                {
                    // A null volume reading becomes 0 through GetValueOrDefault; a null
                    // linuxVolumeManager throws here, the exception is caught and VolumeLevel
                    // stays unchanged.
                    details.VolumeLevel = (await linuxVolumeManager!.GetVolume()).GetValueOrDefault();
                }
                catch (Exception ex)
                {
                    logger?.LogWarning(ex, "Failed to get volume level");
                }

                foreach (var name in await GetDisplayNamesAndInfosLinux().ConfigureAwait(false))
                {
                    if (details.DisplayMonitor1 is null)
                    {
                        details.DisplayMonitor1 = name.Item1;
                        details.DisplayMonitor1DisplayInfo = name.Item2;
                    }
                    else if (details.DisplayMonitor2 is null)
                    {
                        details.DisplayMonitor2 = name.Item1;
                        details.DisplayMonitor2DisplayInfo = name.Item2;
                    }
                    else if (details.DisplayMonitor3 is null)
                    {
                        details.DisplayMonitor3 = name.Item1;
                        details.DisplayMonitor3DisplayInfo = name.Item2;
                    }
                    else if (details.DisplayMonitor4 is null)
                    {
                        details.DisplayMonitor4 = name.Item1;
                        details.DisplayMonitor4DisplayInfo = name.Item2;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the reading of the first thermal zone whose type is either of two CPU sensor
        /// names, compared without case; a temp file holding 45000 gives 45.0. Zones are taken in
        /// the order GetDirectories returns them, and null means no matching zone, an unparsable
        /// value or a read error.
        /// </summary>
        private double? GetCpuTemperatureFromProc()
        {
            try
            {
                string thermalDir = "/sys/class/thermal";
                if (Directory.Exists(thermalDir))
                {
                    foreach (var zone in Directory.GetDirectories(thermalDir, "thermal_zone*"))
                    {
                        string typeFile = Path.Combine(zone, "type");
                        if (File.Exists(typeFile))
                        {
                            string type = File.ReadAllText(typeFile).Trim();
                            if (type.Equals("x86_pkg_temp", StringComparison.OrdinalIgnoreCase) ||
                                type.Equals("cpu-thermal", StringComparison.OrdinalIgnoreCase))
                            {
                                string tempFile = Path.Combine(zone, "temp");
                                if (File.Exists(tempFile) &&
                                    double.TryParse(File.ReadAllText(tempFile).Trim(), out double rawTemp))
                                {
                                    return rawTemp / 1000.0; // Convert millidegree to degree Celsius
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.LogWarning(ex, "Failed to parse CPU temperature from /sys/class/thermal");
            }
            return null;
        }

        private async Task SendToServer(PlayerHealth playerHealth)
        {
            await _ServerAccess.SendPlayerHealthAsync(playerHealth).ConfigureAwait(false);
        }

        private async Task SendSpecsToServer(PlayerAdvanceDetails playerAdvanceDetails)
        {
            await _ServerAccess.SendPlayerSpecsAsync(playerAdvanceDetails).ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps fixed drives with a size above zero, excluding mounts whose names start with /sys/
        /// or /boot/. On Windows it narrows the list to at most two: C:\ first, then the drive of
        /// the current directory if it differs, so a current directory on D: gives C:\ and D:\
        /// while one on C: gives only C:\. Elsewhere every remaining drive is returned in DriveInfo
        /// order.
        /// </summary>
        private List<System.IO.DriveInfo> GetDrives()
        {
            var drives = System.IO.DriveInfo.GetDrives()
            .Where(d => d.DriveType == System.IO.DriveType.Fixed
                       && !d.Name.StartsWith("/sys/")
                       && !d.Name.StartsWith("/boot/")
                       && d.TotalSize > 0);


            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // The text before the first backslash is the drive letter with its colon, such as
                // D:, which the StartsWith below matches against D:\.
                string dataDriveLetter = Directory.GetCurrentDirectory().Split('\\')[0];

                List<System.IO.DriveInfo> result = [];
                var windowsDrive = drives.FirstOrDefault(d => d.Name == "C:\\");
                var dataDrive = drives.FirstOrDefault(d => d.Name.StartsWith(dataDriveLetter));

                if (windowsDrive != null)
                {
                    result.Add(windowsDrive);
                }

                // drives is a lazy filter over the single array from GetDrives, so both lookups
                // return the same DriveInfo instance for the same drive and this reference
                // comparison detects a data drive that is C:.
                if (dataDrive != null && windowsDrive != dataDrive)
                {
                    result.Add(dataDrive);
                }

                drives = result;
            }

            return drives.ToList();
        }


        /// <summary>
        /// Builds the platform-independent part of a health snapshot: ids and versions, uptime from
        /// the tick count, disks, and readings from the configured display sensors. Disk and sensor
        /// failures are logged and leave those fields at their defaults.
        /// </summary>
        private async Task<PlayerHealth> GetBasePlayerHealthAsync()
        {
            var playerHealth = new PlayerHealth
            {
                PlayerId = _ServerAccess?.PlayerId ?? 0,
                SnapshotTime = DateTimeOffset.Now,
                NetFrameworkVersion = Environment.Version.ToString(),
                OsVersion = Environment.OSVersion.Version.ToString(),
                Uptime = TimeSpan.FromMilliseconds(Environment.TickCount64),
                TimeDifference = _ServerAccess.TimeDifference
            };
            try
            {
                var drives = GetDrives();

                playerHealth.DrivesInfo = drives.Select(d => new Calvora.EvtaVel.Products.Player.DriveInfo
                {
                    AvailableFreeSpace = d.AvailableFreeSpace,
                    DriveFormat = d.DriveFormat,
                    DriveType = d.DriveType,
                    Name = d.Name,
                    TotalFreeSpace = d.TotalFreeSpace,
                    TotalSize = d.TotalSize,
                    VolumeLabel = d.VolumeLabel
                }).ToList();
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get disks informations");
            }
            try
            {
                // With several displays each field is overwritten in turn, so the last display
                // wins: DisplaySensorStatus always, the optional readings only when present.
                // Display A with humidity 40.6 and display B without humidity leave
                // AmbientHumidity at 41, and Math.Round rounds halves to even, so 40.5 becomes 40.
                foreach (var monitoringInfo in await GetDisplayMonitoringValues().ConfigureAwait(false))
                {
                    playerHealth.DisplaySensorStatus = monitoringInfo.OperationStatus;
                    if (monitoringInfo.InternalTemperature.HasValue)
                    {
                        playerHealth.InternalTemperature = monitoringInfo.InternalTemperature.Value;
                    }
                    if (monitoringInfo.ExternalTemperature.HasValue)
                    {
                        playerHealth.AmbientTemperature = monitoringInfo.ExternalTemperature.Value;
                    }
                    if (monitoringInfo.Humidity.HasValue)
                    {
                        playerHealth.AmbientHumidity = (int)Math.Round(monitoringInfo.Humidity.Value);
                    }
                    if (monitoringInfo.Dewpoint.HasValue)
                    {
                        playerHealth.AmbientDewPoint = monitoringInfo.Dewpoint.Value;
                    }
                    if (monitoringInfo.BatteryChargeLevel.HasValue)
                    {
                        playerHealth.BatteryChargeLevel = (int)Math.Round(monitoringInfo.BatteryChargeLevel.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to display monitoring information");
            }
            return playerHealth;
        }

        /// <summary>
        /// Fills the OS name from the runtime platform, the sizes of the first two drives from
        /// GetDrives and up to three network cards. The DNS lookup below is outside any try, so its
        /// exceptions reach the caller, and PlayerSpecsRequest calls this method before its own
        /// try.
        /// </summary>
        private PlayerAdvanceDetails GetBasePlayerSpecs()
        {
            var playerSpecs = new PlayerAdvanceDetails
            {
                OperatingSystemVersion = Environment.OSVersion.Version.ToString(),
                NetFrameworkVersion = Environment.Version.ToString()
            };

            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.Win32NT:
                case PlatformID.WinCE:
                    playerSpecs.OperatingSystem = "Windows";
                    break;
                case PlatformID.Unix:
                    playerSpecs.OperatingSystem = "GNU/Linux";
                    break;
                case PlatformID.MacOSX:
                    playerSpecs.OperatingSystem = "Mac";
                    break;
            }
            try
            {
                var drives = GetDrives();
                if (drives.Count != 0)
                {
                    // TotalSize is in bytes, and dividing by 1024 twice gives MiB with integer
                    // division, so 1073741824 bytes give 1024. Convert.ToInt32 throws
                    // OverflowException above int.MaxValue, which the catch logs.
                    playerSpecs.Hdd1Size = Convert.ToInt32(drives.ElementAt(0).TotalSize / 1024 / 1024);
                    if (drives.Count > 1)
                    {
                        playerSpecs.Hdd2Size = Convert.ToInt32(drives.ElementAt(1).TotalSize / 1024 / 1024);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to get disks informations");
            }


            string ipaddress = "";
            // This first pass takes the first IPv4 address the host name resolves to, and it stays
            // only when no card is found below; otherwise the first card's address replaces it.
            foreach (IPAddress IP in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (IP.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipaddress = IP.ToString();
                    break;
                }
            }
            playerSpecs.NetworkCard1Ipv4Address = ipaddress;

            playerSpecs.ComputerName = Environment.MachineName;

            // Cards are non-loopback interfaces with an IPv4 unicast address, ordered so
            // interfaces that are up come first, then those with more gateways, then by ascending
            // IPv4 interface index, where a null index sorts before any number. The first three
            // fill NetworkCard1..3, so an up card with a gateway ranks above an up card without
            // one.
            var cards = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                i.GetIPProperties()?.UnicastAddresses.Any(a => a.Address?.AddressFamily == AddressFamily.InterNetwork) == true)
                    .OrderByDescending(i => i.OperationalStatus == OperationalStatus.Up)
                    .ThenByDescending(i => i.GetIPProperties().GatewayAddresses.Count)
                    .ThenBy(i => i.GetIPProperties().GetIPv4Properties()?.Index)
                    .ToList();

            if (cards.Count > 0)
            {
                playerSpecs.NetworkCard1 = cards[0].Description;
                playerSpecs.NetworkCard1Ipv4Address = cards[0].GetIPProperties().UnicastAddresses.FirstOrDefault(i => i.Address?.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
                playerSpecs.NetworkCard1MacAddress = cards[0].GetPhysicalAddress().ToString();

            }

            if (cards.Count > 1)
            {
                playerSpecs.NetworkCard2 = cards[1].Description;
                playerSpecs.NetworkCard2Ipv4Address = cards[1].GetIPProperties().UnicastAddresses.FirstOrDefault(i => i.Address?.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
                playerSpecs.NetworkCard2MacAddress = cards[1].GetPhysicalAddress().ToString();
            }
            if (cards.Count > 2)
            {
                playerSpecs.NetworkCard3 = cards[2].Description;
                playerSpecs.NetworkCard3Ipv4Address = cards[2].GetIPProperties().UnicastAddresses.FirstOrDefault(i => i.Address?.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
                playerSpecs.NetworkCard3MacAddress = cards[2].GetPhysicalAddress().ToString();
            }

            return playerSpecs;
        }

        /// <summary>
        /// Queries, one after another, the sensor of every configured display whose ComConfig is
        /// not None, and stamps each reading with the display's PlayerId and Id. Teleste displays
        /// reuse their cached wrapper; the other kinds get a new wrapper per call and are skipped
        /// when they have no IP address. An exception from any sensor ends the whole list:
        /// GetBasePlayerHealthAsync catches it, the other callers do not.
        /// </summary>
        private async Task<List<DisplayMonitoringValues>> GetDisplayMonitoringValues()
        {
            var monitoringValues = new List<DisplayMonitoringValues>();
            foreach (var display in displays?.Where(d => d.ComConfig != EDisplayModel.None) ?? Enumerable.Empty<DisplayDefinition>())
            {
                switch (display.ComConfig)
                {
                    case EDisplayModel.Teleste:
                        {
                            var valuesInfo = await GetTelesteSensorWrapperForDisplay(display.IpAddress ?? "").GetScreenCurrentStatus().ConfigureAwait(false);
                            valuesInfo.PlayerId = display.PlayerId;
                            valuesInfo.DisplayId = display.Id;
                            monitoringValues.Add(valuesInfo);
                            break;
                        }
                    case EDisplayModel.WatchdogAttached:
                        {
                            if (string.IsNullOrEmpty(display.IpAddress))
                            {
                                break;
                            }
                            var valuesInfo = await new WatchdogSensorWrapper(display.IpAddress!).GetScreenCurrentStatus().ConfigureAwait(false);
                            valuesInfo.PlayerId = display.PlayerId;
                            valuesInfo.DisplayId = display.Id;
                            monitoringValues.Add(valuesInfo);
                            break;
                        }
                    case EDisplayModel.RoomAlert:
                        {
                            if (string.IsNullOrEmpty(display.IpAddress))
                            {
                                break;
                            }
                            var valuesInfo = await new RoomAlertSensorWrapper(display.IpAddress!).GetScreenCurrentStatus().ConfigureAwait(false);
                            valuesInfo.PlayerId = display.PlayerId;
                            valuesInfo.DisplayId = display.Id;
                            monitoringValues.Add(valuesInfo);
                            break;
                        }
                    case EDisplayModel.LedNet:
                        {
                            if (string.IsNullOrEmpty(display.IpAddress))
                            {
                                break;
                            }
                            var valuesInfo = await new LedNetSensorWrapper(display.IpAddress!).GetScreenCurrentStatus().ConfigureAwait(false);
                            valuesInfo.PlayerId = display.PlayerId;
                            valuesInfo.DisplayId = display.Id;
                            monitoringValues.Add(valuesInfo);
                            break;
                        }
                    default:
                        break;
                }
            }
            return monitoringValues;
        }

        /// <summary>
        /// One wrapper per IP address. The lock makes lookup and add a single step, so one address
        /// never ends up with two wrappers and two input subscriptions.
        /// </summary>
        private Dictionary<string, TelesteSensorWrapper> telesteSensorWrappers = [];
        /// <summary>
        /// Returns the cached wrapper or creates, caches and starts input monitoring on a new one.
        /// An empty address is passed to the wrapper as null but cached under the empty-string key.
        /// Digital input changes become key events: state LOW sends key down and press, HIGH sends
        /// key up, and any other state sends nothing.
        /// </summary>
        private TelesteSensorWrapper GetTelesteSensorWrapperForDisplay(string ipAddress)
        {
            lock (telesteSensorWrappers)
            {
                if (telesteSensorWrappers.TryGetValue(ipAddress, out TelesteSensorWrapper? wrapper))
                {
                    return wrapper;
                }
                var res = new TelesteSensorWrapper(!string.IsNullOrEmpty(ipAddress) ? ipAddress : null, logger);
                telesteSensorWrappers.Add(ipAddress, res);

                res.RegisterDigitalInputsMonitoring();
                res.OnDigitalInputChanged += (s, e) =>
                {
                    // Input numbers count from the letter A, so input 0 gives A and input 2 gives
                    // C.
                    var key = char.ConvertFromUtf32(e.InputNumber + (int)'A');
                    if (e.State == "LOW")
                    {
                        _EventsDispatcher.DispatchEvent(new DisplaySoftwareEvent(DisplaySoftwareEvent.SubTypesList.KeyPress) { Data = key, SendKeyDown = true, SendKeyPress = true, SendKeyUp = false });
                        logger.LogInformation("Teleste Digital input {value} is pressed, sending keydown {key}", e.InputNumber, key);
                    }
                    else if (e.State == "HIGH")
                    {
                        _EventsDispatcher.DispatchEvent(new DisplaySoftwareEvent(DisplaySoftwareEvent.SubTypesList.KeyPress) { Data = key, SendKeyDown = false, SendKeyPress = false, SendKeyUp = true });
                        logger.LogInformation("Teleste Digital input {value} is released, sending keyup {key}", e.InputNumber, key);
                    }
                };

                return res;
            }
        }

        /// <summary>
        /// Per display, an OK reading goes to the server only when HasChanged reports a difference
        /// from the stored one. An error reading is logged and sent unless the stored reading has
        /// the same status and was captured less than an hour before now. The new reading then
        /// replaces the stored one, sent or not.
        /// </summary>
        private async Task DisplayMonitoringRequest(IWatchEvent request)
        {
            var monitoringValues = await GetDisplayMonitoringValues().ConfigureAwait(false);
            foreach (var values in monitoringValues)
            {
                DisplayMonitoringValues? current = null;
                if (request.EventSource == IWatchEventSource.OnDemand)
                {
                    values.OnDemand = true;
                }
                if (lastMonitoringValuesByDisplay.TryGetValue(values.DisplayId, out var info))
                {
                    current = info;
                }
                if (values.OperationStatus == DisplaySensorStatusResponse.OK)
                {
                    if (values.HasChanged(current))
                    {
                        await _ServerAccess.SendDisplayMonitoringValuesAsync(values).ConfigureAwait(false);
                    }
                }
                else
                {
                    logger.LogError(values.Exception, "Error retrieving display sensor data {ResponseDetails}", values.ResponseDetails ?? "");
                    var forceSend = true;
                    // With readings every five minutes and the same error status persisting, each
                    // new error is compared with the previous reading, captured five minutes
                    // earlier, so it is held back; because every reading replaces the stored one,
                    // the hour is counted from the previous reading rather than from the last
                    // reading sent.
                    if (current is not null && current.OperationStatus == values.OperationStatus)
                    {
                        //same exception within 1 hour => don't send
                        if (current.CaptureDate.AddHours(1) > DateTime.Now)
                        {
                            forceSend = false;
                        }
                    }
                    if (forceSend)
                    {
                        await _ServerAccess.SendDisplayMonitoringValuesAsync(values).ConfigureAwait(false);
                    }
                }
                if (lastMonitoringValuesByDisplay.ContainsKey(values.DisplayId))
                {
                    lastMonitoringValuesByDisplay[values.DisplayId] = values;
                }
                else
                {
                    lastMonitoringValuesByDisplay.Add(values.DisplayId, values);
                }
            }

        }

        /// <summary>
        /// Parses the command parameter as an invariant-culture integer and passes it to the
        /// wrapper of the first EDisplayModel.Teleste display. The result is 1 on failure, meaning
        /// no such display, a value that does not parse or an exception, and 0 on success; a
        /// missing display is logged with the same parse message.
        /// </summary>
        private async Task AdjustBrightness(IWatchEvent e)
        {
            if (e is IWatchCommand)
            {
                bool error = false;
                var display = displays?.FirstOrDefault(d => d.ComConfig == EDisplayModel.Teleste);
                if (int.TryParse((e as IWatchCommand)!.Parameters, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var lev) && display is not null)
                {
                    try
                    {
                        logger.LogInformation("Adjusting brigthness on screen, value: {TargetBrightnessLevel}", lev);

                        await GetTelesteSensorWrapperForDisplay(display.IpAddress ?? "").AdjustBrightness(lev).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed adjusting brigthness on screen");
                        error = true;
                    }
                }
                else
                {
                    error = true;
                    logger.LogError("Could not parse brightness value");
                }
                (e as IWatchCommand)!.AddResult(error ? 1 : 0);
            }
        }

        /// <summary>
        /// Sets the volume from an integer parameter parsed with the current culture. The result is
        /// 0 after SetVolume completes and 1 when the parameter is not an integer; an exception
        /// from SetVolume reaches the dispatcher without any result being added.
        /// </summary>
        private async Task AdjustVolumeLinux(IWatchEvent e)
        {
            if(e is not IWatchCommand cmd)
            {
                return;
            }
            if (int.TryParse(cmd.Parameters, out var volume))
            {
                await linuxVolumeManager!.SetVolume(volume);
                cmd.AddResult(0);
            }
            else
            {
                cmd.AddResult(1);
            }
        }

        /// <summary>
        /// Tries each terminal in order, probing with IsToolAvailable and starting the first one
        /// found with no arguments. A start failure moves on to the next terminal, and result 1 is
        /// added only when none could be started. Each attempt runs which and the probe again,
        /// since the display-tool cache does not cover terminals.
        /// </summary>
        private async Task LaunchShellLinux(IWatchEvent e)
        {
            if (e is not IWatchCommand cmd)
                return;
            foreach (var (terminalBinName, args) in TERMINAL_BIN_NAMES)
            {
                if (await IsToolAvailable(terminalBinName, args))
                {
                    try
                    {
                        Process.Start(terminalBinName);
                        cmd.AddResult(0);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to launch shell using {terminalBinName}", terminalBinName);
                        continue;
                    }
                    return;
                }
            }
            cmd.AddResult(1);
        }

        /// <summary>
        /// With parameter ONLYIFUPDATE it reboots only when the reboot-required marker file exists;
        /// any other parameter reboots unconditionally. The result is 0 when systemctl could be
        /// started and 1 when the delayed /sbin/reboot path was taken, and nothing is added when
        /// ONLYIFUPDATE finds no marker.
        /// </summary>
        private Task RestartComputerHandlerLinux(IWatchEvent e)
        {
            if (e is IWatchCommand)
            {
                if (((IWatchCommand)e).Parameters == "ONLYIFUPDATE" && CheckRebootRequired()
                     || ((IWatchCommand)e).Parameters != "ONLYIFUPDATE")
                {
                    if (RebootComputer(15))
                    {
                        ((IWatchCommand)e).AddResult(1);
                    }
                    else
                    {
                        ((IWatchCommand)e).AddResult(0);
                    }

                }
            }
            return Task.CompletedTask;
        }

        private bool CheckRebootRequired()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && (System.IO.File.Exists("/var/run/reboot-required"));
        }

        /// <summary>
        /// Asks systemctl to reboot after the given number of seconds, so 15 gives the argument
        /// reboot --when="+15 second". If starting systemctl throws, a background task waits the
        /// same time and runs /sbin/reboot. The return value reflects only the systemctl attempt:
        /// false once that process was started and true otherwise, since the task changes the local
        /// only after the return. On other platforms it does nothing and returns true.
        /// </summary>
        public bool RebootComputer(int time)
        {
            bool needToReboot = true;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                logger.LogInformation("Rebooting computer in {seconds} seconds...", time);
                try
                {
                    Process.Start("systemctl", $"reboot --when=\"+{time} second\"");

                    needToReboot = false;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error while calling reboot using systemctl");
                }

                if (needToReboot)
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            await Task.Delay(time * 1000).ConfigureAwait(false);
                            Process.Start("/sbin/reboot");
                            needToReboot = false;
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Error while calling /sbin/reboot");
                        }
                    });
                }
            }

            return needToReboot;
        }

        /// <summary>
        /// Tracks whether CloseDisplay last turned the outputs off; it is read and written only
        /// while _DisplaySemaphore is held, and OpenDisplay resets it.
        /// </summary>
        private bool _displayIsClose = false;
        /// <summary>
        /// Turns every wlr-randr output on. Without wlr-randr it throws NotImplementedException
        /// back to the dispatcher. Unlike CloseDisplay it does not check _displayIsClose, so each
        /// Open sends --on to every connector again.
        /// </summary>
        private async Task OpenDisplay(IWatchEvent e)
        {
            await ValidateDisplayTools();
            if (!wlrrandrAvailable)
            {
                throw new NotImplementedException("Turning off displays is currently only supported on Wayland");
            }
            await _DisplaySemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                _displayIsClose = false;
            
                foreach (var connector in await GetDisplaysOutputsUsingWlrRandr())
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = WLR_RANDR_BIN_NAME,
                        Arguments = $"--output {connector} --on",
                        RedirectStandardOutput = false,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };

                    using var process = new Process { StartInfo = startInfo };
                    process.Start();
                    await process.WaitForExitAsync();

                }
            }
            finally
            {
                _DisplaySemaphore.Release();
            }
        }

        /// <summary>
        /// Turns every output off once; a second Close while _displayIsClose is true does nothing
        /// until an Open resets it. The flag is set before the outputs are switched, so it stays
        /// true if a wlr-randr call throws.
        /// </summary>
        private async Task CloseDisplay(IWatchEvent e)
        {
            await ValidateDisplayTools();
            if (!wlrrandrAvailable)
            {
                throw new NotImplementedException("Turning off displays is currently only supported on Wayland");
            }
            await _DisplaySemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!_displayIsClose)
                {
                    _displayIsClose = true;

                    foreach (var connector in await GetDisplaysOutputsUsingWlrRandr())
                    {
                        var startInfo = new ProcessStartInfo
                        {
                            FileName = WLR_RANDR_BIN_NAME,
                            Arguments = $"--output {connector} --off",
                            RedirectStandardOutput = false,
                            RedirectStandardError = true,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        };

                        using var process = new Process { StartInfo = startInfo };
                        process.Start();
                        await process.WaitForExitAsync();

                    }
                }
            }
            finally
            {
                _DisplaySemaphore.Release();
            }
        }

        #region IDisposable Support
        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Only the first call does anything; with disposing true it sets the dispatcher,
        /// scheduler, server access and logger references to null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this._EventsDispatcher = null!;
                    this._EventsScheduler = null!;
                    this._ServerAccess = null!;
                    this.logger = null!;
                }

                disposedValue = true;
            }
        }

        public override void Dispose()
        {
            Dispose(true);
        }


        #endregion



        /// <summary>
        /// Returns the number on the named /proc/meminfo line in the file's own units, kB for the
        /// memory lines, so "MemAvailable:    8123456 kB" gives 8123456. The name is matched with
        /// its colon, so it cannot match a longer key that starts with it. A missing file or line
        /// or a value that does not parse gives 0.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private double GetValueFromProcMeminfo(string valueName)
        {
            try
            {
                string memInfoFile = "/proc/meminfo";
                if (File.Exists(memInfoFile))
                {
                    var infoLines = File.ReadAllLines(memInfoFile);
                    foreach (var line in infoLines)
                    {
                        if (line.StartsWith($"{valueName}:", StringComparison.OrdinalIgnoreCase))
                        {
                            var valueParts = line.Split([' '], StringSplitOptions.RemoveEmptyEntries);
                            if (valueParts.Length >= 2 && double.TryParse(valueParts[1], out double val))
                            {
                                return val;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.LogWarning(ex, "Failed to parse /proc/meminfo for MemAvailable");
            }
            return 0;
        }
    }
}
