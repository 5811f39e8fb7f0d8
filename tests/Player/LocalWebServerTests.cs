/*
 * Starts the player's local web server once per test class from a temp working directory and
 * checks how it routes requests. The fixture writes a clip, a font and the web player script into
 * files/, files/fonts/ and iplayer/. It then switches the process's current directory there, sets
 * the streaming URL and the player id, and starts the server. The tests use the fixture's client,
 * which does not follow redirects, so each redirect's status and Location can be checked.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Core;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using IclientProgram = Calvora.EvtaVel.Iclient.Program;

namespace Program.Tests.Player
{
    /// <summary>
    /// The player's local web server, started from a working directory holding a downloaded
    /// clip, a font and the web player.
    /// </summary>
    public class LocalWebServerFixture : IAsyncLifetime
    {
        /// <summary>
        /// Only compared against Location headers of streaming redirects; the tests send no request
        /// to it.
        /// </summary>
        public const string StreamingUrl = "http://127.0.0.1:9/stream/";
        private string previousDirectory;
        /// <summary>
        /// Redirects are not followed, so tests can read the status and Location header themselves.
        /// </summary>
        public HttpClient Client { get; } = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public async Task InitializeAsync()
        {
            var dir = Directory.CreateTempSubdirectory("iclient-web").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "files", "fonts"));
            Directory.CreateDirectory(Path.Combine(dir, "iplayer"));
            File.WriteAllText(Path.Combine(dir, "files", "clip.mp4"), "clip");
            File.WriteAllText(Path.Combine(dir, "files", "fonts", "title.woff"), "font");
            File.WriteAllText(Path.Combine(dir, "iplayer", "iplayer.js"), "var iplayer;");
            previousDirectory = Directory.GetCurrentDirectory();
            // The temp folder becomes the current directory before the server starts, so the
            // relative files/ and iplayer/ paths point into it; DisposeAsync puts the previous
            // directory back.
            Directory.SetCurrentDirectory(dir);
            ConfigurationManager.AppSettings["StreamingUrl"] = StreamingUrl;
            IclientProgram._Logger = NullLogger.Instance;
            // This id is what appears as fpid=5 in streaming redirects.
            IclientCore.PlayerId = 5;

            await IclientProgram.StartWebServer();

            // The base address is read only after start, from the server's configured base URL.
            Client.BaseAddress = new Uri(IclientGlobalConfiguration.LocalServerBaseUrl);
        }

        public Task DisposeAsync()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            return Task.CompletedTask;
        }
    }

    [Collection("Player")]
    public class LocalWebServerTests : IClassFixture<LocalWebServerFixture>
    {
        private readonly HttpClient client;

        public LocalWebServerTests(LocalWebServerFixture server)
        {
            client = server.Client;
        }

        [Fact]
        public async Task Downloaded_file_is_redirected_to_the_local_copy()
        {
            var response = await client.GetAsync("/files/clip.mp4");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            // A file that exists under /files/ is redirected to the same relative path under
            // /localfiles/, which the next request then fetches.
            Assert.Equal("/localfiles/clip.mp4", response.Headers.Location.OriginalString);
            Assert.Equal("clip", await client.GetStringAsync(response.Headers.Location));
        }

        [Fact]
        public async Task Missing_file_is_streamed_from_the_streaming_server_unless_nostreaming_is_asked()
        {
            var streamed = await client.GetAsync("/files/videos/missing.mp4?v=1");
            var notStreamed = await client.GetAsync("/files/missing.mp4?nostreaming");

            Assert.Equal(HttpStatusCode.Redirect, streamed.StatusCode);
            // A missing file is redirected to the streaming URL plus the path after /files/, with
            // its query kept and fpid added: videos/missing.mp4?v=1 becomes
            // videos/missing.mp4?v=1&fpid=5.
            Assert.Equal(LocalWebServerFixture.StreamingUrl + "videos/missing.mp4?v=1&fpid=5", streamed.Headers.Location.OriginalString);
            // The nostreaming query turns the same miss into a 404.
            Assert.Equal(HttpStatusCode.NotFound, notStreamed.StatusCode);
        }

        [Fact]
        public async Task Fonts_come_from_the_local_fonts_folder_and_are_never_streamed()
        {
            var font = await client.GetAsync("/fonts/title.woff");
            var missing = await client.GetAsync("/fonts/missing.woff");

            // /fonts/ maps to files/fonts through /localfiles/fonts/, and a missing font gets a
            // 404 instead of a streaming redirect.
            Assert.Equal("/localfiles/fonts/title.woff", font.Headers.Location.OriginalString);
            Assert.Equal("font", await client.GetStringAsync(font.Headers.Location));
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        }

        [Fact]
        public async Task Web_player_files_are_served_without_caching()
        {
            var response = await client.GetAsync("/iplayer/iplayer.js");

            Assert.Equal("var iplayer;", await response.Content.ReadAsStringAsync());
            // Cache-Control must be exactly no-store for web player files.
            Assert.Equal("no-store", response.Headers.CacheControl.ToString());
        }
    }
}
