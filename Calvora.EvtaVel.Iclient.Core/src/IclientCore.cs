/*
 * Builds and runs the player client. The constructor sets up process-wide statics: the HTTP client
 * with its token handler, the pipe client with its communication client, and the logger. InitAsync
 * then loads extension assemblies, configures AutoMapper once, registers repositories, API
 * clients, services, queues and the Quartz scheduler in a host, and publishes the host's provider
 * as the static Container. RunAsync needs that Container. It migrates the local database, starts
 * the pipe client, licence manager and SignalR, then returns the player definition while crawling,
 * downloads, extensions and update checks go on in the background. StartScreensAsync opens the
 * active displays, and DisposeAsync cancels the background work and releases what InitAsync built.
 */
using AutoMapper;
using Ical.Net;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.DataHandler.Excel;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Identity;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Configuration;
using Calvora.EvtaVel.BusinessLayer.Data.External;
using Calvora.EvtaVel.BusinessLayer.Data.Parkings;
using Calvora.EvtaVel.BusinessLayer.Data.Schedule;
using Calvora.EvtaVel.BusinessLayer.Data.Weather;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler;
using Calvora.EvtaVel.BusinessLayer.Scheduler.Job;
using Calvora.EvtaVel.BusinessLayer.TextToSpeech;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Core.LocalDatabase;
using Calvora.EvtaVel.Iclient.Core.Repositories;
using Calvora.EvtaVel.Iclient.Extensions;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Products.Player;
using Calvora.Logger;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes;
using Calvora.EvtaVel.Iclient.Core.Update;
using Calvora.DAL.Entities;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Threading;
using Quartz.Spi;
using H.Pipes.Args;
using IScheduler = Calvora.Common.Scheduler.IScheduler;
using Calvora.EvtaVel.Data.External;
using Directory = System.IO.Directory;
using FileGroup = Calvora.EvtaVel.Files.FileGroup;
using RepositoryProvider = Calvora.EvtaVel.Iclient.Core.Repositories.RepositoryProvider;

namespace Calvora.EvtaVel.Iclient.Core
{
    /// <summary>
    /// The calls must come in order: constructor, InitAsync, RunAsync, then StartScreensAsync with
    /// the returned player, and finally DisposeAsync. Several fields are static, so a later
    /// instance reuses the HTTP client, pipe client, logger and mapper made by an earlier one.
    /// </summary>
    public class IclientCore
    {
        /// <summary>
        /// Shared by every instance and created only when still null, so a second IclientCore
        /// reuses the same client and handler. DisposeAsync disposes the client only when the
        /// process is exiting.
        /// </summary>
        static HttpClient _httpClient = null;
        static HttpClientHandlerWithToken _httpClientHandlerWithToken = null;
        /// <summary>
        /// Wraps the host logger together with the internal communication client. It is created
        /// once and registered as ICalvoraLogger.
        /// </summary>
        static IclientLogger iclientLogger = null;
        LocalDatabaseInstance _localDatabaseInstance;
        protected FileStoreManager _fileStoreManager;
        ILogger _logger;

        private readonly string extensionsFolder;
        private readonly List<IIclientExtension> Extensions = new List<IIclientExtension>();

        private ITokenProvider _loginProvider;
        private SessionProvider _sessionProvider = new SessionProvider();
        private IScreenStarter _screenStarter;
        private IHost host;
        private string _localDatabaseConnectionString;

        /// <summary>
        /// Built once per process in InitAsync, guarded by AutoMapperInitialized, and registered as
        /// the IMapper singleton.
        /// </summary>
        public static IMapper mapper;

        public static Func<int, Task> RequestExit { get; private set; }

        /// <summary>
        /// The scanned assemblies whose full name does not contain "BusinessLayer". Repository
        /// registration uses them, and so does the RepositoryProvider built in the background
        /// crawl.
        /// </summary>
        public static List<Assembly> RepositoriesAssemblies { get; private set; }

        /// <summary>
        /// Assigned only at the end of InitAsync and set to null at the start of DisposeAsync.
        /// RunAsync, StartAutoUpdater and the token refresh handler read it, so they need InitAsync
        /// to have finished.
        /// </summary>
        public static IServiceProvider Container { get; private set; }

        public static PathsConfiguration PathsConfiguration { get; private set; }



        /// <summary>
        /// Static, so the AssemblyResolve handler is attached and the mapper is built only on the
        /// first InitAsync in the process, even if InitAsync runs again on a new instance.
        /// </summary>
        private static bool AutoMapperInitialized = false;

        public static LoggerFactory loggerFactory;

        public string ServerAccessUrl { get; }



        /// <summary>
        /// Cancelled by DisposeAsync. The background start-up task checks it between each stage and
        /// stops there.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private readonly IVersionUpdater versionUpdater;
        private readonly IMediaCapabilities mediaCapabilities;

        static PipeClient<PlayerInternalCommunicationMessage> pipeClient;
        /// <summary>
        /// Set once by RunAsync, so the pipe event handlers are attached and ConnectAsync is called
        /// a single time per process.
        /// </summary>
        static bool pipeClientInitialized = false;

        static InternalCommunicationClient internalCommunicationClient;

        CancellationTokenSource displayMonitorCts;

        Quartz.IScheduler scheduler;

        /// <summary>
        /// Read by GetReferer. Changing it through SetPlayerId re-registers the token provider so
        /// that outgoing requests carry the new id.
        /// </summary>
        public static long PlayerId { get; set; }

