/*
 * Sets up a per-instance test world for the business layer. A temp folder holds a migrated Sqlite
 * database and the file store folders, and a loopback HTTP server answers with whatever tests put
 * in Served. A container registers, by reflection over two assemblies, the repository, external
 * provider and service classes, next to fixed singletons. The fixture is also the
 * ISessionProvider, so sessions the services start are scopes of that same container. Tests seed
 * rows with SeedAsync and resolve services from a scope; Dispose stops the server, disposes the
 * container and then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Quartz.Impl;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Configuration;
using Calvora.EvtaVel.BusinessLayer.Data.External;
using Calvora.EvtaVel.BusinessLayer.Data.Schedule;
using Calvora.EvtaVel.BusinessLayer.Data.Weather;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Files;
using Calvora.ServerFileStore;
using Calvora.ServerFileStore.FileSystem;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Directory = System.IO.Directory;

namespace Program.Tests.BusinessLayer
{
    /// <summary>
    /// The player's wiring of the business layer (IclientCore, BusinessLayerRepositoryProvider): a migrated
    /// local Sqlite file, the mapper from the profiles, the repositories and services in one container.
    /// </summary>
    public sealed class BusinessLayerFixture : IDisposable, ISessionProvider
    {
        /// <summary>
        /// Each fixture gets its own folder, so its database file and store folders never meet
        /// another test's; Dispose deletes the whole tree.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("bl-tests").FullName;
        public readonly ServiceProvider Container;
        public readonly TestLog Logged = new TestLog();
        /// <summary>
        /// Static, so the mapper is built once from the profiles AddMaps finds in both assemblies
        /// and is shared by every fixture.
        /// </summary>
        public static readonly IMapper Mapper = new MapperConfiguration(cfg => cfg.AddMaps(Assemblies)).CreateMapper();
        /// <summary>
        /// A new array on each read; the same two assemblies feed the mapper, the repository
        /// provider and the constructor's reflection scan.
        /// </summary>
        private static Assembly[] Assemblies => new[] { typeof(EvvavioBaseServices).Assembly, typeof(Calvora.EvtaVel.Data.External.BaseExternalProvider).Assembly };

        /// <summary>
        /// Resolve looks types up in the provider it was built with; since it is registered per
        /// scope, that is the scope's provider, and repositories share that scope's context.
        /// </summary>
        private sealed class Provider(IServiceProvider sp) : AssembliesRepositoryProvider(Assemblies.ToList())
        {
            protected override object Resolve(Type type) => sp.GetService(type);
        }

        /// <summary>
        /// A session owns one container scope: its services come from that scope, and disposing the
        /// session disposes the scope and all it created.
        /// </summary>
        private sealed class Session(IServiceScope scope) : ISession
        {
            public void Dispose() => scope.Dispose();
            public object GetService(Type serviceType) => scope.ServiceProvider.GetService(serviceType);
        }

        /// <summary>Answers the player's requests for files on 127.0.0.1 with the bodies set in Served.</summary>
        public readonly Dictionary<string, (string ContentType, byte[] Body)> Served = new();
        private readonly HttpListener listener = new HttpListener();
        public readonly string ServerUrl;

        /// <summary>
        /// GetIplayerPath returns the fixture's folder, so paths built from it land under Dir and
        /// are deleted with it.
        /// </summary>
        private sealed class TestFilenameProvider(IxraNix context, string dir) : FilenameProvider(context)
        {
            public override string GetIplayerPath() => dir;
        }

        /// <summary>
        /// The configure callback runs after every default registration, so a test can add to or
        /// replace them; for a single service the container resolves the last registration.
        /// </summary>
        public BusinessLayerFixture(Action<IServiceCollection> configure = null)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            listener.Prefixes.Add(ServerUrl + "/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var request = await listener.GetContextAsync();
                    // Matching is on the path alone, since AbsolutePath drops the query: a request
                    // to "/weather?lat=45.5" finds the entry stored under "/weather".
                    var found = Served.TryGetValue(request.Request.Url.AbsolutePath, out var answer);
                    // Unknown paths get 404 with an empty body.
                    request.Response.StatusCode = found ? 200 : 404;
                    if (found)
                    {
                        request.Response.ContentType = answer.ContentType;
                        await request.Response.OutputStream.WriteAsync(answer.Body);
                    }
                    request.Response.Close();
                }
            });

            // Pooling is off so that closing a connection also releases local.db, which the
            // recursive delete in Dispose has to remove.
            var connection = "Data Source=" + Path.Combine(Dir, "local.db") + ";Pooling=False";
            // All migrations are applied once, in a context disposed right away, before any
            // service is built.
            using (var context = new IxraNixSqlite(connection)) context.Database.Migrate();
            var files = new FileStoreManager();
            // Each folder is also its container's uri, which the video conversion reads the upload from.
            foreach (var name in new[] { FileStoreBaseContainersName.Data, FileStoreBaseContainersName.Temp, CachingStore.CACHING_STORE_NAME })
            {
                // Folders are named after the lowercased container name, and the trailing slash
                // makes the uri name the folder itself.
                var folder = Directory.CreateDirectory(Path.Combine(Dir, name.ToLower())).FullName;
                files.AddContainer(new FileSystemContainer(name, folder, files, new Uri(folder + "/").AbsoluteUri));
            }

            var services = new ServiceCollection();
            // Every scope builds its own context, and with no tracking the entities it reads come
            // back detached, so a later save of a read object does not clash with a tracked copy.
            services.AddScoped<IxraNix>(_ => new IxraNixSqlite(connection) { ChangeTracker = { QueryTrackingBehavior = QueryTrackingBehavior.NoTracking } });
            // Only concrete, closed classes can be registered this way; abstract and open generic
            // types are skipped.
            foreach (var type in Assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                // A repository is registered as itself, and each of its non-System interfaces is
                // forwarded to that registration, so in one scope every such interface gives the
                // same instance.
                if (type.GetInterfaces().Any(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IRepository<>) || i.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>))))
                {
                    services.AddScoped(type);
                    foreach (var i in type.GetInterfaces().Where(i => !i.Namespace.StartsWith("System")))
                        services.AddScoped(i, sp => sp.GetRequiredService(type));
                }
                else if (type.BaseType == typeof(Calvora.EvtaVel.Data.External.BaseExternalProvider))
                    services.AddTransient(type);
                else if (type.IsSubclassOf(typeof(BaseServices)))
                    services.AddScoped(type, sp =>
                    {
                        // Constructor arguments are filled from the scope's container; only
                        // services deriving from EvvavioBaseServices then get AttachIdentity with
                        // a GodIdentity.
                        var s = ActivatorUtilities.CreateInstance(sp, type);
                        (s as EvvavioBaseServices)?.AttachIdentity(new GodIdentity());
                        return s;
                    });
            }
            services.AddScoped<IRepositoryProvider>(sp => new Provider(sp));
            services.AddSingleton<IAuthorizationService>(new SimpleAuthorizationService(null));
            services.AddSingleton(Mapper);
            services.AddSingleton<IFileStoreManager>(files);
            // The fixture itself, so sessions started by services are scopes of this same
            // container.
            services.AddSingleton<ISessionProvider>(this);
            services.AddSingleton(new HttpClient());
            services.AddSingleton<ICalvoraLogger>(Logged);
            services.AddScoped<ICachingStore, CachingStore>();
            services.AddTransient<ExternalDataProvider>();
            services.AddTransient<WeatherDataProvider>();
            services.AddTransient<IcsScheduleDataProvider>();
            // Built per scope on that scope's context, with the fixture's folder as its path.
            services.AddScoped<IFilenameProvider>(sp => new TestFilenameProvider(sp.GetRequiredService<IxraNix>(), Dir));
            // The weather provider calls the local server, so a test serves its weather answer
            // under "/weather" in Served.
            services.Configure<WeatherSettings>(o => o.WeatherApiUrl = ServerUrl + "/weather");
            configure?.Invoke(services);
            Container = services.BuildServiceProvider();
        }

        /// <summary>A Quartz scheduler set up as the player sets it up, named apart so tests don't share one.</summary>
        public static Task<Quartz.IScheduler> NewQuartzAsync() => new StdSchedulerFactory(new NameValueCollection
            { { "quartz.serializer.type", "binary" }, { "quartz.scheduler.instanceName", Guid.NewGuid().ToString() } }).GetScheduler();

        /// <summary>The player's log, kept in memory.</summary>
        public sealed class TestLog() : LoggerWithQueue(NullLogger.Instance)
        {
            public readonly List<string> Errors = new();
            public override void Log(LogLevel logLevel, Exception exception, string message, params object[] parameters)
            {
                // Only Error and above are kept, as "message with parameters filled, a space, then
                // the exception", e.g. "Clip {0} failed" with 7 gives "Clip 7 failed " and the
                // exception text; the lock is there because services can log from several threads.
                if (logLevel >= LogLevel.Error) lock (Errors) Errors.Add(string.Format(message, parameters) + " " + exception);
            }
            /// <summary>
            /// Nothing is sent anywhere; logs live only in Errors.
            /// </summary>
            protected override Task SendLogs(IEnumerable<Calvora.Common.Logging.Log> logs) => Task.CompletedTask;
            protected override Calvora.Common.Logging.ApplicationSession GetDefaultSession() => null;
        }

        /// <summary>Stores records in the local database as the player's synchronisation does, in a context of their own.</summary>
        public async Task SeedAsync(params object[] records)
        {
            using var scope = Container.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<IxraNix>();
            // Records of any entity type go in together and are marked Added; Ids set by the test,
            // such as File 7, are inserted as given, so later clips can point at them.
            context.AddRange(records);
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Each session opens a new scope; whoever takes it must dispose it.
        /// </summary>
        public ISession StartSession() => new Session(Container.CreateScope());

        public void Dispose()
        {
            // The server stops first and the container is disposed before the delete, so no
            // context still holds the database file.
            listener.Close();
            Container.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
