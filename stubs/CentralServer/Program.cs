// Stands in for the central servers the player, the iwatch and the updater call: the API (answered
// through the business layer on a server-side database), its SignalR hub, the identity server, the
// update server and the weather API, all on one port.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using IxraNixSqlite = Calvora.DAL.Entities.IxraNixSqlite;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Configuration;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Logs;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.Job;
using Calvora.EvtaVel.Data.External;
using Calvora.ServerFileStore;
using Calvora.ServerFileStore.FileSystem;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Quartz.Impl;

namespace CentralServer
{
    /// <summary>
    /// Builds and runs one ASP.NET Core host that serves the identity, update, feed and API routes
    /// and the SignalR hub at /iclienthub on a single loopback port, with its data folder, store
    /// folder and port read from configuration. Build registers the business layer by reflection:
    /// repositories are scoped and also resolvable through each of their interfaces outside System
    /// namespaces, services are scoped with the scope's RequestIdentity attached, and Quartz jobs
    /// and external providers are transient. The file-store containers and both Sqlite databases
    /// live in the store folder. InitAsync has to run after Build and before RunAsync, because it
    /// migrates both databases, creates the breadcrumbs view, seeds the data and registers three
    /// recurring jobs. Each scope's RequestIdentity starts as a GodIdentity. Each session gets a
    /// fresh DI scope, and disposing the session releases that scope.
    /// </summary>
    public static class CentralServerHost
    {
        public static async Task Main(string[] args)
        {
            var app = Build(args);
            await InitAsync(app);
            await app.RunAsync();
        }

        /// <summary>
        /// Settings come from appsettings.json beside the program, overridable on the command line
        /// (--Port=0 takes a free port; app.Urls gives it once started).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var config = builder.Configuration;
            string dataFolder = Path.GetFullPath(config["DataFolder"] ?? "data", AppContext.BaseDirectory);
            string storeFolder = Path.GetFullPath(config["StoreFolder"] ?? "store", AppContext.BaseDirectory);
            Directory.CreateDirectory(storeFolder);
            builder.WebHost.UseUrls($"http://127.0.0.1:{config["Port"] ?? "5080"}");

            var services = builder.Services;
            services.AddSignalR().AddNewtonsoftJsonProtocol();
            services.AddHttpContextAccessor();
            services.AddSingleton(new ServerFolders(dataFolder, storeFolder));
            services.AddSingleton(new TokenIssuer(Path.Combine(storeFolder, "refreshtokens.json"), config["ClientSecret"] ?? "", int.Parse(config["TokenLifetimeSeconds"] ?? "3600")));
            services.AddSingleton<IUpdateSignalNotifierService, HubSignalNotifier>();
            services.AddSingleton<IUserSignalNotifierService, UserSignalLog>();
            services.AddScoped<RequestIdentity>();
            AddBusinessLayer(services, storeFolder);
            AddRealEstate(services, storeFolder, config);

            var app = builder.Build();
            app.Services.GetRequiredService<Quartz.IScheduler>().JobFactory = new QuartzJobFactory(app.Services);
            app.UseWebSockets();
            app.UseMiddleware<BearerTokenMiddleware>();
            IdentityEndpoints.Map(app);
            UpdateEndpoints.Map(app);
            FeedEndpoints.Map(app);
            ApiRoutes.Map(app);
            app.MapHub<ClientHub>("/iclienthub");
            return app;
        }

        /// <summary>
        /// Stands in for the server database's function dbo.GetPlayersBreadcrumbs: each player's path,
        /// its account groups from the top down and then its name (as the alert names it).
        /// </summary>
        private const string PlayersBreadcrumbsView = @"CREATE VIEW IF NOT EXISTS GetPlayersBreadcrumbs AS
            WITH RECURSIVE Path (Id, GroupId, Name) AS (
                SELECT p.Id, g.ParentGroup, g.Name || ' > ' || COALESCE(p.Description, p.ReferenceNumber, p.Id)
                FROM products AS p JOIN Sites AS s ON s.Id = p.SiteId JOIN GroupAccounts AS g ON g.Id = s.GroupAccountId
                UNION ALL
                SELECT Path.Id, g.ParentGroup, g.Name || ' > ' || Path.Name FROM Path JOIN GroupAccounts AS g ON g.Id = Path.GroupId)
            SELECT Id, Name FROM Path WHERE GroupId IS NULL";