        /// <summary>
        /// Set back to false in the constructor and set to true by the background start-up task
        /// once the cleanup job is registered, just before the update queue is started.
        /// </summary>
        public static bool Ready { get; private set; } = false;

        Task autoUpdaterTask;
        Task displayMonitorTask;
        /// <summary>
        /// requestExit is stored for other code to call. versionUpdater, mediaCapabilities and
        /// logger are optional parameters, but InitAsync registers versionUpdater and
        /// mediaCapabilities as singleton instances.
        /// </summary>
        public IclientCore(string localDatabaseConnectionString, string extensionsFolder, ITokenProvider loginProvider, string serverAccessUrl, PathsConfiguration pathsConfiguration, IScreenStarter screenStarter, Func<int, Task> requestExit, IVersionUpdater versionUpdater = null, IMediaCapabilities mediaCapabilities = null, ILogger logger = null)
        {
            Ready = false;
            // These two lines flip process-wide static switches on types outside this class, so
            // they affect every user of PlaylistElement and the business-layer FileRepository.
            PlaylistElement.AllowPlaylistNull = true;
            Calvora.EvtaVel.BusinessLayer.Repositories.FileRepository.UseIdAsFileName = true;
            RequestExit = requestExit;
            _logger = logger;
            this.extensionsFolder = extensionsFolder;


            // The pipe client and its communication client are created together and only when none
            // exists. DisposeAsync sets pipeClient back to null on exit, so a later constructor
            // creates a new pair.
            if (pipeClient == null)
            {
                pipeClient = new PipeClient<PlayerInternalCommunicationMessage>(PlayerInternalCommunicationMessage.PIPE_NAME, formatter: new NewtonsoftJsonFormatter());
                internalCommunicationClient = new InternalCommunicationClient(pipeClient, screenStarter, logger);
            }


            if (iclientLogger is null)
            {
                iclientLogger = new IclientLogger(logger, internalCommunicationClient);
            }


            _loginProvider = loginProvider;
            // DisposeAsync removes this subscription, so a disposed instance stops revalidating
            // the licence on token refresh.
            _loginProvider.RefreshEvent += _loginProvider_RefreshEvent;

            _screenStarter = screenStarter;


            ServerAccessUrl = serverAccessUrl;
            PathsConfiguration = pathsConfiguration;
            _localDatabaseConnectionString = localDatabaseConnectionString;

            this.versionUpdater = versionUpdater;
            this.mediaCapabilities = mediaCapabilities;

            if (_httpClientHandlerWithToken is null)
            {
                // The handler is passed "logs", the prefix "iclient-" and maxFiles 10.
                // SetTokenProviderForHost on it attaches tokens for ServerAccessUrl.
                _httpClientHandlerWithToken = new LoggableHttpClientHandlerWithToken("logs", "iclient-", maxFiles: 10);
            }
            if (_httpClient is null)
            {
                // New requests default to HTTP/2. The User-Agent product is added only when the
                // client is first created, so the header is not added again by later instances.
                _httpClient = new HttpClient(_httpClientHandlerWithToken) { DefaultRequestVersion = new Version(2, 0) };
                AddDefaultHeadersToHttpClient(_httpClient);
            }
        }

        /// <summary>
        /// Revalidates the licence each time the token provider refreshes, but only when a
        /// LicenceManager can be resolved and the current token is valid.
        /// </summary>
        private void _loginProvider_RefreshEvent(object sender, EventArgs e)
        {
            var licenceManager = Container.GetService<LicenceManager>();
            if (licenceManager != null && _loginProvider.Valid)
            {
                licenceManager.ValidateLicence();
            }
        }

        private string? GetReferer()
        {
            return $"iclient://{PlayerId}";
        }

