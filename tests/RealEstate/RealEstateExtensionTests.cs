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
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Extensions.RealEstate;
using Calvora.EvtaVel.Products.Player;
using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Offices;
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
    [CollectionDefinition("RealEstateWorkingDirectory", DisableParallelization = true)]
    public class RealEstateWorkingDirectoryCollection { }

    [Collection("RealEstateWorkingDirectory")]
    public class RealEstateExtensionTests
    {
        private class Connected : IConnectionManager
        {
            public ConnectionState ConnectionState => ConnectionState.Connected;
            public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;
        }

        private class Sessions(IServiceProvider provider) : ISessionProvider
        {
            public ISession StartSession() => new Session(provider.CreateScope());
        }

        private class Session(IServiceScope scope) : ISession
        {
            public object GetService(Type serviceType) => scope.ServiceProvider.GetService(serviceType);
            public void Dispose() => scope.Dispose();
        }

        private class ScopeRepositoryProvider(IServiceProvider provider, List<Assembly> assemblies) : AssembliesRepositoryProvider(assemblies)
        {
            protected override object Resolve(Type type) => provider.GetService(type);
        }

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
            var responses = new Dictionary<string, byte[]>
            {
                ["/api/realestate/players/5/group"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(group)),
                ["/api/realestate/groups/10"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(group)),
                ["/api/realestate/groups/10/data"] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)),
                ["/photos/front.jpg"] = new byte[] { 1, 2, 3 },
            };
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
                    ctx.Response.Close();
                }
            });

            try
            {
                Environment.CurrentDirectory = dir;
                var services = new ServiceCollection();
                var provider = (IServiceProvider)null;
                var sessions = new Sessions(new LazyProvider(() => provider));
                var extension = new RealEstateExtension(sessions, NullLogger.Instance);
                var configuration = extension.GetDependencyInjectionConfiguration();
                // As the player's container: the extension's types, its repositories, the API clients and the business layer's.
                foreach (var t in configuration.Types)
                {
                    if (t.Lifetime == DependencyInjectionLifetime.SingleInstance && t.Instance != null) services.AddSingleton(t.AsType, t.Instance);
                    else if (t.Lifetime == DependencyInjectionLifetime.PerDependency) services.AddTransient(t.AsType, t.Type);
                    else services.AddScoped(t.AsType, t.Type);
                }
                AddRepositories(services, typeof(RealEstateExtension).Assembly);
                services.AddScoped<Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories.RealEstateGroupDataRepository>();
                var httpClient = new HttpClient();
                services.AddSingleton(httpClient);
                services.AddTransient<IRealEstateClient>(_ => new RealEstateClient(url, httpClient));
                services.AddTransient<IMembersClient>(_ => new MembersClient(url, httpClient));
                services.AddTransient<IListingsClient>(_ => new ListingsClient(url, httpClient));
                services.AddScoped<IRepositoryProvider>(sp => new ScopeRepositoryProvider(sp, new List<Assembly> { typeof(Calvora.EvtaVel.BusinessLayer.RealEstate.RealEstateServices).Assembly }));
                services.AddScoped<Calvora.DAL.Entities.IxraNix>(_ => null);
                services.AddSingleton(RealEstateServicesTests.CreateMapper());
                services.AddSingleton<ILogger>(NullLogger.Instance);
                services.AddSingleton<ISessionProvider>(sessions);
                services.AddSingleton<IConnectionManager>(new Connected());
                services.AddTransient(_ => new EntitiesCrawler());
                var fileStoreManager = new FileStoreManager();
                fileStoreManager.AddContainer(new FileSystemContainer(FileStoreBaseContainersName.Data, Path.Combine(dir, "files"), fileStoreManager));
                services.AddSingleton<IFileStoreManager>(fileStoreManager);
                using var built = services.BuildServiceProvider();
                provider = built;

                await extension.StartAsync(new PlayerDefinition { Id = 5 }, null, isFirstStartup: true);

                using var context = new SyneRioDataContextSqlite("Data Source=" + Path.Combine(dir, "data", "realestate.db"));
                Assert.Equal(10, (await context.PlayersGroupes.SingleAsync(p => p.PlayerId == 5)).GroupeId);
                var stored = await context.Inscriptions.Include(i => i.Photos).SingleAsync();
                Assert.Equal(("L1", "M1", "front.jpg"), (stored.NoInscription, stored.AgentInscripteur1, stored.Photos.Single().NomFichierPhoto));
                Assert.Equal("Anne", (await context.Membres.SingleAsync()).Prenom);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "files", "sia", "front.jpg")));
            }
            finally
            {
                Environment.CurrentDirectory = previousDirectory;
                listener.Stop();
                SqliteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }

        private class LazyProvider(Func<IServiceProvider> get) : IServiceProvider
        {
            public object GetService(Type serviceType) => get().GetService(serviceType);
        }
    }
}
