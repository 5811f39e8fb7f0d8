/*
 * Starts one player core against an in-process ASP.NET Core server and checks extension loading,
 * the initial sync and entity updates. The collection fixture is shared by every class in the
 * Player collection. It maps the API routes the player asks for, records each request path with
 * its query, and answers other /api/ routes from the Answers dictionary, so tests can add data
 * while running. It then builds a temp folder holding a copy of this assembly in Extensions,
 * creates IclientCore with test token and screen providers, sets player 5, and calls InitAsync and
 * then RunAsync. Tests push changes through the SignalR hub and poll the player's local
 * repositories with WaitForAsync.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Core;
using Calvora.EvtaVel.Iclient.Extensions;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using DalEntities = Calvora.DAL.Entities;

namespace Program.Tests.Player
{
    /// <summary>
    /// A plug-in the player finds in its Extensions folder (this test assembly, copied there).
    /// </summary>
    public class TestExtension : IIclientExtension
    {
        /// <summary>
        /// Set by the constructor, so once the player has created the plug-in, the test reaches
        /// that instance through this static.
        /// </summary>
        public static TestExtension Loaded { get; private set; }
        public ISessionProvider SessionProvider { get; }
        public PlayerDefinition StartedWith { get; private set; }

        /// <summary>
        /// The player constructs the extension itself and passes in its session provider; the
        /// logger is not kept.
        /// </summary>
        public TestExtension(ISessionProvider sessionProvider, ILogger logger)
        {
            SessionProvider = sessionProvider;
            Loaded = this;
        }

        /// <summary>
        /// Points the player's dependency setup at this assembly and lists no extra types.
        /// </summary>
        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration() =>
            new DependencyInjectionConfiguration { AssembliesToScan = new[] { GetType().Assembly }, Types = new DependencyInjectionType[0] };

        /// <summary>
        /// Records the definition the player starts the extension with; the test checks its Id.
        /// </summary>
        public Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false)
        {
            StartedWith = player;
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// An empty hub: the server only pushes messages to the player through IHubContext.
    /// </summary>
    public class TestHub : Hub { }

    /// <summary>
    /// One player started against a local server: player 5 with displays 7 and 8.
    /// </summary>
    public class PlayerCoreFixture : IAsyncLifetime
    {
        public const long PlayerId = 5;
        public WebApplication Server { get; private set; }
        public IclientCore Core { get; private set; }
        public PlayerDefinition Player { get; private set; }
        /// <summary>
        /// Colour theme 12 is deleted on the server once this is set.
        /// </summary>
        public volatile bool ColorThemeDeleted;
        /// <summary>
        /// Each request's path plus query string, in arrival order; a concurrent queue because
        /// requests arrive on several threads.
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();
        /// <summary>
        /// What the server answers on other API routes, by route after "/api/".
        /// </summary>
        public ConcurrentDictionary<string, object> Answers { get; } = new ConcurrentDictionary<string, object>();

        public async Task InitializeAsync()
        {
            var builder = WebApplication.CreateSlimBuilder();
            // Port 0 lets the OS choose a free port, and the real address is read back after
            // start.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            builder.Services.AddSignalR().AddNewtonsoftJsonProtocol();
            Server = builder.Build();
            // Registered before any route, so every request, 404s included, is recorded.
            Server.Use(async (context, next) => { Requests.Enqueue(context.Request.Path + context.Request.QueryString); await next(); });
            Server.MapHub<TestHub>("/iclienthub");
            Server.MapGet("/api/players/5", () => Results.Json(new { Id = PlayerId, Active = true, ReferenceNumber = "P-5", Description = "Lobby" }));
            Server.MapGet("/api/players/5/displays", () => Results.Json(new[] { Display(7, "Entrance"), Display(8, "Hall") }));
            // The single-display route returns display 8 as "Hall, renamed", unlike the list
            // route, so that stored name shows the display was fetched again after the entity
            // update.
            Server.MapGet("/api/displays/{id}", (long id) => Results.Json(Display(id, id == 8 ? "Hall, renamed" : "Entrance")));
            // Once ColorThemeDeleted is set, the theme answers 410 Gone, which the deletion test
            // expects to remove the local copy.
            Server.MapGet("/api/colorthemes/12", () => ColorThemeDeleted ? Results.StatusCode(410) : Results.Json(new { Id = 12, Name = "Brand" }));
            Server.MapGet("/api/colorthemes/12/entries", () => Results.Json(new object[0]));
            // The update check after connecting reports display 8 as changed.
            Server.MapGet("/api/signals/entityupdates", () => Results.Json(new
            {
                VerificationTime = DateTimeOffset.Now,
                EntityUpdates = new[] { new { Name = typeof(DisplayDefinition).FullName, Identifier = 8, LastUpdateTicksSince2020 = 1 } }
            }));
            // The displays have no template links and no urgent messages.
            Server.MapGet("/api/displays/{id}/links", () => Results.Json(new object[0]));
            Server.MapGet("/api/urgentmessages", () => Results.Json(new object[0]));
            // Catch-all for other /api/ routes: route is the rest of the path, so
            // /api/playlists/30/clips looks up "playlists/30/clips"; no entry gives a 404.
            Server.MapGet("/api/{**route}", (string route) => Answers.TryGetValue(route, out var answer) ? Results.Json(answer) : Results.StatusCode(404));
            Server.MapFallback(() => Results.StatusCode(404));
            await Server.StartAsync();
            var serverUrl = Server.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

            var dir = Directory.CreateTempSubdirectory("player-core").FullName;
            var extensions = Directory.CreateDirectory(Path.Combine(dir, "Extensions")).FullName;
            File.Copy(typeof(TestExtension).Assembly.Location, Path.Combine(extensions, Path.GetFileName(typeof(TestExtension).Assembly.Location)));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            var screens = new TestScreenStarter();
            var paths = new PathsConfiguration { Content = Directory.CreateDirectory(Path.Combine(dir, "content")).FullName, Data = Directory.CreateDirectory(Path.Combine(dir, "db")).FullName, WorkingDirectory = dir };

            // The last valid token is dated now, the same TestScreenStarter is passed in two
            // roles, and the version updater gets no manifest URL.
            Core = new IclientCore($"Data Source={Path.Combine(dir, "iclient.db")}", extensions, new TestTokenProvider { LastValidTokenDate = DateTimeOffset.Now }, serverUrl, paths, screens, _ => Task.CompletedTask,
                new VersionUpdater(new HttpClient(), null, TimeProvider.System, dir, "1.0.0"), screens, NullLogger.Instance);
            // The id is set before InitAsync, and the server answers only player 5's routes.
            Core.SetPlayerId(PlayerId);
            await Core.InitAsync();
            // RunAsync returns the player definition from the initial sync, which the fixture
            // keeps for the tests.
            Player = await Core.RunAsync();
        }

        private static object Display(long id, string name) => new { Id = id, PlayerId = PlayerCoreFixture.PlayerId, Active = true, Name = name };

        /// <summary>
        /// The player's local copy of an entity, or null.
        /// </summary>
        public async Task<T> LocalAsync<T>(long id) where T : class, IBaseEntity
        {
            // A new scope per call gives each read its own repository, so polling loops do not
            // reuse one across reads.
            using var scope = IclientCore.Container.CreateScope();
            // The as cast yields null when the repository returns nothing or another type.
            return await scope.ServiceProvider.GetRequiredService<IRepository<T>>().GetAsync(id) as T;
        }

        public Task<DisplayDefinition> LocalDisplayAsync(long id) => LocalAsync<DisplayDefinition>(id);

        public static async Task WaitForAsync(Func<Task<bool>> condition)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, and returns without failing when
            // time runs out; callers assert afterwards.
            for (int i = 0; i < 300 && !await condition(); i++)
            {
                await Task.Delay(100);
            }
        }

        public async Task DisposeAsync()
        {
            // The core is disposed first, while its server is still up.
            await Core.DisposeAsync(true);
            await Server.StopAsync();
        }
    }

    /// <summary>
    /// Binds the fixture to the "Player" collection: one instance serves every class marked with
    /// that collection, and those classes do not run in parallel.
    /// </summary>
    [CollectionDefinition("Player")]
    public class PlayerCollection : ICollectionFixture<PlayerCoreFixture> { }

    [Collection("Player")]
    public class PlayerCoreTests
    {
        private readonly PlayerCoreFixture player;

        public PlayerCoreTests(PlayerCoreFixture player)
        {
            this.player = player;
        }

        [Fact]
        public async Task Extension_from_the_extensions_folder_is_loaded_and_started_with_the_player()
        {
            // Waits until the loaded extension has been started, within WaitForAsync's limit.
            await PlayerCoreFixture.WaitForAsync(() => Task.FromResult(TestExtension.Loaded?.StartedWith != null));

            Assert.NotNull(TestExtension.Loaded.SessionProvider);
            Assert.Equal(PlayerCoreFixture.PlayerId, TestExtension.Loaded.StartedWith.Id);
        }

        [Fact]
        public async Task Initial_sync_stores_the_player_and_its_displays_then_applies_the_entity_updates_list()
        {
            Assert.Equal("P-5", player.Player.ReferenceNumber);
            // Ids are sorted before comparing, so the order in which displays are stored does not
            // matter.
            Assert.Equal(new long[] { 7, 8 }, player.Player.DisplayDevices.Select(d => d.Id).OrderBy(i => i));

            // The fixture's entity update list marks display 8 as changed, and the rename appears
            // only after the player fetches /api/displays/8 again.
            await PlayerCoreFixture.WaitForAsync(async () => (await player.LocalDisplayAsync(8))?.Name == "Hall, renamed");

            Assert.Equal("Hall, renamed", (await player.LocalDisplayAsync(8)).Name);
            // Requests holds path plus query, so playerId=5 must be the first query parameter.
            Assert.Contains(player.Requests, r => r.StartsWith("/api/signals/entityupdates?playerId=5"));
        }

        [Fact]
        public async Task SignalR_updates_store_a_new_entity_then_delete_it_locally_once_the_server_answers_410()
        {
            // Ready plus a request for entity updates means the player has connected and run its
            // first check before the hub messages below are sent.
            await PlayerCoreFixture.WaitForAsync(() => Task.FromResult(IclientCore.Ready && player.Requests.Any(r => r.StartsWith("/api/signals/entityupdates"))));
            var hub = player.Server.Services.GetRequiredService<IHubContext<TestHub>>();

            await hub.Clients.All.SendAsync("UpdateEntityV2", new { Name = typeof(ColorTheme).FullName, Identifier = 12L, LastUpdateTicksSince2020 = 2 });
            await PlayerCoreFixture.WaitForAsync(async () => await player.LocalAsync<ColorTheme>(12) != null);
            Assert.Equal("Brand", (await player.LocalAsync<ColorTheme>(12)).Name);

            // From here on the theme route answers 410.
            player.ColorThemeDeleted = true;
            await hub.Clients.All.SendAsync("UpdateEntityV2", new { Name = typeof(ColorTheme).FullName, Identifier = 12L, LastUpdateTicksSince2020 = 3 });

            // The second signal makes the player fetch the theme again, and the 410 answer must
            // remove the local copy.
            await PlayerCoreFixture.WaitForAsync(async () => await player.LocalAsync<ColorTheme>(12) == null);
            Assert.Null(await player.LocalAsync<ColorTheme>(12));
        }

        [Fact]
        public async Task Updates_store_the_rows_the_server_gives_with_the_entity()
        {
            await PlayerCoreFixture.WaitForAsync(() => Task.FromResult(IclientCore.Ready && player.Requests.Any(r => r.StartsWith("/api/signals/entityupdates"))));
            var hub = player.Server.Services.GetRequiredService<IHubContext<TestHub>>();
            // Incremented by each Signal call, so every signal in this test carries a new, higher
            // tick value starting at 10.
            var ticks = 10;
            Task Signal<T>(long id) => hub.Clients.All.SendAsync("UpdateEntityV2", new { Name = typeof(T).FullName, Identifier = id, LastUpdateTicksSince2020 = ticks++ });
            // The template and its field 41 are written straight into the local database, because
            // the clip's dynamic field refers to DefinitionId 41; the template's files and
            // data-source links are answered empty below.
            using (var scope = IclientCore.Container.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<DalEntities.IxraNix>();
                context.Add(new DalEntities.Template { Id = 40, Name = "Full", Guid = Guid.NewGuid(), TemplateInputFields = { new DalEntities.TemplateInputField { Id = 41, FieldName = "Greeting" } } });
                await context.SaveChangesAsync();
            }
            // A clip of playlist 30 with a value of the template's field, two languages and a period, and a colour theme with an entry.
            object ClipAnswer(string value, string language, DateTime end) => new
            {
                discriminator = nameof(WebPageClip), Id = 20, PlaylistId = 30, ClipTitle = "Page", Url = "http://127.0.0.1/page.html", PlayLength = 10,
                ClipDynamicFieldList = new[] { new { Id = 3, ClipId = 20, DefinitionId = 41, Value = value } },
                Languages = new[] { new { Id = 1, ClipId = 20, LanguageCode = "fr", Order = 1 }, new { Id = 2, ClipId = 20, LanguageCode = language, Order = 2 } },
                ValidityDates = new[] { new { Id = 4, ClipId = 20, StartDate = new DateTime(2025, 1, 1), EndDate = end } },
            };
            object EntriesAnswer(string value) => new[] { new { Id = 31, ColorThemeId = 13, EntryNumber = 1, Name = "Primary", EntryValue = value } };
            (player.Answers["playlists/30"], player.Answers["playlists/30/clips"]) = (new { Id = 30, Name = "Lobby" }, new[] { ClipAnswer("Bienvenue", "en", new DateTime(2030, 12, 31)) });
            (player.Answers["colorthemes/13"], player.Answers["colorthemes/13/entries"]) = (new { Id = 13, Name = "Lobby" }, EntriesAnswer("#0055A4"));
            (player.Answers["templates/40/files"], player.Answers["templates/40/datasourcelinks"]) = (new object[0], new object[0]);
            await Signal<PlaylistDefinition>(30);
            await Signal<ColorTheme>(13);
            // Signalling the playlist must store clip 20 as well, not only the playlist row.
            await PlayerCoreFixture.WaitForAsync(async () => await player.LocalAsync<Clip>(20) != null && await player.LocalAsync<ColorTheme>(13) != null);

            // Each is changed on the server and signalled: the clip, stored in its stored playlist too, and the theme.
            (player.Answers["clips/20"], player.Answers["colorthemes/13/entries"]) = (ClipAnswer("Salut", "de", new DateTime(2031, 6, 30)), EntriesAnswer("#123193"));
            await Signal<Clip>(20);
            await Signal<ColorTheme>(13);
            // Waits for both the new language and the new entry value, which arrive from two
            // separate signals.
            await PlayerCoreFixture.WaitForAsync(async () => (await player.LocalAsync<Clip>(20)).Languages.Any(l => l.LanguageCode == "de") && (await player.LocalAsync<ColorTheme>(13)).Entries.Single().EntryValue == "#123193");

            var clip = await player.LocalAsync<Clip>(20);
            // The stored clip must hold the new field value, the languages fr then de by Order (fr
            // kept, en replaced) and one validity period with the new end date, so the child rows
            // are replaced, not appended.
            Assert.Equal(("Salut", "fr,de", new DateTime(2031, 6, 30)), (Assert.Single(clip.ClipDynamicFieldList).Value,
                string.Join(",", clip.Languages.OrderBy(l => l.Order).Select(l => l.LanguageCode)), Assert.Single(clip.ValidityDates).EndDate));
            // A single entry with the new value shows the entries were replaced, not added.
            Assert.Equal("#123193", Assert.Single((await player.LocalAsync<ColorTheme>(13)).Entries).EntryValue);
        }
    }
}
