using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.EvtaVel.Login.LoginProviders;
using Calvora.EvtaVel.Products.Player;
using Calvora.Identity;
using CentralServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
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
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "central-" + Guid.NewGuid().ToString("N"));
        public WebApplication App { get; private set; }
        public string Url { get; private set; }
        public PlayerIdentityProviderWithValidation Login { get; private set; }
        public HttpClient Api { get; private set; }

        public virtual async Task InitializeAsync()
        {
            var data = Path.Combine(Root, "data");
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            App = CentralServerHost.Build(new[] { "--Port=0", "--DataFolder=" + data, "--StoreFolder=" + Path.Combine(Root, "store") });
            Configure(App);
            await CentralServerHost.InitAsync(App);
            await App.StartAsync();
            Url = App.Urls.First();

            Login = new PlayerIdentityProviderWithValidation(new HttpClient(), Path.Combine(Root, "player.json"), Url + "/connect/token", "Calvora.Iclient", "", 300);
            Assert.True(await Login.ValidatePinAsync("246810"), Login.LastError);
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
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }

    public class CentralServerTests : IClassFixture<CentralServerFixture>
    {
        private readonly CentralServerFixture server;

        public CentralServerTests(CentralServerFixture server) => this.server = server;

        [Fact]
        public async Task Pin_pairs_the_seeded_player_with_a_signed_token_carrying_its_licence_end()
        {
            Assert.True(server.Login.Valid);
            Assert.Equal("1924991999", server.Login.LastValidTokenClaims.First(c => c.Type == "lau").Value);
            // The PIN is used up, and a refresh token the server never gave is refused.
            var again = new PlayerIdentityProviderWithValidation(new HttpClient(), null, server.Url + "/connect/token", "Calvora.Iclient", "", 300);
            Assert.False(await again.ValidatePinAsync("246810"));
            Assert.False(await again.SetRefreshToken("unknown"));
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
            await players.PostPlayerHealthAsync(server.Login.PlayerId, new PlayerHealth { PlayerId = server.Login.PlayerId });
            var missing = await Assert.ThrowsAsync<CalvoraApiException>(() => players.GetPlayerAsync(999999));
            Assert.Contains(missing.StatusCode, new[] { 403, 404 });
        }

        [Fact]
        public async Task Iwatch_reads_its_configuration_and_open_commands()
        {
            var players = new PlayersClient(server.Url, server.Api);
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
            var zone = (await displaysClient.GetPlayerDisplayTemplatePlaylistsAsync(link.Id, true)).Single();
            var clips = await new PlaylistsClient(server.Url, server.Api).GetPlaylistClipsAsync(zone.PlaylistId);
            Assert.Equal(3, clips.Count);
            Assert.Equal(new[] { 1, 2, 3 }, clips.Select(c => c.Order));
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
        public async Task Hub_delivers_info_requests_and_updates_list_reports_verification_time()
        {
            var received = new TaskCompletionSource<bool>();
            await using var hub = new HubConnectionBuilder()
                .WithUrl(server.Url + "/iclienthub?a=iclient&l=0", o => o.AccessTokenProvider = () => server.Login.GetAccessTokenAsync())
                .AddNewtonsoftJsonProtocol()
                .Build();
            hub.On<bool>("PlayerInfoRequest", full => received.TrySetResult(full));
            await hub.StartAsync();
            var signals = new SignalsClient(server.Url, server.Api);
            await signals.SendPlayerInfoRequestAsync(server.Login.PlayerId, true);
            Assert.True(await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            await hub.SendAsync("PlayerInfoRequestAck");

            var updates = await signals.GetEntityUpdatesListAsync(server.Login.PlayerId, ticksSince2020: 0);
            Assert.True(updates.VerificationTimeTicksSince2020 > 0);
        }

        [Fact]
        public async Task Real_estate_routes_answer_through_the_real_estate_business_layer()
        {
            var realEstate = new Calvora.Api.Client.RealEstate.RealEstateClient(server.Url, server.Api);
            Assert.Equal("Maison Realty", (await realEstate.GetFirmAsync("B_F1")).Name);
            Assert.Equal("B_F1", (await realEstate.GetGroupFirmsAsync(10)).Single().Code);
            Assert.Equal(10, (await realEstate.GetGroupForPlayerAsync(server.Login.PlayerId)).Id);
            var missing = await Assert.ThrowsAsync<CalvoraApiException>(() => new Calvora.Api.Client.RealEstate.MembersClient(server.Url, server.Api).GetMemberAsync("none"));
            Assert.Equal(404, missing.StatusCode);
        }

        [Fact]
        public async Task Facebook_proxy_answers_the_provider_page_posts_from_the_feed_file_and_206_without_one()
        {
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
            var facebook = new Calvora.EvtaVel.Iclient.Core.FacebookApiDataProvider(log, cachingStore: Program.Tests.Extensions.GtfsTests.NewCache(log), proxyClient: new ProxyClient(server.Url, server.Api));

            var clip = new Calvora.EvtaVel.Playlist.Clips.FacebookClip { DataProviderId = await Provider("standin.page") };
            facebook.SetConfiguration(await new DataProvidersClient(server.Url, server.Api).GetDataProviderAsync(clip.DataProviderId.Value));

            var data = await facebook.GetDataForClipAsync(clip, null);

            Assert.Equal(new[] { "The lobby opens at 8 on weekdays.", "New coffee corner on the ground floor." }, data.Page.Single().feed.Select(p => p.message));
            using var none = await new ProxyClient(server.Url, server.Api).GetFacebookPageAsync(await Provider("no.such.page"));
            Assert.Equal(206, none.StatusCode);
        }
    }

    public class CentralServerUpdateTests
    {
        [Fact]
        public async Task Update_list_names_the_packages_downloads_resume_and_the_api_wants_a_token()
        {
            // No seed here: the update server, the weather feed and the identity server's keys stand alone.
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "central-" + Guid.NewGuid().ToString("N"), "data")).FullName;
            Directory.CreateDirectory(Path.Combine(data, "weather"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "weather", "current.json"), Path.Combine(data, "weather", "current.json"));
            var folder = Directory.CreateDirectory(Path.Combine(data, "updates", "main", "2.0.0")).FullName;
            File.WriteAllBytes(Path.Combine(folder, "iclient-linux-x64.zip"), Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray());
            await using var app = CentralServerHost.Build(new[] { "--Port=0", "--DataFolder=" + data, "--StoreFolder=" + Path.Combine(data, "..", "store") });
            await CentralServerHost.InitAsync(app);
            await app.StartAsync();
            var url = app.Urls.First();
            using var http = new HttpClient();

            var list = JArray.Parse(await http.GetStringAsync(url + "/updates"));
            var package = list.Single(r => (string)r["Channel"] == "main")["Packages"].Single();
            Assert.Equal("linux-x64", (string)package["Platform"]);
            Assert.Matches("^[0-9a-f]{64}$", (string)package["Sha256sum"]);
            var request = new HttpRequestMessage(HttpMethod.Get, (string)list[0]["BaseUrl"] + "/" + (string)package["Filename"]);
            request.Headers.Range = new RangeHeaderValue(600, null);
            var response = await http.SendAsync(request);
            Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
            Assert.Equal(400, (await response.Content.ReadAsByteArrayAsync()).Length);

            Assert.Equal("Montreal", (string)JObject.Parse(await http.GetStringAsync(url + "/weather/Current"))["Location"]["Name"]);
            Assert.Equal(HttpStatusCode.Unauthorized, (await http.GetAsync(url + "/api/players/1")).StatusCode);
            var unknown = new PlayerIdentityProviderWithValidation(http, null, url + "/connect/token", "Calvora.Iclient", "", 300);
            Assert.False(await unknown.SetRefreshToken("unknown"));
            await app.StopAsync();
        }
    }
}
