/*
 * Integration tests for the Iwatch player agent, run against IwatchTestServer. NewDataFolder gives
 * each test a fresh data folder and points GlobalConfiguration at it. NewServer seeds the
 * configuration, alert-threshold, display and command routes for one fixed player id. NewCore
 * builds an IWatchCore with a token provider that never calls out. The tests cover the run loop
 * and its cache files, an offline start, command scheduling and result posting, screenshots under
 * a virtual X screen, the named-pipe channel with the player, alert thresholds in
 * PlayerStatusManager, and the conversion of RRULEs into Quartz triggers. The class sits in the
 * Iwatch collection, so xUnit does not run it alongside other classes of that collection.
 * GlobalConfiguration is set through a static call and the Quartz scheduler is looked up by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Iwatch;
using Calvora.EvtaVel.Iwatch.Core;
using Calvora.EvtaVel.Iwatch.Core.Scheduler;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Products.Player;
using Calvora.Identity;
using H.Formatters;
using H.Pipes;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace Program.Tests.Iwatch
{
    [Collection("Iwatch")]
    public class IwatchTests
    {
        /// <summary>
        /// Used in every route and passed to SetPlayerId, so the core's requests match the seeded
        /// routes.
        /// </summary>
        private const long PlayerId = 3;

        /// <summary>
        /// Always reports a valid, constant token, so server access never needs an identity server.
        /// RefreshEvent is never raised.
        /// </summary>
        private class FixedTokenProvider : ITokenProvider
        {
            public string AccessToken => "test-token";
            public DateTimeOffset? LastValidTokenDate => null;
            public TimeSpan? TimeDifference => null;
            public IEnumerable<Claim> LastValidTokenClaims => null;
            public bool Valid => true;
            public event EventHandler RefreshEvent;
            public void Dispose() { }
            public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default) => Task.FromResult(AccessToken);
        }

        private static string NewDataFolder()
        {
            // The Guid keeps runs apart. Initialize runs before the core is built, so the cache
            // files land under this folder.
            var dir = Path.Combine(Path.GetTempPath(), "iwatch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            GlobalConfiguration.Initialize(dir);
            return dir;
        }

        private static IwatchTestServer NewServer(params PlayerCommand[] commands)
        {
            var server = new IwatchTestServer();
            // A CommandsInterval of 1 keeps command polling short enough for the run-loop test to
            // see two polls within WaitFor's 15 seconds.
            server.Routes[$"/api/players/{PlayerId}/iwatchconfig"] = JsonConvert.SerializeObject(new IwatchPlayerConfig { CommandsInterval = 1 });
            // One CPU threshold, which the run-loop test later reads back from the cache file.
            server.Routes[$"/api/players/{PlayerId}/alertthresholds"] = JsonConvert.SerializeObject(new List<ThresholdsConfigurationThreshold> { new ThresholdsConfigurationThreshold { AlertCode = AlertCode.CpuLoad, MinValue = 0, MaxValue = 80 } });
            // No displays by default; the tests that need displays overwrite this route.
            server.Routes[$"/api/players/{PlayerId}/displays"] = "[]";
            server.Routes[$"/api/players/{PlayerId}/commands"] = JsonConvert.SerializeObject(commands.ToList());
            return server;
        }

        private static IWatchCore NewCore(string url, string dataFolder)
        {
            // The scheduler of the test before shuts down in the background (standby first); wait until it is gone.
            for (int i = 0; i < 100 && new StdSchedulerFactory().GetScheduler("QuartzScheduler").Result?.InStandbyMode == true; i++)
                Thread.Sleep(50);
            // ServerAccessUrl is set in the initializer, so it is in place when CreateServerAccess
            // runs.
            var core = new IWatchCore(Path.Combine(dataFolder, "iWatchPlugins"), dataFolder, NullLogger.Instance) { ServerAccessUrl = url };
            core.SetPlayerId(PlayerId);
            core.CreateServerAccess(new FixedTokenProvider());
            return core;
        }

        [Fact]
        public async Task Run_loop_reads_configuration_and_thresholds_from_server_caches_them_and_polls_commands()
        {
            var data = NewDataFolder();
            using var server = NewServer();
            var core = NewCore(server.Url, data);
            try
            {
                // RunAsync returns after setup while polling goes on in the background, so the
                // test waits on requests rather than on RunAsync.
                await core.RunAsync();

                // At least two command polls show that the loop repeats rather than running once.
                Assert.True(await IwatchTestServer.WaitFor(() => server.Seen().Count(r => r.PathAndQuery.StartsWith($"/api/players/{PlayerId}/commands")) >= 2));
                var cached = JsonConvert.DeserializeObject<List<ThresholdsConfigurationThreshold>>(File.ReadAllText(Path.Combine(data, "iwatchCache", "AlertsThreshold.json")));
                Assert.Equal(AlertCode.CpuLoad, Assert.Single(cached).AlertCode);
                Assert.Equal(1, JsonConvert.DeserializeObject<IwatchPlayerConfig>(File.ReadAllText(Path.Combine(data, "iwatchCache", "IwatchConfiguration.json"))).CommandsInterval);
            }
            finally
            {
                // Dispose returns a task; it is awaited so the scheduler shutdown starts before
                // the next test's NewCore waits on it.
                await core.Dispose();
            }
        }

        [Fact]
        public async Task Offline_start_needs_cached_thresholds_and_runs_from_them()
        {
            var data = NewDataFolder();
            // A free port with no listener, so every server call fails.
            var offlineUrl = $"http://127.0.0.1:{IwatchTestServer.FreePort()}";

            var core = NewCore(offlineUrl, data);
            try
            {
                // With no server and no cached thresholds, RunAsync is expected to throw
                // InvalidOperationException.
                await Assert.ThrowsAsync<InvalidOperationException>(() => core.RunAsync());
            }
            finally
            {
                await core.Dispose();
            }

            // Second pass with the same folder: only a cached thresholds file is added, and
            // RunAsync is then expected to complete without the server.
            Directory.CreateDirectory(Path.Combine(data, "iwatchCache"));
            File.WriteAllText(Path.Combine(data, "iwatchCache", "AlertsThreshold.json"), JsonConvert.SerializeObject(new List<ThresholdsConfigurationThreshold> { new ThresholdsConfigurationThreshold { AlertCode = AlertCode.CpuLoad, MaxValue = 80 } }));
            core = NewCore(offlineUrl, data);
            try
            {
                await core.RunAsync();
            }
            finally
            {
                await core.Dispose();
            }
        }

        [Fact]
        public async Task Server_command_is_scheduled_run_by_its_handler_and_its_result_posted()
        {
            var data = NewDataFolder();
            // StartDate lies five seconds in the past, so the command is due at once. UseUtcTime
            // matches the UtcNow-based date.
            var command = new PlayerCommand { Id = 7, CommandType = "GetPlayerInfo", StartDate = DateTime.UtcNow.AddSeconds(-5), UseUtcTime = true, LastUpdate = DateTimeOffset.Now };
            using var server = NewServer(command);
            var core = NewCore(server.Url, data);
            try
            {
                await core.RunAsync();

                // The result goes to /api/playercommands/{id}/result, with the state in the query
                // and a JSON body carrying ResultCode.
                Assert.True(await IwatchTestServer.WaitFor(() => server.Seen().Any(r => r.Method == "POST" && r.PathAndQuery.StartsWith("/api/playercommands/7/result"))));
                var post = server.Seen().First(r => r.Method == "POST" && r.PathAndQuery.StartsWith("/api/playercommands/7/result"));
                Assert.Contains("state=Done", post.PathAndQuery);
                Assert.Equal(0, JObject.Parse(post.Body)["ResultCode"].Value<long>());
                // The received command list is also cached as Commands.json.
                Assert.True(File.Exists(Path.Combine(data, "iwatchCache", "Commands.json")));
            }
            finally
            {
                await core.Dispose();
            }
        }

        [Fact]
        public async Task GetPlayerInfo_command_posts_a_screenshot_of_each_display_region_of_the_X_screen()
        {
            // A virtual X screen holding both displays side by side, as the player runs under xvfb-run.
            using var xvfb = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 320x90x24") { RedirectStandardOutput = true });
            // Saved so the finally block can restore DISPLAY for later tests.
            var previousDisplay = Environment.GetEnvironmentVariable("DISPLAY");
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
            var data = NewDataFolder();
            // Starts once the displays have come, which RunAsync fetches last.
            var command = new PlayerCommand { Id = 8, CommandType = "GetPlayerInfo", StartDate = DateTime.UtcNow.AddSeconds(3), UseUtcTime = true, LastUpdate = DateTimeOffset.Now };
            using var server = NewServer(command);
            // Display 2 starts at PositionX 160, so each display covers one half of the screen.
            server.Routes[$"/api/players/{PlayerId}/displays"] = JsonConvert.SerializeObject(new[]
            {
                new Calvora.EvtaVel.Display.DisplayDefinition { Id = 1, PlayerId = PlayerId, ResolutionWidth = 160, ResolutionHeight = 90 },
                new Calvora.EvtaVel.Display.DisplayDefinition { Id = 2, PlayerId = PlayerId, PositionX = 160, ResolutionWidth = 160, ResolutionHeight = 90 },
            });
            var core = NewCore(server.Url, data);
            try
            {
                await core.RunAsync();

                Assert.True(await IwatchTestServer.WaitFor(() => server.Seen().Any(r => r.PathAndQuery.StartsWith("/api/playercommands/8/result"))));
                var shots = server.Seen().Where(r => r.Method == "POST" && r.PathAndQuery.StartsWith($"/api/players/{PlayerId}/screenshots")).ToList();
                // Exactly one screenshot per display, in display order, told apart by the
                // displayId query parameter. The split on '?' and '&' separates the path from the
                // parameters.
                Assert.Equal(new[] { "displayId=1", "displayId=2" }, shots.Select(r => r.PathAndQuery.Split('?', '&').First(p => p.StartsWith("displayId="))));
                Assert.All(shots, r => Assert.Contains("extension=jpg", r.PathAndQuery));
                Assert.All(shots, r => Assert.Contains("hash=", r.PathAndQuery));
                // The JPEG that ffmpeg encodes carries its encoder's comment.
                Assert.All(shots, r => Assert.Contains("Lavc", r.Body));
            }
            finally
            {
                await core.Dispose();
                Environment.SetEnvironmentVariable("DISPLAY", previousDisplay);
                xvfb.Kill();
            }
        }

        [Fact]
        public async Task Pipe_message_from_player_is_handled_and_answered_with_its_id()
        {
            var data = NewDataFolder();
            using var server = NewServer();
            var core = NewCore(server.Url, data);
            try
            {
                await core.RunAsync();
                // Waits for the first command poll, so the baseline count of display fetches is
                // taken after startup.
                Assert.True(await IwatchTestServer.WaitFor(() => server.Seen().Any(r => r.PathAndQuery.StartsWith($"/api/players/{PlayerId}/commands"))));
                await Task.Delay(200);
                // The baseline that the pipe message must push up.
                var before = server.Seen().Count(r => r.PathAndQuery.StartsWith($"/api/players/{PlayerId}/displays"));

                // await using disposes the client when the try block ends, before the core is
                // disposed.
                await using var client = new PipeClient<PlayerInternalCommunicationMessage>(PlayerInternalCommunicationMessage.PIPE_NAME, new NewtonsoftJsonFormatter());
                var replies = new List<PlayerInternalCommunicationMessage>();
                // Messages arrive on the pipe's own thread, so the list is locked both here and in
                // the poll.
                client.MessageReceived += (o, a) => { lock (replies) replies.Add(a.Message); };
                // Caps both the connect and the write at 15 seconds.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15));
                await client.ConnectAsync(cts.Token);
                // Names the entity by the full type name of DisplayDefinition with identifier 1,
                // asking the core to refresh that display.
                var message = new UpdateEntityInternalCommunicationMessage { EntityName = typeof(Calvora.EvtaVel.Display.DisplayDefinition).FullName, EntityIdentifier = 1L };
                // The reply must carry this same Id, which is how the test matches it.
                message.GenerateId();
                await client.WriteAsync(message, cts.Token);

                Assert.True(await IwatchTestServer.WaitFor(() => { lock (replies) return replies.Any(r => r.Id == message.Id); }));
                Assert.IsType<UpdateEntityInternalCommunicationMessage>(replies.First(r => r.Id == message.Id));
                // The message counts as handled when a reply with the same Id and type arrives and
                // at least one more displays fetch than the baseline has happened.
                Assert.True(server.Seen().Count(r => r.PathAndQuery.StartsWith($"/api/players/{PlayerId}/displays")) > before);
            }
            finally
            {
                await core.Dispose();
            }
        }

        [Fact]
        public async Task Status_manager_sends_alert_over_threshold_then_resolves_it()
        {
            using var server = new IwatchTestServer();
            // Uses server access directly, without an IWatchCore, so only the status manager's
            // alert posts reach the server.
            var access = new ApiServerAccess(new HttpClient(), server.Url, NullLogger.Instance, null, new FixedTokenProvider()) { PlayerId = PlayerId };
            using var manager = new PlayerStatusManager(access, NullLogger.Instance);
            manager.SetAlertThresholds(new List<ThresholdsConfigurationThreshold> { new ThresholdsConfigurationThreshold { AlertCode = AlertCode.CpuLoad, MinValue = 0, MaxValue = 80 } });

            // Two samples above the maximum of 80, a minute apart. The test expects one active
            // CpuLoad alert carrying the latest value, 97.
            manager.AddPlayerHealth(new PlayerHealth { PlayerId = PlayerId, SnapshotTime = DateTimeOffset.Now.AddMinutes(-2), LoadAverageCpu = 95 }, true);
            manager.AddPlayerHealth(new PlayerHealth { PlayerId = PlayerId, SnapshotTime = DateTimeOffset.Now.AddMinutes(-1), LoadAverageCpu = 97 }, true);
            // Validation posts alerts to /api/players/{id}/alerts. Up to this point exactly one
            // post is expected.
            await manager.ValidatePlayerHealthsAsync();

            var sent = server.Seen().Where(r => r.Method == "POST" && r.PathAndQuery == $"/api/players/{PlayerId}/alerts").Select(r => JObject.Parse(r.Body)).ToList();
            var active = Assert.Single(Assert.Single(sent)["ActiveAlerts"]);
            Assert.Equal(AlertCode.CpuLoad, active["AlertCode"].ToObject<AlertCode>());
            Assert.Equal(97, active["Value"].Value<long>());

            // A sample of 20 falls back inside 0 to 80. The next post must have no active alerts
            // and list CpuLoad under ResolvedAlerts, keyed by its code.
            manager.AddPlayerHealth(new PlayerHealth { PlayerId = PlayerId, SnapshotTime = DateTimeOffset.Now, LoadAverageCpu = 20 }, true);
            await manager.ValidatePlayerHealthsAsync();

            sent = server.Seen().Where(r => r.Method == "POST" && r.PathAndQuery == $"/api/players/{PlayerId}/alerts").Select(r => JObject.Parse(r.Body)).ToList();
            Assert.Equal(2, sent.Count);
            Assert.Empty(sent[1]["ActiveAlerts"]);
            Assert.Equal(AlertCode.CpuLoad, Assert.Single(sent[1]["ResolvedAlerts"])["Key"].ToObject<AlertCode>());
        }

        [Fact]
        public async Task Status_manager_checks_a_second_drive_that_older_reports_lack()
        {
            using var server = new IwatchTestServer();
            var access = new ApiServerAccess(new HttpClient(), server.Url, NullLogger.Instance, null, new FixedTokenProvider()) { PlayerId = PlayerId };
            using var manager = new PlayerStatusManager(access, NullLogger.Instance);
            // Only a minimum is set. Each drive below has 10 free against a minimum of 1000, so
            // every drive is under the threshold.
            manager.SetAlertThresholds(new List<ThresholdsConfigurationThreshold> { new ThresholdsConfigurationThreshold { AlertCode = AlertCode.FreeHardDisk, MinValue = 1000 } });
            var low = new Calvora.EvtaVel.Products.Player.DriveInfo { AvailableFreeSpace = 10, TotalSize = 100 };

            // The older sample lists one drive and the newer lists two. The single post carries
            // one alert per drive of the newer sample, Hdd1 and Hdd2.
            manager.AddPlayerHealth(new PlayerHealth { PlayerId = PlayerId, SnapshotTime = DateTimeOffset.Now.AddMinutes(-2), DrivesInfo = new() { low } }, true);
            manager.AddPlayerHealth(new PlayerHealth { PlayerId = PlayerId, SnapshotTime = DateTimeOffset.Now.AddMinutes(-1), DrivesInfo = new() { low, low } }, true);
            await manager.ValidatePlayerHealthsAsync();

            var sent = Assert.Single(server.Seen().Where(r => r.Method == "POST" && r.PathAndQuery == $"/api/players/{PlayerId}/alerts").Select(r => JObject.Parse(r.Body)));
            Assert.Equal(new[] { "Hdd1", "Hdd2" }, sent["ActiveAlerts"].Select(a => a["UniqueIdentifier"].Value<string>()));
        }

        [Fact]
        public async Task Secondly_rrule_runs_as_many_times_as_its_count()
        {
            var dispatcher = new EventsDispatcher(NullLogger.Instance);
            var runs = 0;
            // The handler is subscribed by type "Count" and subtype "Runs", the same pair the rule
            // is registered under.
            dispatcher.Subscribe(e => { Interlocked.Increment(ref runs); return Task.CompletedTask; }, "Count", "Runs");
            using var scheduler = new IwatchScheduler(dispatcher, NullLogger.Instance);
            // Run starts the scheduler before anything is registered.
            await scheduler.Run();

            // SECONDLY with COUNT=2 starting now fires at the start and one second later, then
            // stops. Waiting 3.5 s leaves room for a third run, which must not happen.
            scheduler.Register(DateTime.Now, "FREQ=SECONDLY;INTERVAL=1;COUNT=2", "Count", "Runs", false);

            await Task.Delay(3500);
            Assert.Equal(2, runs);
        }

        [Fact]
        public async Task Command_is_looked_up_while_other_commands_are_registered()
        {
            var dispatcher = new EventsDispatcher(NullLogger.Instance);
            using var scheduler = new IwatchScheduler(dispatcher, NullLogger.Instance);
            await scheduler.Run();
            // Starting a year out means no command fires during the test, so only the registry is
            // exercised.
            var first = new Calvora.EvtaVel.Iwatch.Commands.IWatchCommand { Id = 1, StartDate = DateTime.Now.AddYears(1) };
            scheduler.Register(first);

            // Commands fire on scheduler worker threads while polling registers others.
            var registering = Task.Run(() =>
            {
                // About 3000 registrations run on another thread while the main thread keeps
                // looking up id 1, which must keep returning the very same instance.
                for (long id = 2; id < 3000; id++)
                    scheduler.Register(new Calvora.EvtaVel.Iwatch.Commands.IWatchCommand { Id = id, StartDate = DateTime.Now.AddYears(1) });
            });
            while (!registering.IsCompleted)
                Assert.Same(first, scheduler.GetCommandById(1));
            await registering;
        }

        [Fact]
        public async Task Minutely_and_daily_rrules_with_an_interval_fire_once_per_interval_from_the_start()
        {
            var dispatcher = new EventsDispatcher(NullLogger.Instance);
            using var scheduler = new IwatchScheduler(dispatcher, NullLogger.Instance);
            await scheduler.Run();
            // Tomorrow at 10:15:30, so the start itself is the first fire time and lies in the
            // future.
            var start = DateTime.Today.AddDays(1).AddHours(10).AddMinutes(15).AddSeconds(30);
            // The same named scheduler that IwatchScheduler uses, fetched to inspect the triggers
            // it creates.
            var quartz = await new StdSchedulerFactory().GetScheduler("QuartzScheduler");

            foreach (var (rule, interval) in new[] { ("FREQ=MINUTELY;INTERVAL=5", TimeSpan.FromMinutes(5)), ("FREQ=DAILY;INTERVAL=2", TimeSpan.FromDays(2)) })
            {
                // Register returns "group.name"; splitting at the first dot rebuilds the Quartz
                // TriggerKey.
                var key = scheduler.Register(start, rule, "T", "S", false);
                var trigger = await quartz.GetTrigger(new TriggerKey(key.Substring(key.IndexOf('.') + 1), key.Substring(0, key.IndexOf('.'))));
                var first = trigger.GetNextFireTimeUtc().Value;
                // Worked case: from 10:15:30 tomorrow, MINUTELY;INTERVAL=5 next fires at 10:20:30,
                // and DAILY;INTERVAL=2 fires two days later at the same time.
                Assert.Equal(start, first.LocalDateTime);
                Assert.Equal(start + interval, trigger.GetFireTimeAfter(first).Value.LocalDateTime);
            }
        }

        [Fact]
        public async Task Weekly_rrule_becomes_a_trigger_on_its_days_at_the_start_time_until_its_end()
        {
            var dispatcher = new EventsDispatcher(NullLogger.Instance);
            using var scheduler = new IwatchScheduler(dispatcher, NullLogger.Instance);
            await scheduler.Run();
            var start = DateTime.Today.AddDays(1).AddHours(10).AddMinutes(15).AddSeconds(30);

            // BYDAY picks the weekdays, and the start supplies the time of day and the earliest
            // date.
            var key = scheduler.Register(start, "FREQ=WEEKLY;BYDAY=MO,WE;UNTIL=20991231T000000Z", "T", "S", false);

            var quartz = await new StdSchedulerFactory().GetScheduler("QuartzScheduler");
            var trigger = await quartz.GetTrigger(new TriggerKey(key.Substring(key.IndexOf('.') + 1), key.Substring(0, key.IndexOf('.'))));
            var next = trigger.GetNextFireTimeUtc().Value.ToLocalTime();
            Assert.Contains(next.DayOfWeek, new[] { DayOfWeek.Monday, DayOfWeek.Wednesday });
            Assert.Equal(new TimeSpan(10, 15, 30), next.TimeOfDay);
            // The first fire is the first Monday or Wednesday at or after the start, so it falls
            // within seven days of it.
            Assert.True(next.DateTime >= start && next.DateTime < start.AddDays(7));
            // The UNTIL value, which is UTC by its Z suffix, becomes the trigger's EndTimeUtc.
            Assert.Equal(new DateTimeOffset(2099, 12, 31, 0, 0, 0, TimeSpan.Zero), trigger.EndTimeUtc);

            // Without BYDAY the rule fires once a week on the start's weekday.
            key = scheduler.Register(start, "FREQ=WEEKLY", "T", "S", false);
            trigger = await quartz.GetTrigger(new TriggerKey(key.Substring(key.IndexOf('.') + 1), key.Substring(0, key.IndexOf('.'))));
            Assert.Equal(start, trigger.GetNextFireTimeUtc().Value.LocalDateTime);
            // Without BYDAY: the first fire is the start, and the next is exactly seven days
            // later.
            Assert.Equal(start.AddDays(7), trigger.GetFireTimeAfter(trigger.GetNextFireTimeUtc()).Value.LocalDateTime);

            // A coming Monday: no Friday comes before the rule ends that Wednesday, so Quartz
            // refuses the trigger and no key is given.
            var monday = DateTime.Today.AddDays(8 - (int)DateTime.Today.DayOfWeek).AddHours(14);
            Assert.Null(scheduler.Register(monday, $"FREQ=WEEKLY;BYDAY=FR;UNTIL={monday.AddDays(2):yyyyMMdd}T000000Z", "T", "S", false));
        }
    }
}
