/*
 * End-to-end tests that start the central server host on an OS-chosen port with a copied data
 * folder and an empty store. They pair a player through the token endpoint and then drive the
 * server through API clients, the SignalR hub and its own services. CentralServerFixture is built
 * once and shared by every test in CentralServerTests. It copies the test data, builds,
 * initializes and starts the host, and redeems the seeded PIN. It also keeps an HttpClient whose
 * handler attaches the player's token. Tests write through a client and check the result through
 * App.Services, either its business services or its database context in a new scope. Because the
 * server is shared, rows written by one test stay visible to later ones. CentralServerUpdateTests
 * runs its own host without the seed data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Iwatch.Core;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.FFmpeg;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.Login.LoginProviders;
using Calvora.EvtaVel.Products.Player;
using Calvora.Identity;
using CentralServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.CentralServer
{
    /// <summary>
    /// One stand-in on a free port with a fresh database and a copy of its data folder, seeded
    /// once; the player pairs with the seed's PIN as the real player does.
    /// </summary>
    public class CentralServerFixture : IAsyncLifetime
    {
        /// <summary>
        /// Each fixture gets a unique temp root that holds the copied data folder, the store folder
        /// and the player's token file.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "central-" + Guid.NewGuid().ToString("N"));
        public WebApplication App { get; private set; }
        public string Url { get; private set; }
        public PlayerIdentityProviderWithValidation Login { get; private set; }
        public HttpClient Api { get; private set; }

        public virtual async Task InitializeAsync()
        {
            var data = Path.Combine(Root, "data");
            // Every file under the output data folder is copied into Root/data with its relative
            // path kept, so the server works on a copy rather than the build output.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Port 0 lets the OS pick a free port; the bound address is read from App.Urls only
            // after StartAsync.
            App = CentralServerHost.Build(new[] { "--Port=0", "--DataFolder=" + data, "--StoreFolder=" + Path.Combine(Root, "store") });
            // Configure runs after Build and before InitAsync and StartAsync, so a derived fixture
            // can add middleware ahead of the pipeline.
            Configure(App);
            await CentralServerHost.InitAsync(App);
            await App.StartAsync();
            Url = App.Urls.First();

            // The provider keeps its state in Root/player.json and requests tokens under the
            // Calvora.Iclient client id with an empty secret.
            Login = new PlayerIdentityProviderWithValidation(new HttpClient(), Path.Combine(Root, "player.json"), Url + "/connect/token", "Calvora.Iclient", "", 300);
            // Pairing must succeed here, and the failure message shows the provider's last error.
            // The PIN test below shows that this use spends the PIN.
            Assert.True(await Login.ValidatePinAsync("246810"), Login.LastError);
            // The handler adds the player's access token to requests sent to this host, so Api can
            // reach the protected routes.
            var handler = new HttpClientHandlerWithToken();
            handler.SetTokenProviderForHost(Url, Login);
            Api = new HttpClient(handler);
        }

        /// <summary>
        /// Runs before the stand-in starts: a fixture may put its own middleware in front.
        /// </summary>
        protected virtual void Configure(WebApplication app) { }

        public virtual async Task DisposeAsync()
        {
            // The host is stopped before it is disposed.
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }

    /// <summary>
    /// One CentralServerFixture is shared by all the tests in this class, so they run against the
    /// same server and store.
    /// </summary>
    public class CentralServerTests : IClassFixture<CentralServerFixture>
    {
        private readonly CentralServerFixture server;

        public CentralServerTests(CentralServerFixture server) => this.server = server;

        [Fact]
        public async Task Pin_pairs_the_seeded_player_with_a_signed_token_carrying_its_licence_end()
        {
            Assert.True(server.Login.Valid);
            // The claim named lau is compared as the exact string held by the seed.
            Assert.Equal("1924991999", server.Login.LastValidTokenClaims.First(c => c.Type == "lau").Value);
            // The PIN is used up, and a refresh token the server never gave is refused.
            var again = new PlayerIdentityProviderWithValidation(new HttpClient(), null, server.Url + "/connect/token", "Calvora.Iclient", "", 300);
            Assert.False(await again.ValidatePinAsync("246810"));
            Assert.False(await again.SetRefreshToken("unknown"));
            // The fixture's own refresh token is accepted by the new provider and resolves to the
            // same player.
            Assert.True(await again.SetRefreshToken(server.Login.RefreshToken));
            Assert.Equal(server.Login.PlayerId, again.PlayerId);
        }

        [Fact]
        public async Task Player_reads_its_definition_displays_and_sends_health()
        {
            var players = new PlayersClient(server.Url, server.Api);
            var player = await players.GetPlayerAsync(server.Login.PlayerId);
            Assert.Equal("Lobby player", player.Description);
            var displays = await new DisplaysClient(server.Url, server.Api).GetPlayerDisplaysAsync(server.Login.PlayerId);
            Assert.Equal(new[] { "Left screen", "Right screen" }, displays.Select(d => d.Name).OrderBy(n => n));
            // The snapshot has a +2 hour offset, and the stored SnapshotDate must equal its UTC
            // time.
            var snapshot = new DateTimeOffset(2026, 5, 4, 10, 30, 0, TimeSpan.FromHours(2));
            await players.PostPlayerHealthAsync(server.Login.PlayerId, new PlayerHealth
            {
                PlayerId = server.Login.PlayerId, SnapshotTime = snapshot, DisplaySoftwareVersion = "3.2.1", OsVersion = "Debian 13", CPUTemperature = 51.5,
                DisplaySoftwareUptime = TimeSpan.FromMinutes(90), DrivesInfo = new() { new() { Name = "/", TotalSize = 64L << 30, AvailableFreeSpace = 10L << 30 } },
            });
            using (var scope = server.App.Services.CreateScope())
            {
                // The filter keeps only health rows that carry a software version, and Single
                // requires exactly one of them for this player.
                var row = scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>().Playerhealth.Single(h => h.PlayerId == server.Login.PlayerId && h.SoftwareVersion != null);
                // The mapping is checked field by field: OsVersion lands in WindowsVersion,
                // CPUTemperature 51.5 in TemperatureCpu as a decimal, and the 90-minute uptime as
                // 90 in IclientUptime.
                Assert.Equal((snapshot.UtcDateTime, "Debian 13", 51.5m, 90m), (row.SnapshotDate, row.WindowsVersion, row.TemperatureCpu, row.IclientUptime));
                // Drive sizes are stored in units of 2^20 bytes, so 64L << 30 becomes 65536 and
                // 10L << 30 becomes 10240. Only one drive is sent, so Hdd2Size stays null.
                Assert.Equal((65536, 10240, null), (row.Hdd1Size, row.Hdd1FreeSpace, row.Hdd2Size));
            }
            // An unknown player id is answered with 410, which the client raises as a
            // CalvoraApiException carrying that status.
            var missing = await Assert.ThrowsAsync<CalvoraApiException>(() => players.GetPlayerAsync(999999));
            Assert.Equal(410, missing.StatusCode);
        }

        [Fact]
        public async Task Pairing_page_client_and_grant_pair_with_the_pin_and_the_player_refreshes_under_its_own_client()
        {
            using (var scope = server.App.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>();
                // A new PIN is added for the fixture's player because the seeded one is already
                // spent.
                context.Add(new Calvora.DAL.Entities.PlayerActivationPin { Pin = "135790", PlayerId = server.Login.PlayerId, CreationDate = DateTimeOffset.Now });
                await context.SaveChangesAsync();
            }
            using var http = new HttpClient();
            // What the pairing page posts with the globals the login window gives it.
            Task<HttpResponseMessage> Pair(string pin) => http.PostAsync(server.Url + "/connect/token", new FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
            {
                ["grant_type"] = GrantTypes.EvtaVelWeb, ["client_id"] = Clients.EvtaVelWeb, ["code"] = pin,
            }));
            // The token endpoint answers both a wrong PIN and an empty PIN with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Pair("000000")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await Pair("")).StatusCode);
            // EnsureSuccessStatusCode throws on any non-success status, failing the test before
            // the body is parsed.
            var tokens = JObject.Parse(await (await Pair("135790")).EnsureSuccessStatusCode().Content.ReadAsStringAsync());
            // LoginPage hands the page's refresh token to the player's own login provider.
            var player = new PlayerIdentityProviderWithValidation(http, null, server.Url + "/connect/token", Clients.Iclient, "", 300);
            // The refresh token issued to the web client is redeemed under the Iclient client id
            // and resolves to the same player.
            Assert.True(await player.SetRefreshToken((string)tokens["refresh_token"]));
            Assert.Equal(server.Login.PlayerId, player.PlayerId);
        }

        [Fact]
        public async Task Clip_removed_on_the_server_reads_as_deleted()
        {
            var displaysClient = new DisplaysClient(server.Url, server.Api);
            // The test takes the only link of the first display and that link's only playlist;
            // Single fails if either has more.
            var link = (await displaysClient.GetPlayerDisplayLinksAsync((await displaysClient.GetPlayerDisplaysAsync(server.Login.PlayerId)).First().Id)).Single();
            var playlistId = (await displaysClient.GetPlayerDisplayTemplatePlaylistsAsync(link.Id, false)).Single().PlaylistId;
            using (var scope = server.App.Services.CreateScope())
            {
                var playlists = scope.ServiceProvider.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Playlists.PlaylistServices>();
                // The clip is saved through the server's own PlaylistServices, and the new Id is
                // read back from saved.Identifier.
                var saved = await playlists.SaveClipAsync(new Calvora.EvtaVel.Playlist.Clips.WebPageClip { PlaylistId = playlistId, Url = "http://127.0.0.1/", PlayLength = 5 });
                var clips = new PlaylistsClient(server.Url, server.Api);
                var id = Convert.ToInt64(saved.Identifier);
                Assert.Equal(id, (await clips.GetClipAsync(id)).Id);
                // After deletion the API answers 410, the same status it uses for an unknown
                // player.
                await playlists.DeleteClipAsync(id);
                Assert.Equal(410, (await Assert.ThrowsAsync<CalvoraApiException>(() => clips.GetClipAsync(id))).StatusCode);
            }
        }

        /// <summary>
        /// Builds the watch client on the fixture's authorized HttpClient and login for any player
        /// id, so a foreign id can be used to test refusal.
        /// </summary>
        private ApiServerAccess Iwatch(long playerId) => new ApiServerAccess(server.Api, server.Url, NullLogger.Instance, null, server.Login) { PlayerId = playerId };

        [Fact]
        public async Task Iwatch_specs_are_stored_and_read_back()
        {
            // The specs are read back through PlayersServices rather than the API.
            await Iwatch(server.Login.PlayerId).SendPlayerSpecsAsync(new PlayerAdvanceDetails { ComputerName = "kiosk-1", OperatingSystem = "Linux", Hdd1Size = 65536 });
            using var scope = server.App.Services.CreateScope();
            var specs = await scope.ServiceProvider.GetRequiredService<PlayersServices>().GetAdvanceDetailsAsync(server.Login.PlayerId);
            Assert.Equal(("kiosk-1", "Linux", 65536), (specs.ComputerName, specs.OperatingSystem, specs.Hdd1Size));
        }

        [Fact]
        public async Task Iwatch_screenshot_is_stored_with_its_row()
        {
            // The bytes and the hash are arbitrary; the test only checks that they come back
            // unchanged.
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            await Iwatch(server.Login.PlayerId).SendScreenShotAsync(new MemoryStream(png), "png", hash: new byte[] { 7, 7 });
            using var scope = server.App.Services.CreateScope();
            var players = scope.ServiceProvider.GetRequiredService<PlayersServices>();
            // Assert.Single assumes that no other test in the shared server stores a screenshot
            // for this player.
            var row = Assert.Single(await players.GetPlayerDisplayScreenshotsAsync(server.Login.PlayerId));
            Assert.Equal("png", row.FileExtension);
            Assert.Equal(new byte[] { 7, 7 }, row.Hash);
            var stored = new MemoryStream();
            await (await players.GetPlayerDisplayScreenshotContentAsync(row.Id)).Stream.CopyToAsync(stored);
            // The stored content must equal the sent bytes byte for byte.
            Assert.Equal(png, stored.ToArray());
        }

        [Fact]
        public async Task Iwatch_daily_log_is_stored_unzipped_and_another_players_is_refused()
        {
            var date = new DateOnly(2026, 5, 4);
            // SendLogFileAsync returns true when the server accepts the log. The text is plain,
            // and the same text is read back.
            Assert.True(await Iwatch(server.Login.PlayerId).SendLogFileAsync(new MemoryStream("started\n"u8.ToArray()), "IWatch", date));
            // The log is read through the server's file store directly, not through the API.
            var logs = new ServerFileStorePlayerRawLogsProvider(server.App.Services.GetRequiredService<Calvora.ServerFileStore.IFileStoreManager>());
            // The range runs from the log's day to the next day and must hold exactly one
            // reference.
            var log = await logs.GetRawLogsReferencesForPlayer(server.Login.PlayerId, date, date.AddDays(1)).SingleAsync();
            Assert.Equal("started\n", await new StreamReader(await logs.GetRawLogContent(log.Path)).ReadToEndAsync());
            // The fixture's token belongs only to its own player, so a log sent for another player
            // id is refused with false.
            Assert.False(await Iwatch(999999).SendLogFileAsync(new MemoryStream("x"u8.ToArray()), "IWatch", date));
        }

        [Fact]
        public async Task Alerts_job_names_the_players_alerts_with_its_group_path()
        {
            var payload = new AlertPayload();
            payload.ActiveAlerts.Add(new CpuLoadPlayerAlert { UniqueIdentifier = "cpu", Value = 97 });
            payload.ActiveAlerts.Add(new CpuTempPlayerAlert { UniqueIdentifier = "temp", Value = 90 });
            await Iwatch(server.Login.PlayerId).SendAlertsAsync(payload);
            // AlertsManager comes from the root provider, while the database context and the
            // mapper come from a scope used only for the refresh.
            var alerts = server.App.Services.GetRequiredService<AlertsManager>();
            using (var scope = server.App.Services.CreateScope())
                await alerts.RefreshCacheAsync(scope.ServiceProvider.GetRequiredService<Calvora.DAL.Entities.IxraNix>(), scope.ServiceProvider.GetRequiredService<AutoMapper.IMapper>());
            var named = alerts.GetActiveAlertsForPlayer(server.Login.PlayerId);
            // Both alerts sent above must be listed.
            Assert.Equal(2, named.Count);
            // Each alert names its resource as the account and the player joined by " > ".
            Assert.All(named, a => Assert.Equal("Stand-in account > Lobby player", a.AlertResourceNameWithPath));
        }

        [Fact]
        public async Task Iwatch_reads_its_configuration_and_open_commands()
        {
            var players = new PlayersClient(server.Url, server.Api);
            // The seed sets the player's command interval to 60.
            Assert.Equal(60, (await players.GetPlayerIwatchConfigAsync(server.Login.PlayerId)).CommandsInterval);
            // Without results, the newest result of each command comes from the OPENJSON query.
            Assert.Empty(await players.GetPlayercommandsAsync(server.Login.PlayerId, true, false));
        }

        [Fact]
        public async Task Display_link_leads_to_the_playlist_clips_and_the_converted_files()
        {
            var displaysClient = new DisplaysClient(server.Url, server.Api);
            var display = (await displaysClient.GetPlayerDisplaysAsync(server.Login.PlayerId)).First(d => d.Name == "Left screen");
            var link = (await displaysClient.GetPlayerDisplayLinksAsync(display.Id)).Single();
            // The link must have exactly one playlist zone, and Single fails otherwise.
            var zone = (await displaysClient.GetPlayerDisplayTemplatePlaylistsAsync(link.Id, true)).Single();
            var clips = await new PlaylistsClient(server.Url, server.Api).GetPlaylistClipsAsync(zone.PlaylistId);
            // The seed's clips with data follow these three.
            Assert.Equal(new[] { 1, 2, 3 }, clips.Select(c => c.Order).Take(3));
            // The first MediaClip in the list must refer to an image file, whose content must be
            // served with status 200 and at least one byte.
            var image = clips.OfType<Calvora.EvtaVel.Playlist.Clips.MediaClip>().First();
            var files = new FilesClient(server.Url, server.Api);
            Assert.Equal(Calvora.EvtaVel.Files.FileType.Image, (await files.GetFileInfoAsync(image.FileId)).FileType);
            using var content = await files.GetFileContentAsync(image.FileId);
            Assert.Equal(200, content.StatusCode);
            var bytes = new MemoryStream();
            await content.Stream.CopyToAsync(bytes);
            Assert.True(bytes.Length > 0);
        }

        [Fact]
        public async Task Uploaded_videos_are_converted_each_into_their_own_versions_and_become_available()
        {
            using var scope = server.App.Services.CreateScope();
            var filesServices = scope.ServiceProvider.GetRequiredService<FilesServices>();
            // The seed must hold exactly one video file.
            var seeded = (await filesServices.GetFilesAsync()).Single(f => f.FileType == Calvora.EvtaVel.Files.FileType.Video);
            var path = Path.Combine(server.Root, "second.mp4");
            // Needs ffmpeg on the PATH. The lavfi testsrc source makes a one-second clip at
            // 160x120 and 10 frames per second in yuv420p, written under Root.
            Process.Start("ffmpeg", new[] { "-loglevel", "error", "-f", "lavfi", "-i", "testsrc=duration=1:size=160x120:rate=10", "-pix_fmt", "yuv420p", path }).WaitForExit();
            // The file is uploaded into the same data group as the seeded video.
            var second = await filesServices.SaveFileAsync("second.mp4", File.OpenRead(path), seeded.DataGroupId);

            // The seeded clip is 320x180: each group's HD version is made from its own source.
            foreach (var (id, width) in new[] { (seeded.Id, 320), (second.Id, 160) })
            {
                var group = (await filesServices.GetFile(id, true)).FileGroup;
                Assert.Equal(Calvora.EvtaVel.Files.FileStatus.Available, group.Status);
                // Each group's HD version must keep the width of its own source: 320 for the
                // seeded file and 160 for the upload. A version made from the other file would
                // fail this.
                var content = await filesServices.GetFileGroupVersionContent(group.Id, FFmpegVideoConverter.HD_VERSION_NAME);
                // The width is read from the stored version's first video stream.
                Assert.Equal(width, (await FFmpegWrapper.GetInfo(content.Stream)).FirstVideoStream.width);
            }
        }

        [Fact]
        public async Task Unsupported_upload_is_refused_with_the_business_layer_message()
        {
            using var scope = server.App.Services.CreateScope();
            // Save errors are collected in results instead of being thrown.
            var results = new SaveResults<Calvora.EvtaVel.Files.File>();

            // The upload is a .txt name with a single byte into data group 1, which must be
            // refused.
            var file = await scope.ServiceProvider.GetRequiredService<FilesServices>().SaveFileAsync("notes.txt", new MemoryStream(new byte[] { 1 }), 1, results: results);

            Assert.Null(file);
            // The expected text is looked up in the business layer's resources, so it matches the
            // same culture lookup the refusal uses.
            Assert.Equal(Calvora.EvtaVel.BusinessLayer.Resources.Resource.ResourceManager.GetString("_MessageError_UnsupportedFileFormat"), results.Errors.Single().Message);
        }

        [Fact]
        public async Task Hub_delivers_info_requests_and_updates_list_reports_verification_time()
        {
            // The hub handler completes this with the flag the server sent, and the wait below
            // gives up after 10 seconds.
            var received = new TaskCompletionSource<bool>();
            // The hub connection uses the Newtonsoft JSON protocol and gets its access token from
            // the fixture's login when it connects.
            await using var hub = new HubConnectionBuilder()
                .WithUrl(server.Url + "/iclienthub?a=iclient&l=0", o => o.AccessTokenProvider = () => server.Login.GetAccessTokenAsync())
                .AddNewtonsoftJsonProtocol()
                .Build();
            hub.On<bool>("PlayerInfoRequest", full => received.TrySetResult(full));
            await hub.StartAsync();
            var signals = new SignalsClient(server.Url, server.Api);
            // The request is sent with full set to true, so the handler must receive true.
            await signals.SendPlayerInfoRequestAsync(server.Login.PlayerId, true);
            Assert.True(await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            // The client acknowledges the request over the hub.
            await hub.SendAsync("PlayerInfoRequestAck");

            // Asking from zero, the reported verification time must be positive.
            var updates = await signals.GetEntityUpdatesListAsync(server.Login.PlayerId, ticksSince2020: 0);
            Assert.True(updates.VerificationTimeTicksSince2020 > 0);
        }

        [Fact]
        public async Task Token_issued_before_a_restart_is_still_accepted()
        {
            // A second start on the same store is the stand-in after a restart.
            await using var restarted = CentralServerHost.Build(new[] { "--Port=0", "--DataFolder=" + Path.Combine(server.Root, "data"), "--StoreFolder=" + Path.Combine(server.Root, "store") });
            // A second host is built on the fixture's data and store folders and started on its
            // own free port.
            await CentralServerHost.InitAsync(restarted);
            await restarted.StartAsync();
            using var http = new HttpClient();
            // A token taken from the first instance is sent as a Bearer token to the second. An OK
            // answer shows it validates against the shared store.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await server.Login.GetAccessTokenAsync());
            Assert.Equal(HttpStatusCode.OK, (await http.GetAsync(restarted.Urls.First() + "/api/players/" + server.Login.PlayerId)).StatusCode);
            await restarted.StopAsync();
        }

        [Fact]
        public async Task Real_estate_routes_answer_through_the_real_estate_business_layer()
        {
            var realEstate = new Calvora.Api.Client.RealEstate.RealEstateClient(server.Url, server.Api);
            Assert.Equal("Maison Realty", (await realEstate.GetFirmAsync("B_F1")).Name);
            Assert.Equal("B_F1", (await realEstate.GetGroupFirmsAsync(10)).Single().Code);
            // The seed places the fixture's player in group 10.
            Assert.Equal(10, (await realEstate.GetGroupForPlayerAsync(server.Login.PlayerId)).Id);
            var missing = await Assert.ThrowsAsync<CalvoraApiException>(() => new Calvora.Api.Client.RealEstate.MembersClient(server.Url, server.Api).GetMemberAsync("none"));
            // An unknown member gives 404, unlike the 410 the server returns for missing players
            // and clips.
            Assert.Equal(404, missing.StatusCode);
        }

        [Fact]
        public async Task Facebook_proxy_answers_the_provider_page_posts_from_the_feed_file_and_206_without_one()
        {
            // Saves a data provider configuration with the given PageId into data group 1 and
            // returns its new Id.
            async Task<long> Provider(string pageId)
            {
                using var scope = server.App.Services.CreateScope();
                var saved = await scope.ServiceProvider.GetRequiredService<Calvora.EvtaVel.BusinessLayer.Data.DataProvidersServices>().SaveDataProviderConfigurationAsync(new Calvora.EvtaVel.Data.DataProviderConfiguration
                {
                    Name = "Page " + pageId, DataGroupId = 1, Guid = new Guid("14e1d118-e104-4772-b09c-e6079a844967"),
                    ConfigurationValues = { new Calvora.EvtaVel.Data.DataProviderConfigurationValue { Key = "PageId", Value = pageId } },
                });
                return Convert.ToInt64(saved.Identifier);
            }
            var log = new Program.Tests.Extensions.ExtensionsLog();
            // The provider reaches the server's proxy through a ProxyClient on the authorized
            // client, with a cache and a log from the extension tests.
            var facebook = new Calvora.EvtaVel.Iclient.Core.FacebookApiDataProvider(log, cachingStore: Program.Tests.Extensions.GtfsTests.NewCache(log), proxyClient: new ProxyClient(server.Url, server.Api));

            var clip = new Calvora.EvtaVel.Playlist.Clips.FacebookClip { DataProviderId = await Provider("standin.page"), AmountOfPostsToLoad = 2 };
            // The configuration is read back through the API, not taken from the saved object.
            facebook.SetConfiguration(await new DataProvidersClient(server.Url, server.Api).GetDataProviderAsync(clip.DataProviderId.Value));

            var data = await facebook.GetDataForClipAsync(clip, null);

            // With AmountOfPostsToLoad set to 2, the one page's feed must give exactly these two
            // messages, in this order.
            Assert.Equal(new[] { "The lobby opens at 8 on weekdays.", "New coffee corner on the ground floor." }, data.Page.Single().feed.Select(p => p.message));
            using var none = await new ProxyClient(server.Url, server.Api).GetFacebookPageAsync(await Provider("no.such.page"));
            // A page with no feed file is answered with 206 Partial Content.
            Assert.Equal(206, none.StatusCode);
        }
    }

    /// <summary>
    /// These tests run without the shared fixture, on their own host and folders.
    /// </summary>
    public class CentralServerUpdateTests
    {
        [Fact]
        public async Task Update_list_names_the_packages_downloads_resume_and_the_api_wants_a_token()
        {
            // No seed here: the update server, the weather feed and the identity server's keys stand alone.
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "central-" + Guid.NewGuid().ToString("N"), "data")).FullName;
            Directory.CreateDirectory(Path.Combine(data, "weather"));
            // Only the current weather file is copied, which the weather route below reads.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "weather", "current.json"), Path.Combine(data, "weather", "current.json"));
            var folder = Directory.CreateDirectory(Path.Combine(data, "updates", "main", "2.0.0")).FullName;
            // The package is 1000 bytes counting 0 to 255 and wrapping, placed as version 2.0.0 on
            // the main channel.
            File.WriteAllBytes(Path.Combine(folder, "iclient-linux-x64.zip"), Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray());
            await using var app = CentralServerHost.Build(new[] { "--Port=0", "--DataFolder=" + data, "--StoreFolder=" + Path.Combine(data, "..", "store") });
            await CentralServerHost.InitAsync(app);
            await app.StartAsync();
            var url = app.Urls.First();
            using var http = new HttpClient();

            var list = JArray.Parse(await http.GetStringAsync(url + "/updates"));
            var package = list.Single(r => (string)r["Channel"] == "main")["Packages"].Single();
            Assert.Equal("linux-x64", (string)package["Platform"]);
            // The checksum must be exactly 64 lowercase hex digits.
            Assert.Matches("^[0-9a-f]{64}$", (string)package["Sha256sum"]);
            var request = new HttpRequestMessage(HttpMethod.Get, (string)list[0]["BaseUrl"] + "/" + (string)package["Filename"]);
            // The request asks for byte 600 through the end of the 1000-byte file, so the answer
            // must be 206 with 400 bytes.
            request.Headers.Range = new RangeHeaderValue(600, null);
            var response = await http.SendAsync(request);
            Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
            Assert.Equal(400, (await response.Content.ReadAsByteArrayAsync()).Length);

            Assert.Equal("Montreal", (string)JObject.Parse(await http.GetStringAsync(url + "/weather/Current?lat=45.5&lon=-73.6"))["Location"]["Name"]);
            // Without a token the API answers 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await http.GetAsync(url + "/api/players/1")).StatusCode);
            var unknown = new PlayerIdentityProviderWithValidation(http, null, url + "/connect/token", "Calvora.Iclient", "", 300);
            // No refresh token was ever issued by this host, so an unknown one is refused.
            Assert.False(await unknown.SetRefreshToken("unknown"));
            await app.StopAsync();
        }
    }
}
