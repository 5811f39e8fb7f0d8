/*
 * Reads and writes real estate groups with their firms, offices, members and listings, as well as
 * player-to-group links, data providers and component configurations. It works through two EF Core
 * contexts and a generic repository provider. Group reads load Groupes rows and turn them into a
 * mapped subtype chosen by the row's Type. Group data assembly walks a group's links by type and
 * collects firms, offices, members and listings, handing member and listing queries to the
 * injected MembersServices and ListingsServices. Incremental loads take a provider last-update
 * time from the cache provider and drop firms and offices updated before it. The injected settings
 * object is shared state: a preview call switches two of its flags on for the duration of the
 * call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.DataProviders;
using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Offices;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate
{
    public class RealEstateServices : BaseServices, IRealEstateServices
    {
        /// <summary>
        /// Main real estate store, queried for groups, firms, offices, members, player links and
        /// providers.
        /// </summary>
        protected readonly SyneRioDataContext _context;
        /// <summary>
        /// Only used to look up a real estate component id by component and display template.
        /// </summary>
        protected readonly Calvora.DAL.Entities.IxraNix _evvavioContext;
        protected ClaimsPrincipal _user;
        private IRepositoryProvider _repositoryProvider;
        private IRealEstateCacheProvider _cacheProvider;
        /// <summary>
        /// Optional and null when not injected. Then _baseFilesPath is null and the preview branch
        /// of GetGroupDataByGroupesId never runs. Preview calls mutate this same instance.
        /// </summary>
        private RealEstateSettings realEstateSettings;
        /// <summary>
        /// Member and listing queries are delegated to these two services, including the
        /// incremental lastUpdate and activeOnly filtering.
        /// </summary>
        private readonly MembersServices _memberServices;
        private readonly ListingsServices _listingsServices;
        private IMapper _mapper;

        protected string _baseFilesPath
        {
            get
            {
                return realEstateSettings?.BaseFilesPath;
            }
        }

        /// <summary>
        /// realEstateSettings defaults to null, so the service can be built without settings.
        /// </summary>
        public RealEstateServices(SyneRioDataContext context,
                                  Calvora.DAL.Entities.IxraNix evvavioContext,
                                  IRepositoryProvider repositoryProvider,
                                  MembersServices membersServices,
                                  ListingsServices listingsServices,
                                  IMapper mapper,
                                  IRealEstateCacheProvider cacheProvider,
                                  RealEstateSettings realEstateSettings = null)
        {
            _context = context;
            _evvavioContext = evvavioContext;
            _memberServices = membersServices;
            _listingsServices = listingsServices;
            _repositoryProvider = repositoryProvider;
            _cacheProvider = cacheProvider;
            this.realEstateSettings = realEstateSettings;
            _mapper = mapper;
        }


        public async Task<Group> GetGroupForPlayerAsync(long playerId)
        {
            return await _GetGroupForPlayerAsync(playerId);
        }

        /// <summary>
        /// Gets the name of the data provider associated to the group of the specified player
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <returns>The data provider name, or null if not found</returns>
        public async Task<string> GetDataProviderNameForPlayerAsync(long playerId)
        {
            Group group = await _GetGroupForPlayerAsync(playerId);

            if (group == null)
            {
                return null;
            }

            // Yields null when no provider row matches the group's ProviderId.
            return await _context.Dataproviders
                .Where(p => p.Id == group.ProviderId)
                .Select(d => d.Name)
                .FirstOrDefaultAsync();
        }

        public async Task<Group> GetGroupAsync(int groupId)
        {
            // All four link collections are eager-loaded, so the mapped group carries its links
            // whichever subtype ParseGroup picks.
            Groupes dbGroup = await _context.Groupes.Include(g => g.GroupesBureaux).Include(g => g.GroupesFirmes).Include(g => g.GroupesIdx).Include(g => g.GroupesMembres).FirstOrDefaultAsync(g => g.Id == groupId);

            if (dbGroup == null)
            {
                return null;
            }

            return ParseGroup(dbGroup);
        }

        internal async Task<Group> _GetGroupForPlayerAsync(long playerId)
        {
            // The player's link row is read with its group and all four link collections. With no
            // ordering, FirstOrDefault returns any one row if several exist;
            // AssociatePlayerWithGroupAsync updates an existing row rather than adding a second.
            PlayersGroupes playerGroup = await _context.PlayersGroupes
                .Include(pg => pg.Groupe).ThenInclude(g => g.GroupesBureaux)
                .Include(pg => pg.Groupe).ThenInclude(g => g.GroupesFirmes)
                .Include(pg => pg.Groupe).ThenInclude(g => g.GroupesIdx)
                .Include(pg => pg.Groupe).ThenInclude(g => g.GroupesMembres)
                .Where(pg => pg.PlayerId == playerId)
                .FirstOrDefaultAsync();

            // A player with no link row yields null, which GetDataProviderNameForPlayerAsync
            // passes on.
            if (playerGroup == null)
            {
                return null;
            }

            return ParseGroup(playerGroup.Groupe);
        }

        public async Task<List<Caracteristics>> GetGlobalCaracteristicsAsync()
        {
            // Id and GlobalId both come from the same column; GlobalId is its int cast.
            return await _context.CaracteristiquesGlobales.Select(c => new Caracteristics { Id = c.Id, GlobalId = (int)c.Id, InfoAnglais = c.DescriptionAnglaise, InfoFrancais = c.DescriptionFrancaise }).ToListAsync();
        }

        private Group ParseGroup(Groupes dbGroup)
        {
            Group group = null;
            // The stored int Type is matched against RealEstateGroupType values. A ByOffice row
            // becomes a GroupByOffice, and BySuscription becomes GroupByIdx. Any other value maps
            // to the base Group.
            switch (dbGroup.Type)
            {
                case (int)RealEstateGroupType.ByMember:
                    group = _mapper.Map<GroupByMember>(dbGroup);
                    break;
                case (int)RealEstateGroupType.ByOffice:
                    group = _mapper.Map<GroupByOffice>(dbGroup);
                    break;
                case (int)RealEstateGroupType.ByFirme:
                    group = _mapper.Map<GroupByFirm>(dbGroup);
                    break;
                case (int)RealEstateGroupType.BySuscription:
                    group = _mapper.Map<GroupByIdx>(dbGroup);
                    break;
                default:
                    group = _mapper.Map<Group>(dbGroup);
                    break;
            }

            return group;
        }

        public async Task<RealEstateGroupData> GetGroupDataByGroupesId(long groupId, bool updatedOnly = true, bool activeOnly = true, bool isPreview = false)
        {
            // The flags are written into the injected settings object, not a copy, and are put
            // back to their previous values once the preview call completes. Preview only changes
            // anything when settings were supplied.
            if (realEstateSettings != null & isPreview)
            {
                var previousIncludeLatest = realEstateSettings.IncludeLatestListingsWithAgents;
                var previousUseUrl = realEstateSettings.UseUrlAsPicturePath;
                realEstateSettings.IncludeLatestListingsWithAgents = true;
                realEstateSettings.UseUrlAsPicturePath = true;
                try
                {
                    return await _GetGroupDataByGroupesId(groupId, updatedOnly, activeOnly);
                }
                finally
                {
                    realEstateSettings.IncludeLatestListingsWithAgents = previousIncludeLatest;
                    realEstateSettings.UseUrlAsPicturePath = previousUseUrl;
                }
            }

            // Reached when not previewing or when no settings were injected; the flags are used as
            // they currently stand.
            return await _GetGroupDataByGroupesId(groupId, updatedOnly, activeOnly);
        }

        internal async Task<RealEstateGroupData> _GetGroupDataByGroupesId(long groupId, bool updatedOnly, bool activeOnly)
        {
            // Loaded without link collections; each type branch below fetches only the links it
            // needs.
            Groupes dbGroupes = await _context.Groupes.FirstOrDefaultAsync(g => g.Id == groupId);

            if (dbGroupes == null)
            {
                return null;
            }

            // GroupId is set before the switch, so a group whose type matches no branch yields
            // four empty lists rather than null.
            RealEstateGroupData groupData = new RealEstateGroupData
            {
                GroupId = groupId
            };
            groupData.Listings = new List<Calvora.RealEstate.Listings.Listing>();

            groupData.Members = new List<Member>();
            groupData.Offices = new List<Office>();
            groupData.Firms = new List<Firm>();

            DateTime? lastUpdate = null;

            // A group without a provider (the player's copy, whose map stores none) has no
            // provider update time. Then, as with updatedOnly false, lastUpdate stays null and no
            // date filter applies below.
            if (updatedOnly && dbGroupes.ProviderId != null)
            {
                lastUpdate = await _cacheProvider.GetProviderLastUpdateTimeAsync(dbGroupes.ProviderId.Value);
            }

            switch ((RealEstateGroupType)dbGroupes.Type)
            {
                case RealEstateGroupType.ByMember:

                    // The group is reloaded with its member links, because the first load above
                    // did not include them.
                    Groupes dbGMembers = await _context.Groupes.Include(g => g.GroupesMembres).FirstOrDefaultAsync(g => g.Id == groupId);

                    foreach (GroupesMembres groupesMember in dbGMembers.GroupesMembres)
                    {
                        // A null member is skipped, together with its listings.
                        Member member = await _memberServices.GetMemberAsync(groupesMember.MembreId, lastUpdate, activeOnly);

                        if (member != null)
                        {
                            groupData.Members.Add(member);

                            // Listings are fetched by the member's Code with lastUpdate;
                            // activeOnly is not passed here.
                            List<Calvora.RealEstate.Listings.Listing> inscriptions = await _memberServices.GetListingsByMemberAsync(member.Code, lastUpdate, false);
                            // Union with ListingComparer drops listings that the comparer treats
                            // as equal. If member A brings listings 1 and 2 and member B brings 2
                            // and 3, the result holds 1, 2 and 3. The other branches use AddRange
                            // and keep such repeats.
                            groupData.Listings = groupData.Listings.Union(inscriptions, new ListingComparer()).ToList();
                        }
                    }

                    break;

                case RealEstateGroupType.ByOffice:

                    List<GroupesBureaux> dbGOffices = await _context.GroupesBureaux.Where(g => g.GroupeId == groupId).Include(g => g.Bureau).ToListAsync();

                    foreach (GroupesBureaux dbGOffice in dbGOffices)
                    {
                        // A lifted comparison with a null lastUpdate is false, so the negation
                        // keeps every office in full loads. With lastUpdate set, an office updated
                        // before it is skipped along with its members and listings, even if those
                        // changed later.
                        if (!(dbGOffice.Bureau.DateUpdate < lastUpdate))
                        {
                            groupData.Offices.Add(_mapper.Map<Office>(dbGOffice.Bureau));
                            // Members and listings of a kept office are fetched by the office id
                            // with the same lastUpdate. activeOnly applies to both.
                            groupData.Members.AddRange(await _memberServices._GetMemberByOfficeAsync(dbGOffice.BureauId, lastUpdate, activeOnly));
                            groupData.Listings.AddRange(await _listingsServices._GetInscriptionByOfficeAsync(dbGOffice.BureauId, lastUpdate, false, activeOnly));
                        }
                    }

                    break;

                case RealEstateGroupType.ByFirme:

                    List<GroupesFirmes> dbGFirms = await _context.GroupesFirmes.Where(g => g.GroupeId == groupId).Include(g => g.Firme).ToListAsync();

                    foreach (GroupesFirmes dbGFirm in dbGFirms)
                    {
                        // The same freshness test as for offices, applied to the firm row.
                        if (!(dbGFirm.Firme.DateUpdate < lastUpdate))
                        {
                            groupData.Firms.Add(_mapper.Map<Firm>(dbGFirm.Firme));
                            // _GetOfficeByFirmAsync filters offices on DateUpdate >= lastUpdate,
                            // so only fresh offices of a kept firm are added. Members and listings
                            // are requested for the whole firm.
                            groupData.Offices.AddRange(await _GetOfficeByFirmAsync(dbGFirm.FirmeId, lastUpdate));
                            groupData.Members.AddRange(await _memberServices._GetMemberByFirmAsync(dbGFirm.FirmeId, lastUpdate, activeOnly));
                            groupData.Listings.AddRange(await _listingsServices._GetInscriptionByFirmAsync(dbGFirm.FirmeId, lastUpdate, activeOnly));
                        }
                    }

                    break;

                case RealEstateGroupType.BySuscription:

                    // Subscription groups link to provider IDX accounts. Each firm whose
                    // ProviderAccountIdxId matches a linked account is expanded like a ByFirme
                    // firm, keyed by its Code.
                    List<GroupesIdx> dbGIdxs = await _context.GroupesIdx.Where(g => g.GroupeId == groupId).ToListAsync();

                    foreach (GroupesIdx dbGIdx in dbGIdxs)
                    {
                        List<Firmes> dbFirms = await _context.Firmes.Where(f => f.ProviderAccountIdxId == dbGIdx.ProviderAccountIdxId).ToListAsync();

                        foreach (Firmes dbFirm in dbFirms)
                        {
                            if (!(dbFirm.DateUpdate < lastUpdate))
                            {
                                groupData.Firms.Add(_mapper.Map<Firm>(dbFirm));
                                groupData.Offices.AddRange(await _GetOfficeByFirmAsync(dbFirm.Code, lastUpdate));
                                groupData.Members.AddRange(await _memberServices._GetMemberByFirmAsync(dbFirm.Code, lastUpdate, activeOnly));
                                groupData.Listings.AddRange(await _listingsServices._GetInscriptionByFirmAsync(dbFirm.Code, lastUpdate, activeOnly));
                            }
                        }
                    }
                    break;
                // Other types return the empty lists built above.
                default:
                    break;
            }

            return groupData;
        }


        public async Task<RealEstateComponent> GetRealEstateComponentConfigurationAsync(long id)
        {
            // The as cast yields null when the repository returns nothing or another type.
            return await _repositoryProvider.GetRepository(typeof(RealEstateComponent)).GetAsync(id) as RealEstateComponent;
        }

        public async Task<RealEstateComponent> GetRealEstateComponentConfigurationAsync(long targetDisplayModelId, long targetComponentId)
        {
            // FirstOrDefault over a long gives 0 when no row matches. That is why only ids above 0
            // are looked up, and 0 ends in null.
            long realEstateComponentId = await _evvavioContext.RealEstateComponents.Where(c => c.ComponentId == targetComponentId && c.DisplayTemplateId == targetDisplayModelId).Select(c => c.Id).FirstOrDefaultAsync();

            if (realEstateComponentId > 0)
            {
                return await GetRealEstateComponentConfigurationAsync(realEstateComponentId);
            }

            return null;
        }

        public async Task<SaveResult> SaveRealEstateComponentAsync(RealEstateComponent realEstateComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // resourcesToDelete may be null and is forwarded unchanged.
            return await _repositoryProvider.GetRepository(typeof(RealEstateComponent)).PersistAsync(realEstateComponent, resourcesToDelete, true);
        }

        /// <summary>
        /// Gets a list of all the firms from the specific group
        /// </summary>
        /// <param name="groupId">The group Identifier</param>
        public async Task<IEnumerable<Firm>> GetGroupFirmsAsync(long groupId)
        {
            // The firms are projected through the link table with no date or active filter;
            // GetGroupOfficesAsync does the same for offices.
            List<Firmes> firms = await _context.GroupesFirmes.Where(g => g.GroupeId == groupId).Select(g => g.Firme).ToListAsync();

            return _mapper.Map<List<Firm>>(firms);
        }

        /// <summary>
        /// Gets a list of all the offices from the specific group
        /// </summary>
        /// <param name="groupId">The group Identifier</param>
        public async Task<IEnumerable<Office>> GetGroupOfficesAsync(long groupId)
        {
            List<Bureaux> offices = await _context.GroupesBureaux.Where(g => g.GroupeId == groupId).Select(g => g.Bureau).ToListAsync();

            return _mapper.Map<List<Office>>(offices);
        }

        /// <summary>
        /// Static, so a caller can query with its own context and cache provider without an
        /// instance. It returns entity rows, not mapped Member objects.
        /// </summary>
        public static async Task<List<Membres>> GetGroupMembersAsync(long groupId, SyneRioDataContext context, IRealEstateCacheProvider cacheProvider, bool activeOnly = true)
        {
            return await _GetGroupMembersAsync(groupId, context, cacheProvider, activeOnly);
        }

        private static async Task<List<Membres>> _GetGroupMembersAsync(long groupId, SyneRioDataContext context, IRealEstateCacheProvider cacheProvider, bool activeOnly)
        {
            Groupes dbGroupes = await context.Groupes.FirstOrDefaultAsync(g => g.Id == groupId);

            if (dbGroupes == null)
            {
                return null;
            }

            // ProviderId.Value throws InvalidOperationException when the group has no provider.
            // This path therefore requires one, whereas _GetGroupDataByGroupesId then just skips
            // the date filter.
            var lastUpdate = await cacheProvider.GetProviderLastUpdateTimeAsync(dbGroupes.ProviderId.Value);

            switch ((RealEstateGroupType)dbGroupes.Type)
            {
                case RealEstateGroupType.ByFirme:
                    // A member belongs to a firm group when its office's firm is linked to the
                    // group. It passes the date test when updated at or after lastUpdate or when
                    // AlwaysShow is 1. It passes the active test when activeOnly is false or Actif
                    // is 1.
                    return await context.Membres.Where(m => m.BurCodeNavigation.FirmeCodeNavigation.GroupesFirmes.Any(gf => gf.GroupeId == groupId) && (m.DateUpdate >= lastUpdate || m.AlwaysShow == 1) && ((!activeOnly) || (activeOnly && m.Actif == 1))).ToListAsync();
                case RealEstateGroupType.ByOffice:
                    // In office groups, the member's own office must be linked to the group; the
                    // date and active tests are the same.
                    return await context.Membres.Where(m => m.BurCodeNavigation.GroupesBureaux.Any(gf => gf.GroupeId == groupId) && (m.DateUpdate >= lastUpdate || m.AlwaysShow == 1) && ((!activeOnly) || (activeOnly && m.Actif == 1))).ToListAsync();
                case RealEstateGroupType.ByMember:
                    // Member groups use the member's direct link rows.
                    return await context.Membres.Where(m => m.GroupesMembres.Any(gf => gf.GroupeId == groupId) && (m.DateUpdate >= lastUpdate || m.AlwaysShow == 1) && ((!activeOnly) || (activeOnly && m.Actif == 1))).ToListAsync();
                default:
                    // BySuscription groups and unknown types throw instead of returning members.
                    throw new InvalidOperationException("GetGroupMemberCodes not supported for this group type");
            }
        }

        /// <summary>
        /// Gets a list of all the members from the specific group
        /// </summary>
        /// <param name="groupId">The group Identifier</param>
        public async Task<IEnumerable<Member>> GetGroupMembersAsync(long groupId)
        {
            // Reads only direct member links, whatever the group type, with no date or active
            // filter. For office or firm groups it returns only whatever direct links exist.
            List<Membres> dbMembers = await _context.GroupesMembres.Where(g => g.GroupeId == groupId).Select(g => g.Membre).ToListAsync();

            return _mapper.Map<List<Member>>(dbMembers);
        }

        public async Task<Firm> GetFirmAsync(string firmId)
        {
            return await _GetFirmAsync(firmId);
        }

        internal async Task<Firm> _GetFirmAsync(string firmId)
        {
            // The firm is matched by Code; when nothing matches, null is handed to the mapper.
            Firmes dbFirm = await _context.Firmes.FirstOrDefaultAsync(pg => pg.Code == firmId);

            return _mapper.Map<Firmes, Firm>(dbFirm);
        }

        public async Task<RealEstateGroupData> GetFirmDataAsync(string firmId, bool activeOnly = true)
        {
            // A null lastUpdate is passed, so no update-time cutoff is requested.
            return await _GetFirmDataAsync(firmId, null, activeOnly);
        }

        internal async Task<RealEstateGroupData> _GetFirmDataAsync(string firmId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            // Listings are fetched with the same date and active filters as members. Firms and
            // Offices are not set.
            RealEstateGroupData firmData = new RealEstateGroupData
            {
                Members = await _memberServices._GetMemberByFirmAsync(firmId, lastUpdate, activeOnly),
                Listings = await _listingsServices._GetInscriptionByFirmAsync(firmId, lastUpdate, activeOnly),
            };

            return firmData;
        }

        public async Task<List<Office>> GetOfficeByFirmAsync(string firmId)
        {
            return await _GetOfficeByFirmAsync(firmId);
        }

        internal async Task<List<Office>> _GetOfficeByFirmAsync(string firmId, DateTime? lastUpdate = null)
        {
            // The query is deferred: the date filter is appended only when lastUpdate is given,
            // and everything runs at ToListAsync.
            var query = _context.Bureaux.Where(b => b.FirmeCode == firmId);

            if (lastUpdate != null)
            {
                query = query.Where(b => b.DateUpdate >= lastUpdate);
            }

            List<Bureaux> dbOffice = await query.ToListAsync();

            return _mapper.Map<List<Office>>(dbOffice);
        }
        public async Task<Calvora.RealEstate.Offices.Office> GetOfficeAsync(string officeId, DateTime? lastUpdate = null)
        {
            return await _GetOfficeAsync(officeId, lastUpdate);
        }

        internal async Task<Calvora.RealEstate.Offices.Office> _GetOfficeAsync(string officeId, DateTime? lastUpdate = null)
        {
            Bureaux office = await _context.Bureaux.FirstOrDefaultAsync(b => b.Code == officeId);

            // A missing office and one updated before lastUpdate both give null. With lastUpdate
            // null the comparison is false, so the office is returned.
            if (office == null || office.DateUpdate < lastUpdate)
            {
                return null;
            }

            return _mapper.Map<Bureaux, Calvora.RealEstate.Offices.Office>(office);
        }

        public async Task<RealEstateGroupData> GetOfficeDataAsync(string officeId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            return await _GetOfficeDataAsync(officeId, lastUpdate, activeOnly);
        }

        internal async Task<RealEstateGroupData> _GetOfficeDataAsync(string officeId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            // As in _GetFirmDataAsync, only Members and Listings are filled.
            RealEstateGroupData officeData = new RealEstateGroupData
            {
                Members = await _memberServices._GetMemberByOfficeAsync(officeId, lastUpdate, activeOnly),
                Listings = await _listingsServices._GetInscriptionByOfficeAsync(officeId, lastUpdate, false, activeOnly),
            };

            return officeData;
        }



        public async Task<SaveResult> SaveRealEstateGroupDataAsync(RealEstateGroupData data)
        {
            // Persists with no resources to delete.
            return await _repositoryProvider.GetRepository(typeof(RealEstateGroupData)).PersistAsync(data, null, true);
        }

        public async Task<SaveResult> AssociatePlayerWithGroupAsync(long playerId, long groupId)
        {
            // The query is tracked, so an existing row is changed in place and written by the same
            // SaveChangesAsync.
            PlayersGroupes playerGroup = await _context.PlayersGroupes.FirstOrDefaultAsync(pg => pg.PlayerId == playerId);

            SaveResultTypes result;

            if (playerGroup == null)
            {
                playerGroup = new PlayersGroupes
                {
                    GroupeId = groupId,
                    PlayerId = playerId,
                    LastUpdated = DateTime.Now,
                };

                // Marks the new row Added so that SaveChangesAsync inserts it.
                _context.Entry(playerGroup).State = Microsoft.EntityFrameworkCore.EntityState.Added;
                result = SaveResultTypes.Created;
            }
            else
            {
                _context.PlayersGroupes.Attach(playerGroup);
                // Only GroupeId changes; LastUpdated keeps its earlier value on update.
                playerGroup.GroupeId = groupId;
                result = SaveResultTypes.Updated;
            }

            await _context.SaveChangesAsync();

            // Identifier is always 0, so callers learn only whether a row was created or updated.
            return new SaveResult { Identifier = 0, Result = result };
        }

        public async Task AssociatePlayerGroupesAfterCopyAsync(Dictionary<long, long> playerIdsMapping)
        {
            // Keys are source player ids and values are the ids of their copies.
            Dictionary<long, long>.KeyCollection playerIds = playerIdsMapping.Keys;

            // Contains over the key collection is translated into an IN filter on PlayerId.
            List<PlayersGroupes> playerGroups = await _context.PlayersGroupes.Where(g => playerIds.Contains(g.PlayerId)).ToListAsync();

            bool needSave = false;

            foreach (PlayersGroupes playerGroup in playerGroups)
            {
                // Each source link gets a new row for the mapped player with the same group, and
                // the source rows stay. A source player with no link produces nothing.
                _context.PlayersGroupes.Add(new PlayersGroupes
                {
                    GroupeId = playerGroup.GroupeId,
                    PlayerId = playerIdsMapping[playerGroup.PlayerId],
                    LastUpdated = DateTime.Now,
                });
                needSave = true;
            }

            // Skips the database round trip when no source player had a link.
            if (needSave)
            {
                await _context.SaveChangesAsync();
            }
        }

        public async Task<List<long>> GetImmoGroupIdsHavingPlayerIdListAsync(List<long> playerIdList)
        {
            // Returns one id per matching link row without Distinct, so a group shared by two
            // listed players appears twice.
            return await _context.PlayersGroupes.Where(g => playerIdList.Contains(g.PlayerId)).Select(g => g.GroupeId).ToListAsync();
        }

        public async Task<List<DataProvider>> GetAllDataProvidersAsync()
        {
            // All provider rows are loaded, then mapped one by one in memory.
            return (await _context.Dataproviders.ToListAsync()).Select(d => _mapper.Map<DataProvider>(d)).ToList();
        }

        public async Task<List<DataProvider>> GetAllDataProvidersForGroupIdListAsync(List<long> groupListId)
        {
            // Keeps providers that own at least one group whose id is in the list; an empty list
            // gives an empty result.
            return (await _context.Dataproviders.Where(d => d.Groupes.Any(g => groupListId.Contains(g.Id))).ToListAsync()).Select(d => _mapper.Map<DataProvider>(d)).ToList();
        }

        public async Task<DataProvider> GetDataProviderByIdAsync(long groupId)
        {
            // Fetched through the generic repository registered for DataProvider; the as cast
            // yields null for any other result.
            return await _repositoryProvider.GetRepository(typeof(DataProvider)).GetAsync(groupId) as DataProvider;
        }

        public async Task<List<Calvora.EvtaVel.Data.RealEstate.Group>> GetGroupsForProviderIdAsync(long providerId)
        {
            // Maps each row straight to the base Group without ParseGroup, so no subtype is chosen
            // and no link collections are loaded.
            return (await _context.Groupes.Where(d => d.ProviderId == providerId).ToListAsync()).Select(d => _mapper.Map<Calvora.EvtaVel.Data.RealEstate.Group>(d)).ToList();
        }
    }
}
