/*
 * Tests three things: local database setup, the licence decision made from the last valid token,
 * and the version updater's forced-update path. The database test migrates a new SQLite file in a
 * temp folder. The licence theory builds a LicenceManager over test token and screen providers and
 * checks that the status reaches both the manager and its one screen. The updater tests run a
 * VersionUpdater on a temp working directory whose data/update_force file asks for an update. The
 * manifest and package come from an HttpListener on a free loopback port, or from no server at
 * all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.Iclient.Core;
using Calvora.EvtaVel.Iclient.Core.LocalDatabase;
using Calvora.EvtaVel.Products;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Program.Tests.Player
{
    [Collection("Player")]
    public class LicenceAndUpdateTests
    {
        [Fact]
        public async Task Local_database_is_migrated_on_start()
        {
            // A new temp folder means the database file does not exist yet, so every migration has
            // to run from nothing.
            var dir = Directory.CreateTempSubdirectory("player-db").FullName;
            var database = new LocalDatabaseInstance($"Data Source={Path.Combine(dir, "iclient.db")}");

            await database.MigrateAsync();

            using var context = database.GetContext();
            // Applied and none pending together show the whole migration chain ran, not just that
            // the file was created.
            Assert.NotEmpty(await context.Database.GetAppliedMigrationsAsync());
            Assert.Empty(await context.Database.GetPendingMigrationsAsync());
        }

        /// <summary>
        /// These cases only bound the allowed offline time: a last valid token 10 days old still
        /// licenses, while one 31 days old does not.
        /// </summary>
        [Theory]
        // The token's "lau" is still ahead.
        [InlineData(1, -60, LicenceStatus.Licenced)]
        // "lau" is past, but the last valid token is within the allowed offline time.
        [InlineData(-1, -10, LicenceStatus.Licenced)]
        // Both are past.
        [InlineData(-1, -31, LicenceStatus.Unlicenced_with_unknown_request)]
        public void Licence_holds_while_lau_is_ahead_or_within_allowed_offline_time(int lauDays, int lastValidTokenDays, LicenceStatus expected)
        {
            // The "lau" claim is a Unix time in seconds, as a string; for example lauDays = -1
            // puts it one day in the past.
            var tokens = new TestTokenProvider
            {
                LastValidTokenDate = DateTimeOffset.Now.AddDays(lastValidTokenDays),
                LastValidTokenClaims = new List<Claim> { new Claim("lau", DateTimeOffset.Now.AddDays(lauDays).ToUnixTimeSeconds().ToString()) }
            };
            var screens = new TestScreenStarter();
            screens.Screens.Add(new TestScreen { DisplayId = 3 });

            using var licence = new LicenceManager(screens, tokens, new PlayerTestLog());

            Assert.Equal(expected, licence.Status);
            // The manager must also pass its status to each started screen, checked here on the
            // single screen.
            Assert.Equal(expected, screens.Screens[0].Licence);
        }

        [Fact]
        public async Task Forced_update_downloads_the_package_and_hands_over_to_the_updater()
        {
            // The updater is a shell script and the file modes are Unix ones, so the test returns
            // early on Windows.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return;
            }
            var dir = Directory.CreateTempSubdirectory("player-update").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            var handedOver = Path.Combine(dir, "handed-over");
            var updater = Path.Combine(dir, "updater");
            // The script writes its first argument into the handed-over file, and the test later
            // reads the package folder from there.
            File.WriteAllText(updater, $"#!/bin/sh\necho \"$1\" > '{handedOver}'\n");
            File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            File.WriteAllText(Path.Combine(dir, "data", "update_force"), "");

            var package = Encoding.UTF8.GetBytes("new version");
            // The Sha256sum in the manifest is computed from the very bytes the server returns, so
            // the download matches it.
            var sha = Convert.ToHexString(SHA256.HashData(package));
            // The platform name follows the process architecture, so the manifest lists a package
            // for the machine running the test.
            var platform = "linux-" + (RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "arm64" : "x64");

            // Binding to port 0 and stopping at once yields a port number the OS reported free,
            // which the HttpListener then takes.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Background loop: /manifest returns a one-entry JSON list with version 2.0.0, above
            // the updater's 1.0.0, and a base URL pointing back here; every other path returns the
            // package bytes. GetContextAsync throws once the listener stops, which ends the loop.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    var body = ctx.Request.Url.AbsolutePath == "/manifest"
                        ? Encoding.UTF8.GetBytes($"[{{\"Channel\":\"main\",\"Version\":\"2.0.0\",\"BaseUrl\":\"http://127.0.0.1:{port}/packages/\",\"Packages\":[{{\"Platform\":\"{platform}\",\"Sha256sum\":\"{sha}\",\"Filename\":\"iclient.zip\"}}]}}]")
                        : package;
                    await ctx.Response.OutputStream.WriteAsync(body);
                    ctx.Response.Close();
                }
            });

            using var updaterClient = new VersionUpdater(new HttpClient(), $"http://127.0.0.1:{port}/manifest", TimeProvider.System, dir, "1.0.0");
            await updaterClient.StartAsync(new PlayerTestLog(), null);

            // Polls up to 200 times at 100 ms, about 20 seconds, until the script has written a
            // non-empty file, so the read below gets the argument and not an empty file.
            for (int i = 0; i < 200 && !(File.Exists(handedOver) && new FileInfo(handedOver).Length > 0); i++)
            {
                await Task.Delay(100);
            }
            listener.Stop();

            var packageDirectory = File.ReadAllText(handedOver).Trim();
            // The package is expected in a temp/pkg_ folder under the working directory, stored
            // under the manifest's file name.
            Assert.StartsWith(Path.Combine(dir, "temp", "pkg_"), packageDirectory);
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(packageDirectory, "iclient.zip")));
        }

        [Fact]
        public async Task Failed_update_is_tried_again_when_forced_again()
        {
            var dir = Directory.CreateTempSubdirectory("player-update").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            var force = Path.Combine(dir, "data", "update_force");
            File.WriteAllText(force, "");
            // A free loopback port with nothing started on it serves as the manifest URL.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The first try fails at once: there is no updater yet.
            using var updaterClient = new VersionUpdater(new HttpClient(), $"http://127.0.0.1:{port}/manifest", TimeProvider.System, dir, "1.0.0");
            var retried = new TaskCompletionSource();
            // The event completes the task the first time a manifest check is retried;
            // TrySetResult ignores later firings.
            updaterClient.OnValidateManifestRetry += (sender, e) => retried.TrySetResult();
            await updaterClient.StartAsync(new PlayerTestLog(), null);
            // Gives the first try time to fail before the updater file appears.
            await Task.Delay(1000);

            // With the updater in place, a new force file starts a second try, which asks for the manifest.
            File.WriteAllText(Path.Combine(dir, updaterClient.UpdaterExeFilename), "");
            // Deleting and then writing the force file again is what forces the second try.
            File.Delete(force);
            File.WriteAllText(force, "");
            // WhenAny returns the retry task only if the event fired within 10 seconds; otherwise
            // the delay wins and Assert.Same fails.
            Assert.Same(retried.Task, await Task.WhenAny(retried.Task, Task.Delay(10000)));
        }
    }
}