        public static void AddDefaultHeadersToHttpClient(HttpClient httpClient)
        {
            ProductInfoHeaderValue iclientProductValue = new(new ProductHeaderValue("Calvora.EvtaVel.IClient", Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            httpClient.DefaultRequestHeaders.UserAgent.Add(iclientProductValue);
        }

        public async Task InitAsync()
        {
            if (loggerFactory is null)
            {
                loggerFactory = new LoggerFactory(_logger);
            }

            // Registers the token provider for the server host using the referer for the PlayerId
            // current at this moment.
            _httpClientHandlerWithToken.SetTokenProviderForHost(this.ServerAccessUrl, this._loginProvider, this.GetReferer());

            // These assemblies are scanned for AutoMapper maps, repositories, API clients,
            // BaseServices subclasses, external providers and jobs.
            var assembliesToScan = new List<Assembly>() { typeof(IclientCore).Assembly, typeof(EvvavioBaseServices).Assembly, typeof(BaseExternalProvider).Assembly, typeof(FileResponse).Assembly };

            // Extensions management
            LoadPlugins();
            // The Select is lazy, so GetDependencyInjectionConfiguration runs again each time
            // extensionsConfiguration is enumerated: here, and again in the DI loop near the end.
            // The extensions themselves must be loaded first, which is why LoadPlugins runs just
            // above.
            var extensionsConfiguration = Extensions.Select(e => e.GetDependencyInjectionConfiguration());
            // Adds the assemblies each extension asks to scan, so their maps, repositories and
            // jobs are picked up by the registrations below.
            Extensions.ForEach(e => assembliesToScan.AddRange(extensionsConfiguration.SelectMany(ec => ec.AssembliesToScan).Distinct()));

            if (AutoMapperInitialized == false)
            {
                AppDomain.CurrentDomain.AssemblyResolve += (object sender, ResolveEventArgs args) =>
                {
                    string fileName = args.Name.Contains(',') ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name;
                    fileName += ".dll";
                    string path = Path.Combine(new FileInfo(new Uri(Assembly.GetExecutingAssembly().Location).LocalPath).Directory.FullName, extensionsFolder, fileName);
                    if (System.IO.File.Exists(path))
                    {
                        Assembly? asm = null;
                        try
                        {
                            asm = Assembly.LoadFile(path);
                        }
                        catch (Exception err)
                        {
                            asm = null;
                        }

                        return asm;
                    }
                    return null;
                };

                mapper = new MapperConfiguration(cfg =>
                {
                    cfg.AddMaps(assembliesToScan);
                }).CreateMapper();
                AutoMapperInitialized = true;
            }

            // Built before the container because it is registered as a singleton instance and
            // backs the scoped context registration.
            _localDatabaseInstance = new LocalDatabaseInstance(this._localDatabaseConnectionString, _logger);

            // Virtual, so a subclass can supply another IFileStoreManager. It must run before the
            // IFileStoreManager registration below, which uses _fileStoreManager.
            this.RegisterFileStoreContainers();

            // A single SimpleAuthorizationService, constructed with a null argument, is shared as
            // the IAuthorizationService singleton.
            var authorizationService = new SimpleAuthorizationService(null);

            RepositoriesAssemblies = assembliesToScan.Where(a => !a.FullName.Contains("BusinessLayer")).ToList();

            var builder = Host.CreateApplicationBuilder();
            var services = builder.Services;
            // Registers every type that implements IRepository<> or IRepositoryRelated<,,>. Only
            // the non-BusinessLayer assemblies are used, because business-layer repositories go
            // through BusinessLayerRepositoryProvider instead.
            services.RegisterAssemblyTypes(RepositoriesAssemblies, t => t.GetInterfaces().Where(i => i.IsGenericType).Any(i => i.GetGenericTypeDefinition() == typeof(IRepository<>)));
            services.RegisterAssemblyTypes(RepositoriesAssemblies, t => t.GetInterfaces().Where(i => i.IsGenericType).Any(i => i.GetGenericTypeDefinition() == typeof(IRepositoryRelated<,,>)));
            // Only types whose direct base type is BaseExternalProvider match. They are registered
            // as transient under their own type, not under an interface.
            services.RegisterAssemblyTypes(assembliesToScan, t => t.BaseType == typeof(BaseExternalProvider), ServiceLifetime.Transient, autoAssignInterface: false);


            // Matches concrete types by their name ending in "Client". Each one is registered as
            // transient under each of its service interfaces, and ServerAccessUrl is passed as the
            // extra constructor argument.
            foreach (var clientType in assembliesToScan.GetConcreteTypes().Where(t => t.Name.EndsWith("Client")))
            {
                // Register clients for their interface
                foreach (var t in clientType.GetServiceInterfaces())
                {
                    services.AddTransient(t, sp =>
                    {
                        return ActivatorUtilities.CreateInstance(sp, clientType, this.ServerAccessUrl);
                    });
                }
            }


            // Every BaseServices subclass is scoped and built through ActivatorUtilities, so its
            // constructor dependencies come from the current scope.
            foreach (var serviceType in assembliesToScan.GetConcreteTypes().Where(t => t.IsSubclassOf(typeof(BaseServices))))
            {
                services.AddScoped(serviceType, sp =>
                {
                    var s = ActivatorUtilities.CreateInstance(sp, serviceType);
                    if (s is EvvavioBaseServices baseService)
                    {
                        // Every EvvavioBaseServices instance resolved from the container runs with
                        // GodIdentity attached.
                        baseService.AttachIdentity(new GodIdentity());
                    }
                    return s;
                });
            }

            services.AddSingleton<ISessionProvider>(this._sessionProvider);
            services.AddSingleton<LocalDatabaseInstance>(_localDatabaseInstance);
            services.AddSingleton<HttpClient>(_httpClient);
            services.AddSingleton<IAuthorizationService>(authorizationService);
            services.AddSingleton<IFileStoreManager>(_fileStoreManager);
            services.AddSingleton<ILogger>(_logger);
            services.AddSingleton<ICalvoraLogger>(iclientLogger);

            services.AddSingleton<IInternalCommunicationClient>(internalCommunicationClient);

            services.AddSingleton<ILoggerFactory>(loggerFactory);

            // Each resolution returns a new crawler already wired to the 5xx retry handler. Its
            // limits are set to 50 retries overall and 9 per action.
            services.AddTransient<EntitiesCrawler>(_ =>
            {
                var crawler = new EntitiesCrawler();
                crawler.OnException += this.EntitiesCrawler_OnException;
                crawler.MaxGlobalRetries = 50;
                crawler.MaxRetriesPerAction = 9;

                return crawler;
            });


            // The complement of RepositoriesAssemblies. These assemblies are handed to
            // BusinessLayerRepositoryProvider as its constructor argument.
            var businessLayerAssemblies = assembliesToScan.Where(a => a.FullName.Contains("BusinessLayer")).ToList();
            services.AddScoped<IRepositoryProvider>(sp =>
            {
                return ActivatorUtilities.CreateInstance<BusinessLayerRepositoryProvider>(sp, businessLayerAssemblies);
            });

            services.AddSingleton<UpdateNotifier>();
            // The two interfaces forward to the one UpdateNotifier singleton, so they resolve the
            // same instance. The same pattern is used below for SignalrManager and
            // IConnectionManager, and for EntityUpdateQueue and IUpdateManager.
            services.AddSingleton<IUpdateNotifierService>(sp => sp.GetRequiredService<UpdateNotifier>());
            services.AddSingleton<IIclientUpdateNotifierService>(sp => sp.GetRequiredService<UpdateNotifier>());
            services.AddSingleton<ExternalDataUpdateTracker>();

            services.AddSingleton<IDefinitionProvider, DefinitionProvider>();

            services.AddSingleton<ExternalDataAvailabilityTracker>();
            services.AddTransient<Files.IFilenameProvider, FilenameProvider>();

            services.AddSingleton<Data.IExcelFileParser, ExcelFileParser>();
            // Each scope gets one IxraNix from _localDatabaseInstance.GetContext, which is then
            // shared by that scope's repositories.
            services.AddScoped(_ => GetContext());

            services.AddSingleton<IScreenStarter>(_screenStarter);

            services.AddSingleton<IScheduler, EvvavioScheduler>();

            services.AddSingleton<FilesDownloadQueue>();
            services.AddSingleton<FileGroupsDownloadQueue>();

            services.AddSingleton<SignalrManager>();
            services.AddSingleton<IConnectionManager>(sp => sp.GetRequiredService<SignalrManager>());
            services.AddSingleton<LicenceManager>();
            // The queue uses the same retry handler as the crawlers, so 5xx API errors there are
            // retried with the same back-off.
            services.AddSingleton<EntityUpdateQueue>(sp =>
            {
                var q = ActivatorUtilities.CreateInstance<EntityUpdateQueue>(sp);
                q.OnException += EntitiesCrawler_OnException;
                return q;
            });
            services.AddSingleton<IUpdateManager>(sp => sp.GetRequiredService<EntityUpdateQueue>());

            //Extensions
            services.AddSingleton<IEnumerable<IIclientExtension>>(this.Extensions);

            services.AddSingleton<IMapper>(mapper);


            services.AddSingleton<PlayerInfo>();
            services.AddScoped<ICachingStore, CachingStore>();
            services.AddTransient<ExternalDataProvider>();
            services.AddTransient<WeatherDataProvider>();
            services.AddTransient<DefaultScheduleDataProvider>();
            services.AddTransient<IcsScheduleDataProvider>();
            services.AddTransient<DefaultParkingDataProvider>();
            services.AddTransient<FacebookApiDataProvider>();
            services.AddTransient<MicrosoftCognitiveServicesTextToSpeechDataProvider>();

            // Registers this instance, so services can take IclientCore as a dependency.
            services.AddSingleton(this);

            // The token provider is registered under ITokenProvider. With more than one
            // registration, a single resolve gets the last one.
            services.AddSingleton<ITokenProvider>(_loginProvider);
            services.AddSingleton<ITokenProvider>(_loginProvider);

            services.AddSingleton(TimeProvider.System);

            services.AddSingleton(versionUpdater);
            services.AddSingleton(this.mediaCapabilities);

            services.AddSingleton<VersionUpdateManager>();

            // WeatherApiUrl is read from the appSettings of the configuration file when
            // WeatherSettings options are first built.
            services.Configure<WeatherSettings>(options =>
            {
                options.WeatherApiUrl = ConfigurationManager.AppSettings["WeatherApiUrl"];
            });

            NameValueCollection properties = new()
            {
                {"quartz.serializer.type", "binary" }
            };

            // The binary serializer property is the only one set on the Quartz factory. The
            // scheduler is created before the host is built, so it can be registered as an
            // instance.
            StdSchedulerFactory factory = new StdSchedulerFactory(properties);
            scheduler = await Task.Run(async () => await factory.GetScheduler());
            builder.Services.AddSingleton(typeof(Quartz.IScheduler), scheduler);
            
            // Job classes are registered as transient under their own type, so the
            // QuartzJobFactory set after Build can resolve each job with its dependencies.
            services.RegisterAssemblyTypes(new[] { typeof(IclientCore).Assembly, typeof(BaseJob).Assembly }, t => typeof(Quartz.IJob).IsAssignableFrom(t), ServiceLifetime.Transient, autoAssignInterface: false);

            // Extensions dependency injection
            foreach (var t in extensionsConfiguration.SelectMany(ec => ec.Types))
            {
                // The player serves one tenant: a per-tenant type lives as long as a session, like
                // the scoped services its providers take.
                switch (t.Lifetime)
                {
                    // A lifetime value other than those listed here matches no case and registers
                    // nothing.
                    case DependencyInjectionLifetime.SingleInstance:
                        if (t.Instance != null)
                        {
                            services.AddSingleton(t.AsType, t.Instance);
                        }
                        else
                        {
                            services.AddSingleton(t.AsType, t.Type);
                        }
                        break;
                    case DependencyInjectionLifetime.Tenant:
                    case DependencyInjectionLifetime.PerSession:
                        services.AddScoped(t.AsType, t.Type);
                        break;
                    case DependencyInjectionLifetime.PerDependency:
                        services.AddTransient(t.AsType, t.Type);
                        break;
                }
            }

            this.host = builder.Build();
            // The job factory needs the built provider, so it is set only after Build. The call
            // below blocks until the scheduler has started.
            scheduler.JobFactory = new QuartzJobFactory(host.Services);
            Task.Run(async () => await scheduler.Start()).Wait();

            Container = this.host.Services;
        }
        /// <summary>
        /// Starts the updater at most once, because later calls see autoUpdaterTask already set. It
        /// returns at once without waiting. If start-up throws, the error is logged, a 30-second
        /// delay runs and the task ends without another attempt.
        /// </summary>
        public Task StartAutoUpdater()
        {

            if (autoUpdaterTask is null)
            {
                autoUpdaterTask = Task.Run(async () =>
                {
                    try
                    {
                        using var scope = Container.CreateScope();

                        await versionUpdater.StartAsync(iclientLogger, internalCommunicationClient).ConfigureAwait(false);
                        await scope.ServiceProvider.GetService<VersionUpdateManager>().StartAsync().ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Failed to start updater");
                        await Task.Delay(30 * 1000).ConfigureAwait(false);
                    }
                });
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Sets the wait as a random number of milliseconds from 10000 up to, but not including, a
        /// cap that grows with the attempt. Attempts 1 and 2 cap at 20 s, attempt 3 caps at 30 s,
        /// so the wait falls between 10 and 30 s. From attempt 60 on, the cap is 10 minutes.
        /// </summary>
        private void EntitiesCrawler_OnException(object sender, OnExceptionEventArgs e)
        {
            // Only CalvoraApiException with a status of 500 or more is retried here. Any other
            // exception leaves ShouldRetry and WaitBeforeRetry as the caller set them.
            if (e.Exception is CalvoraApiException && (e.Exception as CalvoraApiException).StatusCode >= 500)
            {
                int maxWaitTime = e.CurrentRetry == 1
                    ? 20000
                    : e.CurrentRetry < 60
                            ? 10000 * e.CurrentRetry
                            : 10 * 60 * 1000;


                var retryAfter = TimeSpan.FromMilliseconds(random.Next(10000, maxWaitTime));
                _logger.LogInformation("Failed request (Code : {0}) retrying in {1} seconds", (e.Exception as CalvoraApiException).StatusCode, retryAfter.TotalSeconds);
                e.ShouldRetry = true;
                e.WaitBeforeRetry = retryAfter;
            }
        }

        virtual protected void RegisterFileStoreContainers()
        {
            _fileStoreManager = new IclientFileStoreManager(PathsConfiguration);
        }

        /// <summary>
        /// Backs the scoped IxraNix registration. Each call asks the local database instance for a
        /// context.
        /// </summary>
        private IxraNix GetContext()
        {
            return _localDatabaseInstance.GetContext();
        }

        /// <summary>
        /// Registering again is needed because the referer string is fixed when the handler is
        /// registered.
        /// </summary>
        public void SetPlayerId(long id)
        {
            PlayerId = id;
            _httpClientHandlerWithToken.SetTokenProviderForHost(this.ServerAccessUrl, this._loginProvider, this.GetReferer());
        }
        /// <summary>
        /// Scans only the top level of extensionsFolder for *.dll files, resolving a relative path
        /// against the current directory. An absent folder loads nothing and is not an error.
        /// </summary>
        private void LoadPlugins()
        {
            _logger?.LogInformation("Loading extensions");
            if (Directory.Exists(extensionsFolder))
            {
                var pluginFiles = Directory.GetFiles(extensionsFolder, "*.dll", SearchOption.TopDirectoryOnly);
                foreach (var file in pluginFiles)
                {
                    LoadPlugin(file);
                }
            }
        }

        /// <summary>
        /// Each type implementing IIclientExtension is built through a constructor taking the
        /// session provider and the logger. Any exception, including one during GetTypes, drops the
        /// rest of that file and is logged. Other files still load.
        /// </summary>
        private void LoadPlugin(string path)
        {
            try
            {
                _logger?.LogDebug(string.Format("Loading extensions from {0}", path));
                var asm = Assembly.LoadFrom(path);
                var types = asm.GetTypes();
                foreach (var type in types)
                {
                    var interfaces = type.GetInterfaces();
                    if (interfaces.Any(t => t == typeof(IIclientExtension)))
                    {
                        _logger?.LogInformation(string.Format("{0} loaded from {1}", type.Name, path));
                        var instance = Activator.CreateInstance(type, this._sessionProvider, this._logger) as IIclientExtension;
                        this.Extensions.Add(instance);
                    }

                }
            }
            catch (Exception e)
            {
                _logger?.LogError(string.Format("Failed to load plugins from {0} : {1}", path, e.Message));
            }
        }

        /// <summary>
        /// The logger is resolved before the try, so RunAsync needs InitAsync to have set
        /// Container. Any failure inside the try is logged with Iclient_FailedToStart and rethrown.
        /// The returned player comes from StartGetInitialDataAsync while its background work is
        /// still running.
        /// </summary>
        public async Task<PlayerDefinition> RunAsync()
        {
            var logger = Container.GetRequiredService<ICalvoraLogger>();
            try
            {
                // Migration runs first, so every later step that reads the local database sees the
                // current schema.
                await this._localDatabaseInstance.MigrateAsync().ConfigureAwait(false);

                // Start pipe client first because we need log handler for startup logs
                if (pipeClient != null && pipeClientInitialized == false)
                {
                    pipeClientInitialized = true;
                    // Not awaited. The connection proceeds while the licence and SignalR start up.
                    _ = Task.Run(StartPipeClientAsync);
                }

                await Container.GetRequiredService<LicenceManager>().InitAsync().ConfigureAwait(false);


                var signalrManager = Container.GetRequiredService<SignalrManager>();
                await signalrManager.StartAsync().ConfigureAwait(false);

                var entityUpdateQueue = Container.GetRequiredService<EntityUpdateQueue>();

                return await StartGetInitialDataAsync(entityUpdateQueue, signalrManager).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger?.LogCode(LogCode.Iclient_FailedToStart, e);
                throw;
            }
        }

        /// <summary>
        /// Attaches the connection and error handlers before ConnectAsync, so the first connect
        /// event is already logged. All handlers log through the static iclientLogger.
        /// </summary>
        private static async Task StartPipeClientAsync()
        {

            pipeClient.MessageReceived += (o, args) =>
            {
                
            };

            pipeClient.Disconnected += (o, args) =>
            {
                iclientLogger?.Log(LogLevel.Information, "Disconnected from iWatch");
            };
            pipeClient.Connected += (o, args) =>
            {
                iclientLogger?.Log(LogLevel.Information, "Connected to iWatch");
            };
            pipeClient.ExceptionOccurred += (o, args) =>
            {
                iclientLogger?.Log(LogLevel.Warning, args.Exception, "Error with iWatch communication");
            };

            await pipeClient.ConnectAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// On Linux, when smoothing is off and DisableFontSmoothingAsync returns true, the exit is
        /// requested and no screen is opened. When smoothing is on, it is enabled only if a
        /// fontconfig folder exists under the current directory.
        /// </summary>
        public async Task StartScreensAsync(PlayerDefinition player)
        {
            var fontConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "fontconfig");

            if (!player.EnableFontSmoothing && RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                if (await FontConfigManager.DisableFontSmoothingAsync(_logger))
                {
                    AppLifeTimeManager.ExitRequested(this);
                    return;
                }
            }
            else if (player.EnableFontSmoothing && RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && Directory.Exists(fontConfigPath))
            {
                await FontConfigManager.EnableFontSmoothingAsync(_logger);
            }

            // Disposed when the method returns. IDefinitionProvider and ICalvoraLogger are
            // singletons, so the instances handed to the screens come from the root and outlive
            // this scope.
            using var scope = Container.CreateScope();

            var calvoraLogger = scope.ServiceProvider.GetRequiredService<ICalvoraLogger>();

            // Displays whose Active flag is false are skipped. Each active one is opened in turn,
            // and its OpenAsync is awaited before the next.
            foreach (var display in player.DisplayDevices.Where(d => d.Active))
            {
                await _screenStarter.Start(display, scope.ServiceProvider.GetRequiredService<IDefinitionProvider>(), _fileStoreManager, calvoraLogger, _httpClient, player.SendProofOfPlay).OpenAsync().ConfigureAwait(false);
            }

            // Started only after every active display has been opened.
            StartDisplayMonitor();

        }
        /// <summary>
        /// Loads the player, from the local store or else from the server, and its displays, then
        /// returns it. Crawling, persisting, extensions, downloads, the updater, the cleanup job
        /// and the update queue run in a background task. That task owns the scope and disposes it.
        /// The outer catch disposes the scope only when a failure happens before the task is handed
        /// off.
        /// </summary>
        private async Task<PlayerDefinition> StartGetInitialDataAsync(EntityUpdateQueue entityUpdateQueue, SignalrManager signalrManager)
        {
            PlayerDefinition player = null;

            // Taken before anything is read, so the last update time saved later for a new player
            // is earlier than every fetch made here.
            var startTime = DateTimeOffset.Now;

            var scope = Container.CreateScope();

            try
            {
                var calvoraLogger = scope.ServiceProvider.GetRequiredService<ICalvoraLogger>();

                bool isNew = false;

                var repo = scope.ServiceProvider.GetRequiredService<IRepository<PlayerDefinition>>();
                var displaysRepo = scope.ServiceProvider.GetRequiredService<IRepositoryRelated<PlayerDefinition, List<DisplayDefinition>, DisplayDefinition>>();
                var updateNotifier = scope.ServiceProvider.GetService<IUpdateNotifierService>();

                player = await repo.GetAsync(PlayerId).ConfigureAwait(false) as PlayerDefinition;

                if (player is null)
                {
                    calvoraLogger?.LogCode(LogCode.Iclient_DownloadPlayerData);
                    // Iclient_DownloadPlayerData is logged and GetOrFetchAsync is called with
                    // false. No entity means start-up cannot go on, so an exception is thrown and
                    // RunAsync logs and rethrows it.
                    var fetchResult = await repo.GetOrFetchAsync(PlayerId, false).ConfigureAwait(false);

                    if (fetchResult.Entity is null)
                    {
                        throw new InvalidOperationException();
                    }

                    player = (PlayerDefinition)fetchResult.Entity;
                    isNew = true;
                }



                if (player is null)
                {
                    throw new InvalidOperationException();
                }

                _screenStarter.AllowHEVC = player.AllowHEVC;

                calvoraLogger?.LogCode(LogCode.Iclient_PlayerStart, ("ReferenceNumber", player.ReferenceNumber), ("Description", player.Description));

                // A freshly fetched player's displays are fetched and marked Added, so
                // PersistAsync stores them. A stored player's displays come from the local store,
                // marked Unchanged.
                if (isNew)
                {
                    player.DisplayDevices = (await displaysRepo.FetchAsync(player.Id).ConfigureAwait(false)) as List<DisplayDefinition>;
                    player.DisplayDevices.ForEach(d => d.EntityState = Calvora.Common.EntityState.Added);
                }
                else
                {
                    player.DisplayDevices = (await displaysRepo.GetAsync(player.Id).ConfigureAwait(false)) as List<DisplayDefinition>;
                    player.DisplayDevices.ForEach(d => d.EntityState = Calvora.Common.EntityState.Unchanged);
                }

                IEnumerable<IBaseEntity> deletedList;

                // Runs detached from the returned player. Passing the cancellation token also
                // keeps the task from starting if cancellation has already been requested.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        int attempt = 0;
                        // Retries without limit, waiting 30 s after each failure, until the crawl
                        // and save succeed or cancellation is requested. Success exits through
                        // break, so attempt only counts failures.
                        while (true)
                        {
                            EntitiesCrawler crawler = null;
                            try
                            {
                                // A new crawler is taken on each attempt, and its progress handler
                                // is removed in finally, so the subscription does not carry over
                                // to later attempts.
                                crawler = scope.ServiceProvider.GetRequiredService<EntitiesCrawler>();
                                crawler.OnProgress += this.EntitiesCrawler_OnProgress;
                                crawler.IgnoreMissingRepositories = true;
                                crawler.AllowDisabled = false;
                                if (!isNew)
                                {
                                    // AllowFetch is cleared for a player that was already stored
                                    // locally. AllowFetch stays at its default only when the
                                    // player was just fetched.
                                    crawler.AllowFetch = false;
                                }
                                var repoProvider = new RepositoryProvider(RepositoriesAssemblies, scope);

                                deletedList = await crawler.LoadRelatedEntitiesAsync(player, repoProvider, blockedTypes: null, cancellationToken: this.cancellationTokenSource.Token).ConfigureAwait(false);

                                if (isNew)
                                {
                                    _screenStarter.UpdateNotificationText("Saving to cache");
                                    // Only a newly fetched player is saved, along with the deleted
                                    // entities the crawler returned. A Failed result throws, and
                                    // the loop treats that as a failed attempt and retries it.
                                    var result = await repo.PersistAsync(player, deletedList, true).ConfigureAwait(false);
                                    if (this.cancellationTokenSource.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    if (result.Result == SaveResultTypes.Failed)
                                    {
                                        throw new InvalidOperationException("Failed to save player definition to local database");
                                    }

                                    await entityUpdateQueue.SetLastUpdateTimeAsync(startTime).ConfigureAwait(false);
                                }

                                break;
                            }
                            catch (Exception e)
                            {
                                _logger.LogError(e, "Failed to retrieve data");
                                _screenStarter.UpdateNotificationText("Failed to retrieve data");
                                await Task.Delay(30 * 1000).ConfigureAwait(false);
                            }
                            finally
                            {
                                if (crawler != null)
                                {
                                    crawler.OnProgress -= this.EntitiesCrawler_OnProgress;
                                }
                            }

                            if (this.cancellationTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            attempt++;
                            // After the tenth failed attempt the updater is started, so a new
                            // version can still be installed even if data never loads. Later calls
                            // do nothing because it is already running.
                            if (attempt == 10)
                            {
                                await StartAutoUpdater();
                            }
                        }



                        if (this.cancellationTokenSource.IsCancellationRequested)
                        {
                            return;
                        }

                        // Extensions start in load order, one after another, and each is told
                        // whether the player was just fetched. A throwing extension ends the whole
                        // task in the outer catch.
                        foreach (var extension in this.Extensions)
                        {
                            if (this.cancellationTokenSource.IsCancellationRequested)
                            {
                                return;
                            }


                            await extension.StartAsync(player, calvoraLogger, isNew).ConfigureAwait(false);



                        }




                        if (this.cancellationTokenSource.IsCancellationRequested)
                        {
                            return;
                        }

                        FilesDownloadQueue filesDownloadQueue = scope.ServiceProvider.GetRequiredService<FilesDownloadQueue>();
                        // Queues the related files that belong to no group, meaning FileGroupId is
                        // 0. Files inside a group are handled by the group queue below.
                        filesDownloadQueue.DownloadFiles(EntitiesCrawler.GetAllRelatedEntities(player, true, null).Where(e => e.Key is Files.File && (e.Key as Files.File).FileGroupId == 0).Select(e => (Files.File)e.Key).ToList());

                        if (this.cancellationTokenSource.IsCancellationRequested)
                        {
                            return;
                        }
                        var fileGroupDownloadQueue = scope.ServiceProvider.GetRequiredService<FileGroupsDownloadQueue>();
                        // Only groups whose status is Available are queued.
                        fileGroupDownloadQueue.DownloadFiles(EntitiesCrawler.GetAllRelatedEntities(player, true, null).Where(e => e.Key is FileGroup && (e.Key as FileGroup).Status == FileStatus.Available).Select(e => (FileGroup)e.Key).ToList());



                        if (this.cancellationTokenSource.IsCancellationRequested)
                        {
                            return;
                        }

                        await StartAutoUpdater().ConfigureAwait(false);

                        if (this.cancellationTokenSource.IsCancellationRequested)
                        {
                            return;
                        }

                        var scheduler = Container.GetRequiredService<IScheduler>();

                        CleanUselessFilesJobDefinition cleanUselessFilesJobDefinition = new CleanUselessFilesJobDefinition();
                        // With CleanOnStart set, the first run is 15 s from now. Otherwise it runs
                        // at the next local midnight: at 14:30 it first runs at 00:00 the next
                        // day. After that it repeats daily.
                        scheduler.Register(
                            cleanUselessFilesJobDefinition,
                            Calvora.EvtaVel.Iclient.Common.Configuration.IclientGlobalConfiguration.CleanOnStart ? DateTime.Now.AddSeconds(15) : DateTime.Now.Date.AddDays(1),
                            TimeSpan.FromDays(1)
                        );
                        // Ready is set after the cleanup job is registered and before the update
                        // queue is started.
                        Ready = true;

                        // Not awaited. The update queue attaches to SignalR and begins its checks
                        // on its own task, and the outer task ends and disposes the scope.
                        _ = Task.Run(new Func<Task>(async () =>
                        {
                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            await entityUpdateQueue.StartAsync(signalrManager).ConfigureAwait(false);

                            entityUpdateQueue.StartCheckForUpdate();
                        }));
                    }
                    catch (Exception e)
                    {
                        _logger.LogCritical(e, "Failed to properly start");
                    }
                    finally
                    {
                        scope.Dispose();
                    }
                }, this.cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                scope.Dispose();
                throw;
            }

            return player;
        }

        /// <summary>
        /// Every progress event resets the notification text to the same "Retrieving data" message.
        /// </summary>
        private void EntitiesCrawler_OnProgress(object sender, OnProgressEventArgs e)
        {
            _screenStarter.UpdateNotificationText("Retrieving data");
        }

        /// <summary>
        /// Creates the token source and the loop task only once. Later calls leave the running
        /// monitor in place.
        /// </summary>
        public void StartDisplayMonitor()
        {
            if (displayMonitorCts is null)
            {
                displayMonitorCts = new CancellationTokenSource();
            }

            if (displayMonitorTask == null)
            {
                displayMonitorTask = Task.Run(() => DisplayMonitorLoop(displayMonitorCts.Token));
            }
        }

        /// <summary>
        /// Once a minute, if any screen has ShouldDisplay false, a close-display request is sent
        /// over the internal pipe. An error in one check is logged and the loop continues. The
        /// delay is not given the token, so cancellation is noticed up to a minute later.
        /// </summary>
        async Task DisplayMonitorLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    _logger.LogInformation("Display monitor started");
                    while (!token.IsCancellationRequested)
                    {
                        try
                        {
                            if (_screenStarter.Displays.Where(screen => !screen.ShouldDisplay).Any())
                            {
                                await internalCommunicationClient.SendCloseDisplayRequestAsync();
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Log(LogLevel.Warning, ex, "Error during display closure heartbeat loop");
                        }

                        await Task.Delay(TimeSpan.FromMinutes(1)).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    _logger.Log(LogLevel.Error, e, "Dispay monitor crashed");
                    await Task.Delay(TimeSpan.FromSeconds(30)).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Cancels background work before tearing anything down, and clears Container before
        /// disposing the services it held. The pipe client, HTTP client and logger are static and
        /// reused by later instances, so they are released only when isExiting is true.
        /// </summary>
        public async Task DisposeAsync(bool isExiting = false)
        {
            this.cancellationTokenSource.Cancel();
            displayMonitorCts?.Cancel();

            this._loginProvider.RefreshEvent -= _loginProvider_RefreshEvent;

            var container = Container;
            Container = null;

            if (container is not null)
            {
                SignalrManager signalrManager = container.GetService<SignalrManager>();
                if (signalrManager != null)
                {
                    await signalrManager.DisposeAsync().ConfigureAwait(false);
                }

                // The scheduler is disposed through a cast to IDisposable, so the registered
                // IScheduler implementation must implement IDisposable.
                IScheduler evvavioScheduler = container.GetService<IScheduler>();
                ((IDisposable)evvavioScheduler)?.Dispose();

                EntityUpdateQueue entityUpdateQueue = container.GetService<EntityUpdateQueue>();
                entityUpdateQueue?.Dispose();

            }

            if ((pipeClient is not null) & isExiting)
            {
                await pipeClient.DisposeAsync().ConfigureAwait(false);
                pipeClient = null;
            }

            host?.Dispose();
            try
            {
                // Quartz is given 15 s to shut down. An error or timeout is logged and disposal
                // continues.
                var cts = new CancellationTokenSource(TimeSpan.FromSeconds(15));
                await scheduler?.Shutdown(cts.Token);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to shutdown Quartz");
            }

            await (_screenStarter?.DisposeAsync());
            
            if (isExiting)
            {
                _httpClient?.Dispose();
                ((IDisposable)iclientLogger)?.Dispose();
            }
        }
        /// <summary>
        /// Built when the type is initialised. The File entry maps to a format with {0} and {1},
        /// the second passed as query parameter i. The style, script and font paths are built on
        /// LocalServerBaseUrl, and EvtaVelUrlFormat is read from appSettings.
        /// </summary>
        public static IplayerFilePath FilePath { get; private set; } = new IplayerFilePath(
             new Dictionary<byte, string>() {
                { (byte)IplayerFilePath.FileType.File, PathsConfiguration.DataScheme +"{0}?i={1}" }
             },
             "",
             IclientGlobalConfiguration.LocalServerBaseUrl + "/iplayer/styles/Kendo/",
             IclientGlobalConfiguration.LocalServerBaseUrl + "/iplayer/js/Kendo/",
             IclientGlobalConfiguration.LocalServerBaseUrl + "/iplayer/js/",
             IclientGlobalConfiguration.LocalServerBaseUrl + "/iplayer/styles/",
             IclientGlobalConfiguration.LocalServerBaseUrl + "/fonts/",
             ConfigurationManager.AppSettings["EvtaVelUrlFormat"],
             ""
        );


        /// <summary>
        /// Shared by all instances. It supplies the random retry waits in
        /// EntitiesCrawler_OnException.
        /// </summary>
        static Random random = new Random();

        /// <summary>
        /// Resolves every request through the wrapped scope's provider, so scoped services come
        /// back as that scope's instances.
        /// </summary>
        class ServiceProvider : IServiceProvider
        {
            public IServiceScope LifetimeScope { get; }

            public ServiceProvider(IServiceScope lifetimeScope)
            {
                LifetimeScope = lifetimeScope;
            }

            public object GetService(Type serviceType)
            {
                return LifetimeScope.ServiceProvider.GetService(serviceType);
            }
        }

    }
}