        /// <summary>
        /// Migrates the database as the player does, seeds it on first start and schedules the
        /// server-side jobs.
        /// </summary>
        public static async Task InitAsync(WebApplication app)
        {
            using (var scope = app.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<IxraNix>();
                await context.Database.MigrateAsync().ConfigureAwait(false);
                await context.Database.ExecuteSqlRawAsync(PlayersBreadcrumbsView).ConfigureAwait(false);
                await scope.ServiceProvider.GetRequiredService<SyneRioDataContext>().Database.MigrateAsync().ConfigureAwait(false);
                await Seed.RunAsync(scope.ServiceProvider, app.Services.GetRequiredService<ServerFolders>()).ConfigureAwait(false);
            }
            var scheduler = app.Services.GetRequiredService<Calvora.Common.Scheduler.IScheduler>();
            scheduler.Register(new AlertsUpdateJobDefinition(), TimeSpan.FromMinutes(1));
            scheduler.Register(new FileStoreStatusUpdateJobDefinition(), TimeSpan.FromMinutes(5));
            scheduler.Register(new UpdateUsersLastActiviyJobDefinition(), TimeSpan.FromMinutes(1));
        }

        private static void AddBusinessLayer(IServiceCollection services, string storeFolder)
        {
            var businessLayer = typeof(EvvavioBaseServices).Assembly;
            RepositoryProvider.AddAssembly(businessLayer);
            foreach (var type in businessLayer.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                if (type.GetInterfaces().Any(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IRepository<>) || i.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>))))
                {
                    services.AddScoped(type);
                    foreach (var serviceInterface in type.GetInterfaces().Where(i => i.Namespace == null || !i.Namespace.StartsWith("System")))
                        services.AddScoped(serviceInterface, sp => sp.GetRequiredService(type));
                }
                else if (type.IsSubclassOf(typeof(BaseServices)))
                {
                    // Each service runs as the caller: the player the request's token names, or
                    // the server itself (jobs, seed, identity server).
                    services.AddScoped(type, sp =>
                    {
                        var service = ActivatorUtilities.CreateInstance(sp, type);
                        (service as EvvavioBaseServices)?.AttachIdentity(sp.GetRequiredService<RequestIdentity>().Identity);
                        return service;
                    });
                }
                else if (typeof(Quartz.IJob).IsAssignableFrom(type))
                    services.AddTransient(type);
                else if (type.BaseType == typeof(BaseExternalProvider))
                    services.AddTransient(type);
            }

            var fileStoreManager = new FileStoreManager();
            foreach (var name in new[] { FileStoreBaseContainersName.Data, FileStoreBaseContainersName.Temp, FileStoreBaseContainersName.WebContent, FileStoreBaseContainersName.TemplateIcons, FileStoreBaseContainersName.Screenshots, FileStoreBaseContainersName.Fonts, FileStoreBaseContainersName.LogFiles })
            {
                var path = Path.Combine(storeFolder, "files", name);
                Directory.CreateDirectory(path);
                fileStoreManager.AddContainer(new FileSystemContainer(name, path, fileStoreManager, new Uri(path + "/").AbsoluteUri));
            }
            var connectionString = "Data Source=" + Path.Combine(storeFolder, "central.db");
            IxraNix NewContext()
            {
                var context = new IxraNixSqlite(connectionString, null);
                context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
                return context;
            }
            services.AddScoped(_ => NewContext());
            services.AddSingleton<IFileStoreManager>(fileStoreManager);
            services.AddSingleton<IAuthorizationService>(new SimpleAuthorizationService(null));
            services.AddSingleton<System.Resources.ResourceManager>(Calvora.EvtaVel.BusinessLayer.Resources.Resource.ResourceManager);
            services.AddSingleton<IMapper>(sp => new MapperConfiguration(cfg => cfg.AddMaps(businessLayer, typeof(RealEstateServices).Assembly)).CreateMapper());
            services.AddScoped<IRepositoryProvider>(sp => new RepositoryProvider(sp));
            // The update entries are written in a unit of work of their own, apart from the save that
            // caused them (which still holds its entities when the repository notifies).
            services.AddScoped<IUpdateNotifierService>(sp => new BaseUpdateNotifier(NewContext(), sp.GetRequiredService<IRepositoryProvider>(), sp.GetRequiredService<ICalvoraLogger>(), sp.GetRequiredService<IUpdateSignalNotifierService>()));
            services.AddSingleton<ISessionProvider>(sp => new SessionProvider(sp));
            services.AddSingleton<HttpClient>();
            services.AddSingleton<ILogger>(sp => sp.GetRequiredService<ILoggerFactory>().CreateLogger("CentralServer"));
            services.AddSingleton<ICalvoraLogger>(sp => new DefaultLogger(sp.GetRequiredService<ILogger>(), sp.CreateScope().ServiceProvider.GetRequiredService<LogsServices>()));
            services.AddSingleton<AlertsManager>(sp => new AlertsManager(sp.GetRequiredService<ISessionProvider>()));
            services.AddScoped<ICachingStore, CachingStore>();
            services.AddSingleton<Calvora.EvtaVel.BusinessLayer.Fonts.IFontFileInfoProvider, Calvora.EvtaVel.BusinessLayer.Fonts.FontFileInfoProvider>();
            services.AddSingleton<ExternalDataUpdateTracker>();
            services.AddTransient<EntitiesCrawler>();
            services.AddSingleton<IVideoConverter>(sp => new GroupVideoConverter(Path.Combine(storeFolder, "conversions"), sp.GetRequiredService<IFileStoreManager>(), sp.GetRequiredService<ISessionProvider>()));
            services.AddSingleton<IImageConverter, Calvora.EvtaVel.BusinessLayer.MediaConversion.LibVipsImageConverter>();
            services.AddSingleton<IVideoThumbnailProvider, Calvora.EvtaVel.BusinessLayer.FFmpeg.FFmpegWrapper>();
            services.AddScoped<Calvora.EvtaVel.BusinessLayer.MediaConversion.FileGroupsServices>();
            services.AddSingleton(new StdSchedulerFactory(new System.Collections.Specialized.NameValueCollection { ["quartz.scheduler.instanceName"] = "CentralServer-" + Guid.NewGuid().ToString("N") }).GetScheduler().GetAwaiter().GetResult());
            services.AddSingleton<Calvora.Common.Scheduler.IScheduler>(sp => new EvvavioScheduler(sp.GetRequiredService<Quartz.IScheduler>(), sp.GetRequiredService<ILogger>()));
        }

        /// <summary>
        /// The real-estate business layer (025) on its own Sqlite file in the store folder; the
        /// LoneWolf transactions provider reads its settings from the "Lonewolf" section.
        /// </summary>
        private static void AddRealEstate(IServiceCollection services, string storeFolder, IConfiguration config)
        {
            RepositoryProvider.AddAssembly(typeof(RealEstateServices).Assembly);
            var connectionString = "Data Source=" + Path.Combine(storeFolder, "realestate.db");
            services.AddScoped<SyneRioDataContext>(_ => new SyneRioDataContextSqlite(connectionString));
            services.AddSingleton(config.GetSection("RealEstate").Get<RealEstateSettings>() ?? new RealEstateSettings());
            services.AddSingleton(config.GetSection("Lonewolf").Get<LonewolfSettings>() ?? new LonewolfSettings());
            services.AddScoped<IRealEstateCacheProvider, CacheProvider>();
            services.AddScoped<MembersServices>();
            services.AddScoped<ListingsServices>();
            services.AddScoped<RealEstateServices>();
            services.AddScoped<IRealEstateServices>(sp => sp.GetRequiredService<RealEstateServices>());
            services.AddScoped<RealEstateComponentRepository>();
            services.AddScoped<ITransactionsProviderFactory, TransactionsProviderFactory>();
            services.AddTransient<LonewolfTransactionsProvider>();
        }
    }

    public record ServerFolders(string Data, string Store);

    /// <summary>
    /// The identity the business layer services of one scope run as.
    /// </summary>
    public class RequestIdentity
    {
        public IEvvavioIdentity Identity { get; set; } = new GodIdentity();
    }

    internal class SessionProvider(IServiceProvider services) : ISessionProvider
    {
        public ISession StartSession() => new Session(services.CreateScope());
    }

    internal class Session(IServiceScope scope) : ISession
    {
        public object GetService(Type serviceType) => scope.ServiceProvider.GetService(serviceType);
        public void Dispose() => scope.Dispose();
    }
}
