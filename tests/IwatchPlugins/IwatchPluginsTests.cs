using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.Core;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Iwatch.Events;
using Calvora.EvtaVel.Iwatch.Plugins.HardwareMonitoring;
using Calvora.EvtaVel.Iwatch.Plugins.LogFilesSender;
using Calvora.EvtaVel.Iwatch.Plugins.MonitorState;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.Iwatch;
using Xunit;

namespace Program.Tests.IwatchPlugins
{
    // Shares the Iwatch collection: both set GlobalConfiguration, and these tests move the working
    // directory, which the plug-ins' relative "logs" and "data" folders resolve against.
    [Collection("Iwatch")]
    public class IwatchPluginsTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets its own recorders and
        /// dispatcher.
        /// </summary>
        private readonly RecordingServerAccess server = new RecordingServerAccess();
        private readonly RecordingScheduler scheduler = new RecordingScheduler();
        private readonly EventsDispatcher dispatcher = new EventsDispatcher(NullLogger.Instance);

        private static async Task InFolder(Func<string, Task> test)
        {
            // A fresh temporary folder per test, which becomes both the GlobalConfiguration root
            // and the working directory.
            var dir = Path.Combine(Path.GetTempPath(), "iwatch-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            GlobalConfiguration.Initialize(dir);
            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            // The finally block restores the previous working directory even when an assertion
            // fails.
            try { await test(dir); }
            finally { Directory.SetCurrentDirectory(previous); }
        }

        /// <summary>
        /// Initialize comes before Run. A new PlayerStatusManager over the same access is made
        /// unless the test passes its own to inspect alerts.
        /// </summary>
        private T Start<T>(T plugin, IServerAccess access = null, PlayerStatusManager manager = null) where T : IWatchPlugin
        {
            var serverAccess = access ?? server;
            plugin.Initialize(dispatcher, scheduler, serverAccess, new IwatchPlayerConfig(), new HttpClient(), manager ?? new PlayerStatusManager(serverAccess, NullLogger.Instance), NullLogger.Instance);
            plugin.Run();
            return plugin;
        }

        /// <summary>
        /// A single entry. In these tests a window wholly in the past makes MonitorState close the
        /// displays, and one spanning now makes it open them.
        /// </summary>
        private static PlayerDisplayOnOffSchedule OnBetween(DateTime start, DateTime end)
        {
            var schedule = new PlayerDisplayOnOffSchedule();
            schedule.Entries.Add(new ScheduleEntry { Start = start, End = end });
            return schedule;
        }

        [Fact]
        public async Task MonitorState_closes_displays_outside_the_schedule_and_a_close_command_holds_them_off()
        {
            await InFolder(async dir =>
            {
                var states = new List<string>();
                // Records the SubType of each MonitorStateEvent, such as Close and Open.
                dispatcher.Subscribe(e => { lock (states) states.Add(e.SubType); return Task.CompletedTask; }, MonitorStateEvent.TypeName);
                server.Schedule = OnBetween(DateTime.Now.AddHours(-3), DateTime.Now.AddHours(-2));
                Start(new MonitorState());
                // Run is expected to register the per-minute applier job under the plug-in's full
                // type name.
                Assert.Contains((typeof(MonitorState).FullName, "DisplayOnOffApplierEvent"), scheduler.Registered);
                // The event the scheduler would raise each minute; the test dispatches it by hand.
                var minute = new IWatchEvent(typeof(MonitorState).FullName, "DisplayOnOffApplierEvent");

                // The schedule loads in the background; the minute check does nothing until it has.
                Assert.True(await IwatchTestServer.WaitFor(() => { dispatcher.DispatchEventAsync(minute).Wait(); lock (states) return states.Contains("Close"); }));
                // Marker files are written to the working directory, which InFolder set to dir.
                Assert.True(File.Exists(Path.Combine(dir, "monitor_off")));
                Assert.False(File.Exists(Path.Combine(dir, "monitor_forced_off")));

                // CloseDisplay succeeds with ResultCode 0 and adds the forced-off marker on top of
                // the scheduled one.
                var close = new IWatchCommand { SubType = "CloseDisplay" };
                await dispatcher.DispatchEventAsync(close);
                Assert.Equal(0, close.Results.Single().ResultCode);
                Assert.True(File.Exists(Path.Combine(dir, "monitor_forced_off")));

                // Now the schedule says on, but the forced marker keeps the timetable out.
                server.Schedule = OnBetween(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
                // ForceUpdate is dispatched so the changed schedule is in effect before the next
                // minute tick.
                await dispatcher.DispatchEventAsync(new IWatchCommand { SubType = "ForceUpdate" });
                lock (states) states.Clear();
                await dispatcher.DispatchEventAsync(minute);
                // While forced off, the minute tick raises no state event even though the schedule
                // now says on.
                lock (states) Assert.Empty(states);

                // OpenDisplay lifts the force: it raises Open and removes both markers.
                var open = new IWatchCommand { SubType = "OpenDisplay" };
                await dispatcher.DispatchEventAsync(open);
                Assert.Equal(0, open.Results.Single().ResultCode);
                lock (states) Assert.Equal(new[] { "Open" }, states);
                Assert.False(File.Exists(Path.Combine(dir, "monitor_off")));
                Assert.False(File.Exists(Path.Combine(dir, "monitor_forced_off")));
            });
        }

        [Fact]
        public async Task Scheduled_close_and_open_switch_the_outputs_of_a_headless_sway_through_HardwareMonitoring()
        {
            await InFolder(async dir =>
            {
                // sway refuses to run as root, so root starts it as nobody in a runtime folder of nobody's.
                var run = Directory.CreateDirectory(Path.Combine(dir, "run")).FullName;
                // The runtime folder is restricted to its owner (mode 0700).
                File.SetUnixFileMode(run, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                var root = Environment.UserName == "root";
                if (root) Process.Start("chown", new[] { "65534:65534", run }).WaitForExit();
                // When running as root, setpriv switches to uid and gid 65534 and clears
                // supplementary groups before running sway. -d turns on debug logging, and -c
                // /dev/null gives an empty configuration.
                var info = new ProcessStartInfo(root ? "setpriv" : "sway") { RedirectStandardError = true };
                foreach (var arg in ((root ? "--reuid=65534 --regid=65534 --clear-groups sway " : "") + "-d -c /dev/null").Split(' '))
                    info.ArgumentList.Add(arg);
                info.Environment["XDG_RUNTIME_DIR"] = run;
                // The headless wlroots backend with the software pixman renderer and no input
                // devices needs no GPU, screen or keyboard.
                info.Environment["WLR_BACKENDS"] = "headless";
                info.Environment["WLR_RENDERER"] = "pixman";
                info.Environment["WLR_LIBINPUT_NO_DEVICES"] = "1";
                var log = new StringBuilder();
                bool Logged(string line) { lock (log) return log.ToString().Contains(line); }
                using var sway = Process.Start(info);
                // stderr is collected under a lock, and Logged searches it for sway's output
                // messages.
                sway.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
                sway.BeginErrorReadLine();
                // Saved so the finally block can restore it.
                var runtimeDir = Environment.GetEnvironmentVariable("XDG_RUNTIME_DIR");
                try
                {
                    // Waits until sway has turned on its headless output and created its wayland-N
                    // socket. On failure the log becomes the assertion message.
                    Assert.True(await IwatchTestServer.WaitFor(() => Logged("Turning on output HEADLESS-1") && Directory.GetFiles(run, "wayland-?").Any()), log.ToString());
                    Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", run);
                    // Points this process, and any tool it starts, at the headless compositor.
                    Environment.SetEnvironmentVariable("WAYLAND_DISPLAY", Path.GetFileName(Directory.GetFiles(run, "wayland-?")[0]));
                    Start(new HardwareMonitoring());
                    server.Schedule = OnBetween(DateTime.Now.AddHours(-3), DateTime.Now.AddHours(-2));
                    Start(new MonitorState());
                    var minute = new IWatchEvent(typeof(MonitorState).FullName, "DisplayOnOffApplierEvent");

                    // The compositor gets wlr-randr's request to turn the output off, then on.
                    Assert.True(await IwatchTestServer.WaitFor(() => { dispatcher.DispatchEventAsync(minute).Wait(); return Logged("Turning off output HEADLESS-1"); }), log.ToString());
                    // Cleared so the later "Turning on" match cannot be the startup message.
                    lock (log) log.Clear();
                    server.Schedule = OnBetween(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
                    await dispatcher.DispatchEventAsync(new IWatchCommand { SubType = "ForceUpdate" });
                    await dispatcher.DispatchEventAsync(minute);
                    Assert.True(await IwatchTestServer.WaitFor(() => Logged("Turning on output HEADLESS-1")), log.ToString());
                }
                finally
                {
                    // Restored before sway is killed, so later tests do not reach for the dead
                    // compositor.
                    Environment.SetEnvironmentVariable("WAYLAND_DISPLAY", null);
                    Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", runtimeDir);
                    sway.Kill();
                }
            });
        }

        [Fact]
        public async Task LogFilesSender_zips_logs_and_data_and_uploads_them_to_the_server()
        {
            await InFolder(async dir =>
            {
                // Two text logs, one of them in a subfolder, plus a .json log that must be left
                // out; both data files must be included.
                Directory.CreateDirectory("logs/iclient");
                File.WriteAllText("logs/iClient_log-20240101.txt", "client log");
                File.WriteAllText("logs/iclient/http.txt", "http log");
                File.WriteAllText("logs/ignored.json", "{}");
                Directory.CreateDirectory("data");
                File.WriteAllText("data/players.json", "{}");
                File.WriteAllBytes("data/iclient.db", new byte[] { 1, 2, 3 });

                using var api = new IwatchTestServer();
                // A real ApiServerAccess against IwatchTestServer, so the multipart upload can be
                // read back as text.
                var access = new ApiServerAccess(new HttpClient(), api.Url, NullLogger.Instance, null, null) { PlayerId = 3 };
                Start(new LogFilesSender(), access);

                var command = new IWatchCommand { SubType = "GetLogFile" };
                await dispatcher.DispatchEventAsync(command);

                Assert.Equal(0, command.Results.Single().ResultCode);
                var post = Assert.Single(api.Seen(), r => r.Method == "POST");
                Assert.Equal("/api/players/3/logfiles", post.PathAndQuery);
                // Zip entry names are stored as plain text, so the multipart body shows which files went in.
                Assert.Contains("PK", post.Body);
                // Data files keep their data/ prefix, while log files are named relative to the
                // logs folder.
                foreach (var entry in new[] { "data/iclient.db", "data/players.json", "iClient_log-20240101.txt", "iclient/http.txt" })
                    Assert.Contains(entry, post.Body);
                Assert.DoesNotContain("ignored.json", post.Body);
            });
        }

        [Fact]
        public async Task LogFilesSender_reports_failure_when_there_is_no_logs_folder()
        {
            await InFolder(async dir =>
            {
                // The fresh folder has no logs folder, so GetLogFile is expected to report
                // ResultCode 1.
                Start(new LogFilesSender());
                var command = new IWatchCommand { SubType = "GetLogFile" };
                await dispatcher.DispatchEventAsync(command);
                Assert.Equal(1, command.Results.Single().ResultCode);
            });
        }

        [Fact]
        public async Task HardwareMonitoring_sends_health_and_specs_read_from_the_system()
        {
            await InFolder(async dir =>
            {
                Start(new HardwareMonitoring());

                // SendToServer sends health and Request asks for system specs. The recording
                // server captures the payload objects, which are filtered by type below.
                await dispatcher.DispatchEventAsync(new HardwareMonitoringEvent(HardwareMonitoringEvent.SubTypesList.SendToServer));
                await dispatcher.DispatchEventAsync(new SystemSpecsEvent(SystemSpecsEvent.SubTypesList.Request));

                var health = server.Seen().OfType<PlayerHealth>().Single();
                Assert.Equal(3, health.PlayerId);
                // The values come from the live system, so only their presence and sign are
                // checked.
                Assert.True(health.FreeRam > 0);
                Assert.NotEmpty(health.DrivesInfo);
                var specs = server.Seen().OfType<PlayerAdvanceDetails>().Single();
                Assert.True(specs.TotalRam > 0);
                Assert.False(string.IsNullOrEmpty(specs.ProcessorBrand));
            });
        }

        [Fact]
        public async Task HardwareMonitoring_health_gives_the_memory_alert_the_total_from_meminfo()
        {
            await InFolder(async dir =>
            {
                using var manager = new PlayerStatusManager(server, NullLogger.Instance);
                // A maximum of 0 means any free-memory reading exceeds it, which yields an alert
                // to inspect.
                manager.SetAlertThresholds(new List<ThresholdsConfigurationThreshold> { new ThresholdsConfigurationThreshold { AlertCode = AlertCode.FreeMemory, MinValue = 0, MaxValue = 0 } });
                Start(new HardwareMonitoring(), manager: manager);

                // Request collects a health sample into the manager, and validation then sends the
                // alert payload.
                await dispatcher.DispatchEventAsync(new HardwareMonitoringEvent(HardwareMonitoringEvent.SubTypesList.Request));
                await manager.ValidatePlayerHealthsAsync();

                var alert = server.Seen().OfType<AlertPayload>().Single().ActiveAlerts.OfType<FreeMemoryPlayerAlert>().Single();
                // MemTotal is given in kB, so a line "MemTotal: 16384000 kB" must give a
                // TotalMemory of 16384000 × 1024 = 16777216000 bytes.
                var memTotal = long.Parse(File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
                Assert.Equal(memTotal * 1024, alert.TotalMemory);
                Assert.InRange(alert.FreeMemory.Value, 1, alert.TotalMemory);
            });
        }

        [Fact]
        public async Task HardwareMonitoring_reads_a_room_sensor_and_sends_its_values_in_celsius()
        {
            await InFolder(async dir =>
            {
                using var device = new IwatchTestServer();
                // The sensor reports in Fahrenheit. (F − 32) × 5/9 turns 212 into 100, 32 into 0
                // and a dew point of 50 into 10; humidity 40.5 stays as it is. The disconnected
                // Ext Sensor 2 is not used.
                device.Routes["/status.json"] = "{\"general\":{\"temperatureScale\":\"F\"},\"digitalSensors\":[" +
                    "{\"label\":\"Internal Sensor\",\"connected\":true,\"temperature\":212}," +
                    "{\"label\":\"Ext Sensor 1\",\"connected\":true,\"temperature\":32,\"humidity\":40.5,\"dewPoint\":50}," +
                    "{\"label\":\"Ext Sensor 2\",\"connected\":false,\"temperature\":99}]}";
                Start(new HardwareMonitoring());
                // A RoomAlert display whose IpAddress is the whole test-server URL, so the status
                // request goes to /status.json there.
                var display = new DisplayDefinition { Id = 7, PlayerId = 3, ComConfig = EDisplayModel.RoomAlert, IpAddress = device.Url };
                // Hands the plug-in its display list before it is asked to send values.
                await dispatcher.DispatchEventAsync(new DisplaysUpdateEvent(new List<DisplayDefinition> { display }.AsReadOnly()));

                await dispatcher.DispatchEventAsync(new DisplayMonitoringEvent(DisplayMonitoringEvent.SubTypesList.SendToServer));

                var values = server.Seen().OfType<DisplayMonitoringValues>().Single();
                Assert.Equal(DisplaySensorStatusResponse.OK, values.OperationStatus);
                Assert.Equal(7, values.DisplayId);
                Assert.Equal(100m, values.InternalTemperature);
                Assert.Equal(0m, values.ExternalTemperature);
                Assert.Equal(40.5m, values.Humidity);
                Assert.Equal(10m, values.Dewpoint);
            });
        }
    }
}
