/*
 * Exercises the real-estate extension on both its player and data sides, using temporary SQLite
 * databases, a local HTTP listener and in-memory mapping. The nested classes adapt a Microsoft
 * dependency-injection container to the extension's session, connection and repository interfaces:
 * each session is a fresh scope, and repositories resolve from that scope. The startup test builds
 * such a container from the extension's own registration list, plus API clients that target the
 * local listener. It then checks what lands in the database and in the file store. Other tests
 * cover loading and saving group data, transactions clips, component and listing mapping,
 * top-office totals and repository error results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Extensions.RealEstate;
using Calvora.EvtaVel.Products.Player;
using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Offices;
using Calvora.RealEstate.Transactions;
using Calvora.ServerFileStore;
using Calvora.ServerFileStore.FileSystem;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.RealEstate
{
    /// <summary>
    /// Tests in this collection run one at a time, because the startup test changes
    /// Environment.CurrentDirectory, which is shared by the whole process.
    /// </summary>
    [CollectionDefinition("RealEstateWorkingDirectory", DisableParallelization = true)]
    public class RealEstateWorkingDirectoryCollection { }

    [Collection("RealEstateWorkingDirectory")]
    public class RealEstateExtensionTests
    {
        /// <summary>
        /// Reports a permanent connected state; the change event is never raised here.
        /// </summary>
        private class Connected : IConnectionManager
        {
            public ConnectionState ConnectionState => ConnectionState.Connected;
            public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;
        }

        /// <summary>
        /// Each StartSession opens a new scope of the given provider, so services resolved within
        /// one session share scoped instances, and separate sessions do not.
        /// </summary>
        private class Sessions(IServiceProvider provider) : ISessionProvider
        {
            public ISession StartSession() => new Session(provider.CreateScope());
        }

        /// <summary>
        /// Disposing the session disposes its scope, along with the scoped services created in it.
        /// </summary>
        private class Session(IServiceScope scope) : ISession
        {
            public object GetService(Type serviceType) => scope.ServiceProvider.GetService(serviceType);
            public void Dispose() => scope.Dispose();
        }

        /// <summary>
        /// Repository lookups from the base class go to the provider of the scope this instance was
        /// created in.
        /// </summary>
        private class ScopeRepositoryProvider(IServiceProvider provider, List<Assembly> assemblies) : AssembliesRepositoryProvider(assemblies)
        {
            protected override object Resolve(Type type) => provider.GetService(type);
        }

        /// <summary>
        /// Registers each concrete class of the assembly that implements IRepository&lt;&gt; or
        /// IRepositoryRelated&lt;,,&gt; as scoped. It then maps every generic interface the class
        /// implements to that same registration, so asking for the class or any of those interfaces
        /// within one scope yields one instance.
        /// </summary>
        private static void AddRepositories(IServiceCollection services, Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetInterfaces().Any(i => i.IsGenericType &&
                         (i.GetGenericTypeDefinition() == typeof(IRepository<>) || i.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>)))))
            {
                services.AddScoped(type);
                foreach (var i in type.GetInterfaces().Where(i => i.IsGenericType))
                    services.AddScoped(i, sp => sp.GetRequiredService(type));
            }
        }

        [Fact]
        public async Task First_startup_downloads_the_player_group_with_its_listing_photo_and_stores_it_locally()
        {
            var dir = Directory.CreateTempSubdirectory("realestate-player-").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            var previousDirectory = Environment.CurrentDirectory;
            // Listening on port 0 lets the system pick a free port; the probe is stopped at once
            // so that the HTTP listener can bind that port for the fake API.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();

            var group = new GroupByFirm { Id = 10, Name = "Maison", Type = RealEstateGroupType.ByFirme, FirmCodes = { "B_F1" } };
            var listing = new Listing("L1") { Agent1Code = "M1", BureauInscripteur1Code = "B_F1_O1", PicturePath = "front.jpg", SubFolder = "12" };
            listing.Pictures.Add(new Picture { Id = 1, NoInscription = "L1", SequenceNumber = 1, PicturePath = "front.jpg", Url = url + "/photos/front.jpg" });
            var data = new RealEstateGroupData
            {
                GroupId = 10,
                Firms = new List<Firm> { new Firm { Code = "B_F1" } },
                Offices = new List<Office> { new Office { Code = "B_F1_O1", FirmId = "B_F1" } },
                Members = new List<Member> { new Member { Code = "M1", OfficeId = "B_F1_O1", FirstName = "Anne", LastName = "Tremblay" } },
                Listings = new List<Listing> { listing }
            };
            // These are the paths the fake API answers: player 5's group, group 10 and its data,
            // and the listing photo; any other path gets a 404.
            var responses = new Dictionary<string, byte[]>
            {
                ["/api/realestate/players/5/group"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(group)),
                ["/api/realestate/groups/10"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(group)),
                ["/api/realestate/groups/10/data"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)),
                ["/photos/front.jpg"] = new byte[] { 1, 2, 3 },
            };
            // Serves requests in the background until the listener stops; GetContextAsync then
            // throws, which ends the loop.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    if (responses.TryGetValue(ctx.Request.Url.AbsolutePath, out var body))
                        await ctx.Response.OutputStream.WriteAsync(body);
                    else
                        ctx.Response.StatusCode = 404;
                    // Closing the response sends it, with either the body written above or the 404
                    // status and no body.
                    ctx.Response.Close();
                }
            });

            try
            {
                // The assertions read the player database from data under this directory, which is
                // why that folder was created above before the extension starts.
                Environment.CurrentDirectory = dir;
                var services = new ServiceCollection();
                var provider = (IServiceProvider)null;
                // The sessions need the service provider, but the container is built only after
                // sessions is registered in it. LazyProvider reads the variable at each lookup, so
                // it uses the container once provider is assigned below.
                var sessions = new Sessions(new LazyProvider(() => provider));
                var extension = new RealEstateExtension(sessions, NullLogger.Instance);
                var configuration = extension.GetDependencyInjectionConfiguration();
                // As the player's container: the extension's types, its repositories, the API clients and the business layer's.
                foreach (var t in configuration.Types)
                {
                    // Lifetimes map as follows: a single instance given with an object becomes a
                    // singleton of that object, and per dependency becomes transient. Everything
                    // else, including a single instance given only as a type, becomes scoped.
                    if (t.Lifetime == DependencyInjectionLifetime.SingleInstance && t.Instance != null) services.AddSingleton(t.AsType, t.Instance);
                    else if (t.Lifetime == DependencyInjectionLifetime.PerDependency) services.AddTransient(t.AsType, t.Type);
                    else services.AddScoped(t.AsType, t.Type);
                }
                AddRepositories(services, typeof(RealEstateExtension).Assembly);
                services.AddScoped<Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories.RealEstateGroupDataRepository>();
                var httpClient = new HttpClient();
                services.AddSingleton(httpClient);
                // The three API clients share one HttpClient and target the local listener's URL.
                services.AddTransient<IRealEstateClient>(_ => new RealEstateClient(url, httpClient));
                services.AddTransient<IMembersClient>(_ => new MembersClient(url, httpClient));
                services.AddTransient<IListingsClient>(_ => new ListingsClient(url, httpClient));
                services.AddScoped<IRepositoryProvider>(sp => new ScopeRepositoryProvider(sp, new List<Assembly> { typeof(Calvora.EvtaVel.BusinessLayer.RealEstate.RealEstateServices).Assembly }));
                // This dependency resolves to null, so its consumers get no instance.
                services.AddScoped<Calvora.DAL.Entities.IxraNix>(_ => null);
                services.AddSingleton(RealEstateServicesTests.CreateMapper());
                services.AddSingleton<ILogger>(NullLogger.Instance);
                services.AddSingleton<ISessionProvider>(sessions);
                services.AddSingleton<IConnectionManager>(new Connected());
                services.AddTransient(_ => new EntitiesCrawler());
                var fileStoreManager = new FileStoreManager();
                // Downloaded files go to the data container rooted at files under the temporary
                // directory; the photo assertion below reads from a subfolder there.
                fileStoreManager.AddContainer(new FileSystemContainer(FileStoreBaseContainersName.Data, Path.Combine(dir, "files"), fileStoreManager));
                services.AddSingleton<IFileStoreManager>(fileStoreManager);
                using var built = services.BuildServiceProvider();
                // Assigning the built container here is what makes LazyProvider, and so every
                // session, resolve from it.
                provider = built;

                // Player 5 goes through its first startup, fetching its group, the group data and
                // the photo from the fake API.
                await extension.StartAsync(new PlayerDefinition { Id = 5 }, null, isFirstStartup: true);

                using var context = new SyneRioDataContextSqlite("Data Source=" + Path.Combine(dir, "data", "realestate.db"));
                // The player is stored against group 10, and the listing, its photo, the member
                // and the photo's bytes are each checked against what the fake API served.
                Assert.Equal(10, (await context.PlayersGroupes.SingleAsync(p => p.PlayerId == 5)).GroupeId);
                var stored = await context.Inscriptions.Include(i => i.Photos).SingleAsync();
                Assert.Equal(("L1", "M1", "front.jpg"), (stored.NoInscription, stored.AgentInscripteur1, stored.Photos.Single().NomFichierPhoto));
                Assert.Equal("Anne", (await context.Membres.SingleAsync()).Prenom);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "files", "sia", "front.jpg")));
            }
            finally
            {
                // The working directory is restored before the temporary directory is deleted, and
                // stopping the listener ends the server loop.
                Environment.CurrentDirectory = previousDirectory;
                listener.Stop();
                SqliteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public async Task Player_session_group_data_of_a_group_without_provider_holds_its_listings()
        {
            // A database file with a unique name, so that test runs do not collide.
            var path = Path.Combine(Path.GetTempPath(), "realestate-" + Guid.NewGuid().ToString("N") + ".db");
            var connectionString = "Data Source=" + path;
            try
            {
                await RealEstateServicesTests.SeedFirmGroupAsync(connectionString);
                using var context = new SyneRioDataContextSqlite(connectionString);
                // The player's copy of the group: its map stores no provider.
                (await context.Groupes.SingleAsync()).ProviderId = null;
                // The change is saved before the services read the group, so they see a group with
                // no provider.
                await context.SaveChangesAsync();
                var mapper = RealEstateServicesTests.CreateMapper();
                var settings = new RealEstateSettings { BaseFilesPath = "http://127.0.0.1/files/" };
                var cache = new CacheProvider(context);
                // The members and listings services share the context, cache, mapper and settings
                // with the outer services.
                var services = new RealEstateServices(context, null, null, new MembersServices(context, cache, mapper, settings),
                    new ListingsServices(context, cache, mapper, settings), mapper, cache, settings);
                // Links player 5 to group 10, the group the repository loads for the PlayerInfo
                // below.
                await services.AssociatePlayerWithGroupAsync(5, 10);
                var repository = new Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories.RealEstateGroupDataRepository(context, null, mapper, services,
                    new PlayerInfo { PlayerId = 5 }, entitiesCrawler: new EntitiesCrawler());

                var data = (RealEstateGroupData)await repository.GetFromSessionAsync();

                // Listing L1 and member M1 come from the seeded group, read through the path for a
                // group without a provider.
                Assert.Equal(("L1", "M1"), (data.Listings.Single().NoInscription, data.Members.Single().Code));
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        [Fact]
        public async Task Group_data_save_keeps_a_stored_listing_whose_first_agent_is_not_in_the_batch()
        {
            var path = Path.Combine(Path.GetTempPath(), "realestate-" + Guid.NewGuid().ToString("N") + ".db");
            var connectionString = "Data Source=" + path;
            try
            {
                await RealEstateServicesTests.SeedFirmGroupAsync(connectionString);
                using var context = new SyneRioDataContextSqlite(connectionString);
                var repository = new Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories.RealEstateGroupDataRepository(context, null, RealEstateServicesTests.CreateMapper(), null);
                var data = new RealEstateGroupData
                {
                    GroupId = 10,
                    Group = new GroupByFirm { Id = 10, Name = "Maison", Type = RealEstateGroupType.ByFirme, FirmCodes = { "B_F1" } },
                    Firms = { new Firm { Code = "B_F1" } },
                    Offices = { new Office { Code = "B_F1_O1", FirmId = "B_F1" } },
                    Members = { new Member { Code = "M1", OfficeId = "B_F1_O1" } },
                    // Its listing agent is inactive, so the group's members leave them out.
                    Listings = { new Listing("L1") { Agent1Code = "M2", BureauInscripteur1Code = "B_F1_O1" } }
                };

                // Saves a batch in which listing L1 names M2 as its first agent, while the batch's
                // members hold only M1.
                await repository.PersistAsync(data);

                using var stored = new SyneRioDataContextSqlite(connectionString);
                // The listing is stored all the same, with its listing office kept.
                Assert.Equal(("L1", "B_F1_O1"), await stored.Inscriptions.Select(i => ValueTuple.Create(i.NoInscription, i.BureauInscripteur1)).SingleAsync());
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                File.Delete(path);
            }
        }

        [Fact]
        public async Task Transactions_clip_gets_its_office_transactions_with_the_group_members_under_its_data_identifier()
        {
            var dir = Directory.CreateTempSubdirectory("lonewolf-clip-").FullName;
            var connectionString = "Data Source=" + Path.Combine(dir, "realestate.db");
            // A single transaction created a day ago, whose status code N passes the open filter
            // below, with a listing end for agent M1 in office O1.
            File.WriteAllText(Path.Combine(dir, "transactions.json"), $$"""
            [ { "Id": "T1", "Number": "1001", "StatusCode": "N", "SellPrice": 450000, "CreatedTimestamp": "{{DateTimeOffset.Now.AddDays(-1):o}}",
                "Tiers": [ { "Id": "1", "AgentCommissions": [ { "Id": "c1", "OfficeId": "O1", "EndCode": "L", "EndCount": 1, "Agent": { "Id": "M1", "FirstName": "Anne", "LastName": "Tremblay" } } ] } ] } ]
            """);
            try
            {
                await RealEstateServicesTests.SeedFirmGroupAsync(connectionString);
                var services = new ServiceCollection();
                services.AddSingleton(new LonewolfSettings { ApiUrl = Path.Combine(dir, "transactions.json") });
                services.AddScoped<SyneRioDataContext>(_ => new SyneRioDataContextSqlite(connectionString));
                services.AddScoped<LonewolfTransactionsProvider>();
                services.AddScoped<ITransactionsProviderFactory, TransactionsProviderFactory>();
                using var provider = services.BuildServiceProvider();
                using var scope = provider.CreateScope();
                var fileStoreManager = new FileStoreManager();
                // The data provider caches through a store on this container, which is registered
                // under the name CachingStore uses.
                fileStoreManager.AddContainer(new FileSystemContainer(CachingStore.CACHING_STORE_NAME, Path.Combine(dir, "cache"), fileStoreManager));
                var dataProvider = new LonewolfDataProvider(scope.ServiceProvider.GetRequiredService<ITransactionsProviderFactory>(), new CachingStore(fileStoreManager), null);
                // The clip's data holds the office and member that the transactions are matched
                // against; the member's first and last names become the agent name.
                var clip = new RealEstateClip(PlaylistClipSubType.RealEstateTransactionCount)
                {
                    DataProviderId = 8,
                    Data = new RealEstateGroupData { GroupId = 10, Offices = { new Office { Code = "B_F1_O1" } }, Members = { new Member { Code = "M1", FirstName = "Anne", LastName = "Tremblay" } } },
                    Filters = { ImmoDataFilter.CreateImmoDataFilter(ImmoFilterObjectType.TRANSACTIONS_STATUS_OPEN, ImmoFilterCondition.IN, "true") }
                };

                var data = Assert.IsType<RealEstateTransactionsDatasourceData>((await dataProvider.GetDatasForClipAsync(clip, scope.ServiceProvider)).Single());

                Assert.Equal(("1001", "Anne Tremblay"), (data.Data.Transactions.Single().TransactionNumber, data.Data.Transactions.Single().ListingAgent));
                // The identifier joins a leading name, the clip sub type, the data provider id 8,
                // a boolean flag, and each filter's type, object type, condition and value,
                // separated by underscores.
                Assert.Equal("RealEstate_RealEstateTransactionCount_8_False_ImmoDataFilter_TRANSACTIONS_STATUS_OPEN_IN_true", data.UniqueIdentifier);
            }
            finally
            {
                SqliteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Real_estate_component_of_a_display_link_is_stored_with_the_link_and_read_back_with_its_template_component()
        {
            var mapper = RealEstateServicesTests.CreateMapper();
            var link = new Calvora.EvtaVel.Display.DisplayTemplateLink { Id = 2 };
            link.Components.Add(new Calvora.EvtaVel.Components.RealEstateComponent { Id = 1, TemplateLinkId = 2, TemplateComponentId = 3, ShowAddress = true });

            // Mapping a display link to its stored entity carries the component over with its
            // template component id.
            var stored = mapper.Map<Calvora.DAL.Entities.PlayerDisplayTemplate>(link).RealEstateComponents.Single();
            // The read-back mapping takes the template component from this navigation entity, as a
            // loaded entity would provide it.
            stored.Component = new Calvora.DAL.Entities.TemplateComponent { Id = 3, Name = "Listings" };
            var read = mapper.Map<Calvora.EvtaVel.Components.RealEstateComponent>(stored);

            Assert.Equal((3L, true), (stored.ComponentId, stored.ShowAddress));
            Assert.Equal("Listings", read.TemplateComponent.Name);
        }

        [Fact]
        public void Listing_asking_price_goes_to_the_player_store_and_back_so_the_on_sale_filter_keeps_it()
        {
            var mapper = RealEstateServicesTests.CreateMapper();
            // BuyingPrice is stored as PrixDemande, and the read-back listing must keep it for the
            // on-sale filter to match.
            var stored = mapper.Map<Inscriptions>(new Listing("L1") { BuyingPrice = 450000 });
            var read = mapper.Map<Listing>(stored);

            var onSale = RealEstateDatasourceData.FilterListingList(new[] { read },
                new[] { ImmoDataFilter.CreateImmoDataFilter(ImmoFilterObjectType.PROPERTY_ONSALE, ImmoFilterCondition.IN, "true") });

            Assert.Equal(450000, stored.PrixDemande);
            Assert.Equal("L1", onSale.Single().NoInscription);
        }

        [Fact]
        public void Top_offices_clip_shows_each_office_under_its_agent_with_the_most_listings()
        {
            // Each transaction carries one commission that ends a listing (EndCode L, EndCount 1)
            // for the given agent.
            Transaction Listed(string agent) => new Transaction { SellPrice = 100000, CreatedTimestamp = DateTimeOffset.Now, Tiers = new List<Tier> { new Tier { MemberCommissions = new List<MemberCommission> {
                new MemberCommission { AgentId = agent, EndCode = "L", EndCount = 1, Member = new Member { FirstName = agent } } } } } };
            // Both members belong to office O1, so all three listings fall in one office.
            var clip = new RealEstateClip { Data = new RealEstateGroupData { Members = { new Member { Code = "M1", OfficeId = "O1" }, new Member { Code = "M2", OfficeId = "O1" } } } };

            var office = Assert.Single(new RealEstateTopOfficesDatasourceData(clip, new[] { Listed("M1"), Listed("M2"), Listed("M2") }).Data.TopAgents);

            // The office row shows M2, which has two listings against M1's one, while ListingUnits
            // is the office's total of 1 + 2 = 3.
            Assert.Equal(("M2", 3), (office.AgentId, office.ListingUnits));
        }

        [Fact]
        public async Task Firm_fetch_error_gives_null_and_member_save_is_skipped_under_their_codes()
        {
            using var server = new Program.Tests.Extensions.RecordingServer(new());
            var log = new Program.Tests.Extensions.ExtensionsLog();
            // The firm repository calls the recording server through a real client; the member
            // repository gets neither a data context nor a client.
            var firms = new Calvora.EvtaVel.Iclient.Extensions.Repositories.FirmRepository(null, new RealEstateClient(server.Url, new HttpClient()), log);
            var members = new Calvora.EvtaVel.Iclient.Extensions.Repositories.MemberRepository(null, null, log);

            Assert.Null(await firms.FetchAsync("B_F1", default));
            // The member save is expected to report Skipped rather than throw.
            Assert.Equal(SaveResultTypes.Skipped, (await members.PersistAsync(new Member { Code = "M1" })).Result);
        }

        /// <summary>
        /// Defers every lookup to the provider the function returns at that moment, so the wrapper
        /// can be created before that provider exists.
        /// </summary>
        private class LazyProvider(Func<IServiceProvider> get) : IServiceProvider
        {
            public object GetService(Type serviceType) => get().GetService(serviceType);
        }
    }
}
