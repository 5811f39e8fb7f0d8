using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.EvtaVel.Login.LoginProviders;
using Calvora.EvtaVel.Playlist;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Program.Tests.CentralServer;
using Xunit;

namespace Program.Tests.Player
{
    /// <summary>
    /// The built player in a folder of its own (hard links to the test output), its settings
    /// pointing at a paired central server stand-in that can be made unreachable.
    /// </summary>
    public class PlayerProgramFixture : CentralServerFixture
    {
        /// <summary>
        /// A sibling of the test output folder with a unique name, so folders from different runs
        /// do not collide and each can be deleted whole.
        /// </summary>
        public string Folder { get; } = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "iclient-" + Guid.NewGuid().ToString("N")));
        /// <summary>
        /// Read by the middleware on each request; while it is true, every request to the server is
        /// aborted.
        /// </summary>
        public volatile bool Down;

        /// <summary>
        /// Aborting the connection instead of answering makes the server look unreachable to the
        /// player.
        /// </summary>
        protected override void Configure(WebApplication app) =>
            app.Use(async (context, next) => { if (Down) context.Abort(); else await next(context); });

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // cp -al makes hard links, so the copy is quick and small, but a linked file written
            // in place would change the test output too.
            using (var copy = Process.Start("cp", new[] { "-al", AppContext.BaseDirectory.TrimEnd('/'), Folder }))
            {
                copy.WaitForExit();
                Assert.Equal(0, copy.ExitCode);
            }
            // The real-estate plug-in from the Extensions folder, as the built player has it (the seed's right screen uses it).
            Directory.CreateDirectory(Path.Combine(Folder, "Extensions"));
            // Picks the plug-in's libraries and the ones it needs by file name; the last pattern
            // is anchored, so only that exact dll matches it.
            foreach (var file in Directory.GetFiles(Folder, "*.dll").Where(f => Regex.IsMatch(Path.GetFileName(f), @"RealEstate|LoneWolf|EntityFrameworkCore\.SqlServer|Cryptography\.Pkcs|^Calvora\.EvtaVel\.Iclient\.Extensions\.dll$")))
                File.Copy(file, Path.Combine(Folder, "Extensions", Path.GetFileName(file)));
            var config = Path.Combine(Folder, "iclient.dll.config");
            // Every occurrence of the default server address in the config is replaced by this
            // fixture's URL.
            var text = File.ReadAllText(config).Replace("http://127.0.0.1:5080", Url);
            // Deleting first breaks the hard link, so writing the new text leaves the config in
            // the test output unchanged.
            File.Delete(config);
            File.WriteAllText(config, text);
            // Deleting the tree removes only the links, and the player starts with an empty data
            // folder.
            Directory.Delete(Path.Combine(Folder, "data"), true);
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
            // The refresh token from the fixture's login is checked against the server's token
            // endpoint and then saved to data/player.json.
            var token = new PlayerIdentityProviderWithValidation(new HttpClient(), Path.Combine(Folder, "data", "player.json"), Url + "/connect/token", "Calvora.Iclient", "", 300);
            Assert.True(await token.SetRefreshToken(Login.RefreshToken));
            Assert.True(token.Persist());
        }

        /// <summary>
        /// The player under a virtual X display, as the README starts it.
        /// </summary>
        public Process Start(params string[] args)
        {
            // -a lets xvfb-run pick a free display number; standard output is redirected so a test
            // can read the local server's address from it.
            var info = new ProcessStartInfo("xvfb-run") { WorkingDirectory = Folder, RedirectStandardOutput = true };
            foreach (var arg in new[] { "-a", Path.Combine(Folder, "iclient") }.Concat(args)) info.ArgumentList.Add(arg);
            return Process.Start(info);
        }

        /// <summary>
        /// Joins every iClient_log-*.txt file; FileShare.ReadWrite lets the read go ahead while the
        /// player still has the logs open for writing.
        /// </summary>
        public string Log() => string.Concat(Directory.GetFiles(Path.Combine(Folder, "logs"), "iClient_log-*.txt").Select(file =>
        {
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }));

        public override async Task DisposeAsync()
        {
            await base.DisposeAsync();
            Directory.Delete(Folder, true);
        }
    }

    [Collection("Player")]
    public class PlayerProgramTests : IClassFixture<PlayerProgramFixture>
    {
        private readonly PlayerProgramFixture player;

        public PlayerProgramTests(PlayerProgramFixture player) => this.player = player;

        /// <summary>
        /// Checks the condition every 500 ms and returns false once the deadline passes; a
        /// condition that is already true returns at once.
        /// </summary>
        private static async Task<bool> WaitFor(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); await Task.Delay(500))
                if (DateTime.UtcNow > end) return false;
            return true;
        }

        [Fact]
        public async Task Failed_start_is_retried_then_a_window_per_display_shows_its_pages_from_the_local_server()
        {
            // The server aborts requests from the start, so the player's first start fails and is
            // logged as fatal.
            player.Down = true;
            using var process = player.Start();
            string localServer = null;
            // Takes the local server's address from the startup line the player writes to standard
            // output.
            process.OutputDataReceived += (sender, e) =>
            {
                var match = Regex.Match(e.Data ?? "", @"Now listening on: (\S+)");
                if (match.Success) localServer = match.Groups[1].Value;
            };
            process.BeginOutputReadLine();
            try
            {
                // After the fatal message the server comes back, and "Display monitor started"
                // shows that a retry in the same process succeeded.
                Assert.True(await WaitFor(() => Directory.Exists(Path.Combine(player.Folder, "logs")) && player.Log().Contains("Fatal error while starting iClient"), 120));
                player.Down = false;
                Assert.True(await WaitFor(() => player.Log().Contains("Display monitor started"), 120), player.Log());

                // The seeded displays are 960x540 side by side: each window takes its display's size
                // and stands at its position.
                Assert.Equal(2, Regex.Matches(player.Log(), "Setting ClientSize, was: .* to: 960:540").Count);
                // Window offsets sorted ordinally: one at the origin and one 960 pixels to the
                // right.
                Assert.Equal(new[] { "+0+0", "+960+0" }, WindowPlaces(process));
                using var client = new HttpClient { BaseAddress = new Uri(localServer) };
                // The index page for display 2 must refer to that display's definition URL.
                Assert.Contains("/definition/2", await client.GetStringAsync("/index/2"));
                Assert.StartsWith("var _localAdapter_playerDefinition = ", await client.GetStringAsync("/definition/1"));
                Assert.Contains("Lobby playlist", await client.GetStringAsync("/definition/1"));
                Assert.Contains("\"DisplayName\":\"Left screen\"", await client.GetStringAsync("/data/1"));
            }
            finally
            {
                // The player first: xvfb-run then reaps it and closes its X server.
                Process.Start("pkill", new[] { "-KILL", "-P", process.Id.ToString(), "-x", "iclient" }).WaitForExit();
                // Waits for xvfb-run itself to exit once its child is gone, so the next test does
                // not find this X server still running.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Where the X server of the player's xvfb-run shows its 960x540 windows (xwininfo, from
        /// Debian's x11-utils).
        /// </summary>
        private static string[] WindowPlaces(Process xvfbRun)
        {
            // pgrep finds the iclient child of xvfb-run; its /proc environ holds the DISPLAY and
            // XAUTHORITY that xwininfo needs to reach the same X server.
            using var pgrep = Process.Start(new ProcessStartInfo("pgrep", new[] { "-P", xvfbRun.Id.ToString(), "-x", "iclient" }) { RedirectStandardOutput = true });
            var info = new ProcessStartInfo("xwininfo", new[] { "-root", "-tree" }) { RedirectStandardOutput = true };
            foreach (var variable in File.ReadAllText($"/proc/{pgrep.StandardOutput.ReadToEnd().Trim()}/environ").Split('\0').Where(v => v.StartsWith("DISPLAY=") || v.StartsWith("XAUTHORITY=")))
                info.Environment[variable.Split('=')[0]] = variable.Substring(variable.IndexOf('=') + 1);
            using var xwininfo = Process.Start(info);
            // Each 960x540 window's +x+y offset, sorted so the result does not depend on the order
            // of the window tree.
            return Regex.Matches(xwininfo.StandardOutput.ReadToEnd(), @"960x540(\+\d+\+\d+)").Select(m => m.Groups[1].Value).Order(StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public async Task Playlist_change_reaches_the_open_displays()
        {
            // Only log text written after this length counts, since the logs of earlier tests stay
            // in the same folder.
            var before = Directory.Exists(Path.Combine(player.Folder, "logs")) ? player.Log().Length : 0;
            using var process = player.Start();
            try
            {
                // "Done checking for content updates" marks the end of the startup sync, so the
                // rename below arrives as an update.
                Assert.True(await WaitFor(() => Directory.Exists(Path.Combine(player.Folder, "logs")) && player.Log().Substring(before).Contains("Done checking for content updates"), 120), player.Log());
                await RenameLobbyPlaylistAsync("Lobby playlist, renamed");
                // The update for the displays asks their browser which videos it plays, then goes
                // to them as playerUpdate.
                Assert.True(await WaitFor(() => player.Log().Substring(before).Contains("MediaCapabilities DecodingInfo request"), 120), player.Log());
                // The queue stores the next change only once the displays have been sent the last
                // one. The seed's feeds (127.0.0.1:5080) are out of reach here, so the ICS clip's
                // data source goes to the displays without an identifier.
                await RenameLobbyPlaylistAsync("Lobby playlist");
                // Neither the first nor the second rename may log the notification error during
                // this run.
                Assert.DoesNotContain("Erreur de notification", player.Log().Substring(before));
            }
            finally
            {
                Process.Start("pkill", new[] { "-KILL", "-P", process.Id.ToString(), "-x", "iclient" }).WaitForExit();
                process.WaitForExit();
            }
        }

        [Fact]
        public async Task Clip_change_reaches_the_open_display_through_its_playlist_clip_and_its_reference()
        {
            // With Debug set, the display window writes each playerUpdate script it runs into data/<ticks>.txt.
            var config = Path.Combine(player.Folder, "iclient.dll.config");
            var settings = File.ReadAllText(config);
            // The fixture already broke the config's hard link, so this in-place write changes
            // only the player's copy; finally writes the original text back.
            File.WriteAllText(config, settings.Replace("\"Debug\" value=\"false\"", "\"Debug\" value=\"true\""));
            var before = Directory.Exists(Path.Combine(player.Folder, "logs")) ? player.Log().Length : 0;
            using var process = player.Start();
            try
            {
                Assert.True(await WaitFor(() => Directory.Exists(Path.Combine(player.Folder, "logs")) && player.Log().Substring(before).Contains("Done checking for content updates"), 120), player.Log());
                // The Paris clip is shown inside the "Nested playlist" by a playlist clip of the left screen's playlist, the
                // Montreal clip also by the reference clip "Weather again", which is sent as its target.
                foreach (var (title, reference) in new[] { ("Weather in Paris", (string)null), ("Weather", "Weather again") })
                {
                    var renamed = title + ", renamed";
                    using (var scope = player.App.Services.CreateScope())
                    {
                        var context = scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>();
                        // Ids are looked up by clip title in the server's database, so the test
                        // does not rely on seeded ids.
                        var id = context.PlaylistElements.Single(e => e.ClipTitle == title).Id;
                        var sent = reference == null ? "" : $"\"OriginalId\":\"{context.PlaylistElements.Single(e => e.ClipTitle == reference).Id}\"";
                        // The row is changed with raw SQL and then signalled by hand as a Clip
                        // update.
                        await context.Database.ExecuteSqlRawAsync("UPDATE PlaylistElements SET ClipTitle = {0} WHERE Id = {1}", renamed, id);
                        await new SignalsClient(player.Url, player.Api).SignalUpdate2Async(new EntityUpdate { Name = typeof(Calvora.EvtaVel.Playlist.Clips.Clip).FullName, Identifier = id });
                        // Success is a debug script containing playerUpdate, the new title and, in
                        // the reference case, the OriginalId text.
                        Assert.True(await WaitFor(() => Directory.GetFiles(Path.Combine(player.Folder, "data"), "*.txt").Select(File.ReadAllText)
                            .Any(script => script.Contains("playerUpdate") && script.Contains(renamed) && script.Contains(sent)), 60), player.Log());
                    }
                }
            }
            finally
            {
                Process.Start("pkill", new[] { "-KILL", "-P", process.Id.ToString(), "-x", "iclient" }).WaitForExit();
                process.WaitForExit();
                // Restores the config so later tests run with Debug off.
                File.WriteAllText(config, settings);
            }
        }

        /// <summary>
        /// The seeded playlist renamed on the server, as the README signals it: the player stores the change.
        /// </summary>
        private async Task RenameLobbyPlaylistAsync(string name)
        {
            // Playlist 1 is renamed straight in the server's database, then signalled so that the
            // player fetches it.
            using (var scope = player.App.Services.CreateScope())
                await scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>().Database.ExecuteSqlRawAsync("UPDATE Playlists SET Name = {0} WHERE Id = 1", name);
            await new SignalsClient(player.Url, player.Api).SignalUpdate2Async(new EntityUpdate { Name = typeof(PlaylistDefinition).FullName, Identifier = 1 });
            // Waits until the player's local SQLite copy holds the new name.
            Assert.True(await WaitFor(() => LocalPlaylistName(1) == name, 60), player.Log());
        }

        private string LocalPlaylistName(long id)
        {
            // Reads the player's database directly with a parameterised query; a missing row gives
            // null through ExecuteScalar and the as cast.
            using var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(player.Folder, "data", "iclient.db"));
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT Name FROM Playlists WHERE Id = $id";
            command.Parameters.AddWithValue("$id", id);
            return command.ExecuteScalar() as string;
        }

        [Fact]
        public async Task Font_linked_to_the_template_and_the_converted_video_are_downloaded()
        {
            // The seeded font's bytes: a downloaded font counts only if its content matches
            // exactly, whatever its file name.
            var font = File.ReadAllBytes(Path.Combine(player.Root, "data", "media", "font.ttf"));
            var fonts = Path.Combine(player.Folder, "files", "fonts");
            var files = Path.Combine(player.Folder, "files", "filegroups");
            var logs = Path.Combine(player.Folder, "logs");
            var before = Directory.Exists(logs) ? player.Log().Length : 0;
            using var process = player.Start();
            try
            {
                // The player keeps the H.264 version of the seeded video, the one its browser plays.
                Assert.True(await WaitFor(() => Directory.Exists(logs) && player.Log().Substring(before).Contains("Display monitor started")
                    && Directory.Exists(fonts) && Directory.GetFiles(fonts).Any(f => File.ReadAllBytes(f).SequenceEqual(font))
                    && Directory.Exists(files) && Directory.GetFiles(files, "ff_hd_low.mp4", SearchOption.AllDirectories).Any(), 120), player.Log());
            }
            finally
            {
                Process.Start("pkill", new[] { "-KILL", "-P", process.Id.ToString(), "-x", "iclient" }).WaitForExit();
                process.WaitForExit();
            }
        }

        [Fact]
        public void Login_mode_exits_0_with_the_stored_token_and_starts_nothing_else()
        {
            var before = Directory.Exists(Path.Combine(player.Folder, "logs")) ? player.Log().Length : 0;
            using var process = player.Start("/login");

            Assert.True(process.WaitForExit(120000));
            Assert.Equal(0, process.ExitCode);
            // "Loading extensions" would mean the normal start ran after the login.
            Assert.DoesNotContain("Loading extensions", player.Log().Substring(before));
        }

        [Fact]
        public void Published_player_keeps_its_libraries_in_libs_and_logs_in_from_there()
        {
            // As dist/dist.proj publishes it into out/: the libraries go to libs/, which the updater replaces whole.
            var folder = player.Folder + "-published";
            // The project is found relative to the test output folder, four levels up.
            var project = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "Calvora.EvtaVel.Iclient", "iclient.csproj");
            // --no-build publishes the Release build that already exists into a separate folder.
            using (var publish = Process.Start("dotnet", new[] { "publish", project, "-c", "Release", "--no-build", "-o", folder }))
            {
                publish.WaitForExit();
                Assert.Equal(0, publish.ExitCode);
            }
            try
            {
                Assert.True(File.Exists(Path.Combine(folder, "libs", "Calvora.EvtaVel.Iclient.Common.dll")));
                // No library with this name prefix remains beside the executable; they are all
                // under libs/.
                Assert.Empty(Directory.GetFiles(folder, "Calvora.*.dll"));
                // Reuses the fixture's config and token, so the published player logs in against
                // the same server.
                File.Copy(Path.Combine(player.Folder, "iclient.dll.config"), Path.Combine(folder, "iclient.dll.config"), true);
                File.Copy(Path.Combine(player.Folder, "data", "player.json"), Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "data")).FullName, "player.json"));
                var info = new ProcessStartInfo("xvfb-run") { WorkingDirectory = folder };
                foreach (var arg in new[] { "-a", Path.Combine(folder, "iclient"), "/login" }) info.ArgumentList.Add(arg);
                using var process = Process.Start(info);

                // Exit code 0 within two minutes shows the published layout finds its libraries in
                // libs/ and completes the login.
                Assert.True(process.WaitForExit(120000));
                Assert.Equal(0, process.ExitCode);
            }
            finally
            {
                // Removes the published folder whether or not the asserts passed.
                Directory.Delete(folder, true);
            }
        }
    }
}
