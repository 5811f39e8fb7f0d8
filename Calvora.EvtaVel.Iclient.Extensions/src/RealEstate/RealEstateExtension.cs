/*
 * Hooks the real estate module into the host: it supplies the dependency-injection registrations,
 * migrates a local SQLite database on start and works out which group the current player belongs
 * to. The static GroupId, PlayerId and Group stay at -1 and null until DownloadInitialDataAsync
 * finds a group. After that, UpdateDataAsync, RealEstateGroupDataRepository and
 * TransactionsProvider all read them. On a first startup with an authenticated connection, a group
 * missing locally is fetched from the remote client. UpdateDataAsync then downloads and stores its
 * full data, and the player is linked to the group locally. Each unit of work opens its own
 * session from the shared SessionProvider.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Transactions;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Extensions.RealEstate.Repositories;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Members = Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Listings = Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.Api.Client.RealEstate;
using Calvora.Api.Client;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate {
    public class RealEstateExtension : IIclientExtension, IBaseExtension {

        /// <summary>
        /// Created once per extension and registered as a prebuilt single instance, so every
        /// session resolves this same database object.
        /// </summary>
        private LocalRealEstateDatabaseInstance _localDatabaseInstance;
        private ILogger _logger;
        /// <summary>
        /// Holds -1 until startup resolves a group. TransactionsProvider and
        /// RealEstateGroupDataRepository test or pass this value, so with -1 the repository loads
        /// nothing.
        /// </summary>
        internal static long GroupId { get; private set; } = -1;

        internal static long PlayerId { get; private set; } = -1;
        /// <summary>
        /// Static and replaced by each constructed extension; the static UpdateDataAsync depends on
        /// it to open sessions.
        /// </summary>
        internal static ISessionProvider SessionProvider;
        /// <summary>
        /// The group object that UpdateDataAsync updates in place and attaches to the downloaded
        /// data, so the extension and the persisted data share one instance.
        /// </summary>
        internal static Group Group { get; private set; }

        private RealEstateSettings _settings;

        /// <summary>
        /// The database path "data/realestate.db" is relative. The settings start with no base
        /// files path, and include agents' latest listings.
        /// </summary>
        public RealEstateExtension(ISessionProvider sessionProvider, ILogger logger = null) {
            _logger = logger;
            SessionProvider = sessionProvider;
            _localDatabaseInstance = new LocalRealEstateDatabaseInstance("Data Source=data/realestate.db", _logger);
            _settings = new RealEstateSettings() {
                BaseFilesPath = null,
                IncludeLatestListingsWithAgents = true
            };
        }

        /// <summary>
        /// The two prebuilt objects, the database instance and the settings, are single instances.
        /// Per-session entries give each session its own data context, files manager, cache and
        /// services. LonewolfDataProvider is per dependency, so every resolve builds a new one. The
        /// three listed assemblies are scanned for further registrations.
        /// </summary>
        public DependencyInjectionConfiguration GetDependencyInjectionConfiguration() {
            return new DependencyInjectionConfiguration() {
                AssembliesToScan = new List<System.Reflection.Assembly>()
                {
                    GetType().Assembly,
                    typeof(RealEstateServices).Assembly,
                    typeof(Calvora.Api.Client.RealEstate.RealEstateClient).Assembly
                },
                Types = new List<DependencyInjectionType>() {
                    new DependencyInjectionType() { Instance = _localDatabaseInstance, Type = typeof(LocalRealEstateDatabaseInstance), AsType = typeof(LocalRealEstateDatabaseInstance), Lifetime = DependencyInjectionLifetime.SingleInstance},
                    new DependencyInjectionType() { Type = typeof(IxraNixSqliteIclient), AsType = typeof(SyneRioDataContext), Lifetime = DependencyInjectionLifetime.PerSession },
                    new DependencyInjectionType() { Type = typeof(RealEstateFilesManager), AsType = typeof(RealEstateFilesManager), Lifetime = DependencyInjectionLifetime.PerSession },
                    new DependencyInjectionType() { Type = typeof(CacheProvider), AsType = typeof(IRealEstateCacheProvider), Lifetime = DependencyInjectionLifetime.PerSession},
                    new DependencyInjectionType() { Instance = _settings, Type = typeof(RealEstateSettings), AsType = typeof(RealEstateSettings), Lifetime = DependencyInjectionLifetime.SingleInstance },
                    new DependencyInjectionType() { Instance = _settings, Type = typeof(RealEstateServices), AsType = typeof(RealEstateServices), Lifetime = DependencyInjectionLifetime.PerSession },
                    new DependencyInjectionType() { Instance = _settings, Type = typeof(Listings.ListingsServices), AsType = typeof(Listings.ListingsServices), Lifetime = DependencyInjectionLifetime.PerSession },
                    new DependencyInjectionType() { Instance = _settings, Type = typeof(Members.MembersServices), AsType = typeof(Members.MembersServices), Lifetime = DependencyInjectionLifetime.PerSession },
                    new DependencyInjectionType() { Type = typeof(TransactionsProviderFactory), AsType = typeof(ITransactionsProviderFactory), Lifetime = DependencyInjectionLifetime.PerSession },
                    new DependencyInjectionType() { Type = typeof(LonewolfDataProvider), AsType = typeof(LonewolfDataProvider), Lifetime = DependencyInjectionLifetime.PerDependency}
                }
            };
        }

        /// <summary>
        /// Migration runs first so the schema exists before the group lookup and the later save
        /// query the database.
        /// </summary>
        public async Task StartAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup = false) {
            await _localDatabaseInstance.MigrateAsync();
            await DownloadInitialDataAsync(player, calvoraLogger, isFirstStartup);
        }

        private async Task DownloadInitialDataAsync(PlayerDefinition player, ICalvoraLogger calvoraLogger, bool isFirstStartup) {
            try {
                // Set only when the group came from the remote client. It triggers the full data
                // download and the local player-group association below.
                bool isNew = false;
                using (var scope = SessionProvider.StartSession()) {
                    var connectionManager = scope.GetService(typeof(IConnectionManager)) as IConnectionManager;
                    var realEstateServices = (RealEstateServices)scope.GetService(typeof(RealEstateServices));
                    var realEstateClient = scope.GetService(typeof(IRealEstateClient)) as IRealEstateClient;
                    Group = await realEstateServices.GetGroupForPlayerAsync(player.Id);
                    // The remote fallback needs all three conditions. For example, on a later
                    // startup with no local group, Group stays null and the method returns early.
                    if (Group == null && isFirstStartup && connectionManager.ConnectionState == ConnectionState.Authenticated) {
                        try {
                            Group = await realEstateClient.GetGroupForPlayerAsync(player.Id);
                            isNew = true;
                        } catch (Exception ex) {
                            // A remote failure is logged and swallowed. Group stays null, so the
                            // return below leaves the module running with no group.
                            calvoraLogger?.Log(LogLevel.Error, ex, "Failed to validate remote real esate group for player {PlayerId}, starting anyway", player.Id);
                        }
                    }
                    // Returning here leaves GroupId and PlayerId at their previous values, which
                    // are -1 on a fresh process.
                    if (Group == null)
                        return;
                    GroupId = Group.Id;

                    PlayerId = player.Id;
                }
                // The data is downloaded before the association is written, and the association
                // uses a fresh session. UpdateDataAsync catches all of its own exceptions, so the
                // association still runs when the download fails.
                if (Group != null && isNew) {
                    await UpdateDataAsync(calvoraLogger);
                    using (var scope = SessionProvider.StartSession()) {
                        var realEstateServices = (RealEstateServices)scope.GetService(typeof(RealEstateServices));
                        await realEstateServices.AssociatePlayerWithGroupAsync(player.Id, Group.Id);
                    }
                }
            } catch (CalvoraApiException ex) {
                // Only CalvoraApiException is handled here; any other exception thrown outside the
                // inner remote call reaches the caller of StartAsync.
                calvoraLogger?.LogCode(LogCode.RealEstate_FetchGroupConfigError, ex);
            }
        }

        /// <summary>
        /// Reads the static Group and downloads the group's data. It overlays the remote group
        /// details onto that Group, mirrors pictures, then persists the lot, all in one session.
        /// </summary>
        internal static async Task UpdateDataAsync(ICalvoraLogger calvoraLogger) {
            try {
                using (var scope = SessionProvider.StartSession()) {
                    calvoraLogger?.LogCode(LogCode.RealEstate_Start_UpdateData, typeof(Group), Group.Id, ("Name", Group.Name));
                    var realEstateClient = scope.GetService(typeof(IRealEstateClient)) as IRealEstateClient;
                    RealEstateGroupData data = await realEstateClient!.GetGroupDataByGroupesIdAsync(Group.Id);

                    // The downloaded data is made to point at the static Group, so the overlay
                    // below also updates the object the extension holds.
                    data.Group = Group;

                    var groupData = await realEstateClient.GetGroupAsync(data.GroupId);
                    data.Group!.Name = groupData.Name;
                    data.Group!.Description = groupData.Description;
                    data.Group!.OtherEmailAddress = groupData.OtherEmailAddress;
                    data.Group!.Phone = groupData.Phone;
                    data.Group!.SendEmailToAgent = groupData.SendEmailToAgent;
                    data.Group!.SendEmailToOffice = groupData.SendEmailToOffice;
                    data.Group!.SendEmailToOther = groupData.SendEmailToOther;
                    // The code list copied depends on the local group's Type. A type not listed
                    // here copies only the common fields above.
                    switch (data.Group.Type) {
                        case RealEstateGroupType.ByFirme:
                            (data.Group as GroupByFirm).FirmCodes = (groupData as GroupByFirm).FirmCodes;
                            break;
                        case RealEstateGroupType.ByMember:
                            (data.Group as GroupByMember).MemberCodes = (groupData as GroupByMember).MemberCodes;
                            break;
                        case RealEstateGroupType.ByOffice:
                            (data.Group as GroupByOffice).OfficeCodes = (groupData as GroupByOffice).OfficeCodes;
                            break;
                        case RealEstateGroupType.BySuscription:
                            (data.Group as GroupByIdx).IdxIds = (groupData as GroupByIdx).IdxIds;
                            break;
                    }

                    var crawler = scope.GetService(typeof(EntitiesCrawler)) as EntitiesCrawler;
                    // Entities without a registered repository are skipped rather than failing the
                    // crawl, and disabled entities are not allowed.
                    crawler.IgnoreMissingRepositories = true;
                    crawler.AllowDisabled = false;
                    crawler.AddToCache(data, true);
                    RepositoryProvider provider = new RepositoryProvider(new List<System.Reflection.Assembly>() { typeof(RealEstateExtension).Assembly }, scope);
                    // Related entities are loaded through repositories found in this extension's
                    // assembly, using the data already placed in the crawler's cache.
                    await crawler.LoadRelatedEntitiesAsync(data, provider, false);

                    // Pictures are mirrored before persisting, so a member PicturePath cleared for
                    // a failed photo is what gets saved.
                    await (scope.GetService(typeof(RealEstateFilesManager)) as RealEstateFilesManager).ValidateDataAsync(data, calvoraLogger);

                    await ((IRepository<RealEstateGroupData>)scope.GetService(typeof(IRepository<RealEstateGroupData>))).PersistAsync(data, null, true);
                    calvoraLogger?.LogCode(LogCode.RealEstate_End_UpdateData, typeof(Group), Group.Id, ("Name", Group.Name));
                }
            } catch (Exception ex) {
                // Any failure in the download, merge, picture or save steps is logged with reason
                // UnknownError and not rethrown.
                calvoraLogger?.LogCode(LogCode.RealEstate_UpdateDataError, typeof(Group), Group.Id, ex, ("Reason", "UnknownError"));
            }
        }
    }
}
