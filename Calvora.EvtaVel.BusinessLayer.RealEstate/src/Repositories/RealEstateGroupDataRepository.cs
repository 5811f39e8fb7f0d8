/*
 * Saves a real-estate group and all the data loaded under it (firms, offices, members, listings
 * and their lookup values) in one SaveChangesAsync, and loads the current player's group data once
 * per repository instance. PersistAsync maps each domain object to an entity and marks it Added or
 * Modified by asking the database, without tracking, whether its key already exists. It then hangs
 * offices under firms, members under offices and listings under members, so that tracking each
 * root graph in turn reaches the children. After tracking, any firm, office, member or listing in
 * the database that is not tracked in the context is removed before saving. The remaining
 * IRepository methods throw NotSupportedException.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.RealEstate.Entities;
using Calvora.RealEstate;
using Calvora.RealEstate.Listings;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data.RealEstate;
using gfGroup = Calvora.DAL.RealEstate.Entities.Groupes;
using gfRegion = Calvora.DAL.RealEstate.Entities.Regions;
using gfSousRegion = Calvora.DAL.RealEstate.Entities.SousRegions;
using gfPhoto = Calvora.DAL.RealEstate.Entities.Photos;
using gfRemark = Calvora.DAL.RealEstate.Entities.Remarques;
using gfListing = Calvora.DAL.RealEstate.Entities.Inscriptions;
using gfMember = Calvora.DAL.RealEstate.Entities.Membres;
using gfOffice = Calvora.DAL.RealEstate.Entities.Bureaux;
using gfFirm = Calvora.DAL.RealEstate.Entities.Firmes;
using EntityState = Calvora.Common.EntityState;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories;

public class RealEstateGroupDataRepository : IRepository<RealEstateGroupData>
{
    #region Fields
    /// <summary>
    /// The same context answers every existence query and tracks everything PersistAsync marks, so
    /// the single SaveChangesAsync at the end writes the whole batch.
    /// </summary>
    private readonly SyneRioDataContext _context;
    private readonly IMapper _mapper;
    /// <summary>
    /// GetFromSessionAsync reads PlayerId from here; a PlayerId of zero or less means no group is
    /// loaded.
    /// </summary>
    private readonly PlayerInfo _playerInfo;
    private readonly RealEstateServices _realEstateServices;
    /// <summary>
    /// Receives the group data right after GetFromSessionAsync loads it.
    /// </summary>
    private readonly EntitiesCrawler _entitiesCrawler;
    /// <summary>
    /// Never null after construction, because the constructor substitutes NullLogger when no logger
    /// is given, so PersistAsync can log without checks.
    /// </summary>
    private readonly ILogger? _Logger;
    #endregion Fields

    /// <summary>
    /// Group data cached by GetFromSessionAsync; it is only assigned there, so it stays for the
    /// life of this repository instance.
    /// </summary>
    private RealEstateGroupData? SessionData;
    #region Constructor

    public RealEstateGroupDataRepository(SyneRioDataContext context, IRepositoryProvider repositoryProvider, IMapper mapper, RealEstateServices realEstateServices,
        PlayerInfo playerInfo = null, IUpdateNotifierService updateNotifierService = null, EntitiesCrawler entitiesCrawler = null, ILogger? logger = null)
    {
        _context = context;
        _mapper = mapper;
        _playerInfo = playerInfo;
        _realEstateServices = realEstateServices;
        _entitiesCrawler = entitiesCrawler;
        _Logger = logger ?? NullLogger.Instance;
    }

    #endregion Constructor

    #region IRepository

    public string TypeFullName => typeof(RealEstateGroupData).FullName;
    public Type Type => typeof(RealEstateGroupData);

    /// <summary>
    /// Batching and every read or delete path except GetFromSessionAsync are not available here;
    /// each of these members throws NotSupportedException.
    /// </summary>
    public void BeginBatch()
    {
        throw new NotSupportedException();
    }

    public Task<DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true)
    {
        throw new NotSupportedException();
    }

    public Task<SaveResult> EndBatch()
    {
        throw new NotSupportedException();
    }

    public Task<IBaseEntity> FetchAsync(object identifier, CancellationToken cancellationToken = new CancellationToken())
    {
        throw new NotSupportedException();
    }

    public Task<IBaseEntity> GetAsync(object identifier, CancellationToken cancellationToken = new CancellationToken())
    {
        throw new NotSupportedException();
    }

    public Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = new CancellationToken())
    {
        throw new NotSupportedException();
    }

    public async Task<IBaseEntity> GetFromSessionAsync(CancellationToken cancellationToken = new CancellationToken())
    {
        // Loads only on the first call with a known player. Example: PlayerId 0 returns null
        // without any query; after one load, later calls return the cached object without reading
        // the database again.
        if (SessionData == null && _playerInfo.PlayerId > 0)
        {
            // The player's group is resolved first because the group data is loaded by that
            // group's Id.
            var playerGroup = await _realEstateServices._GetGroupForPlayerAsync(_playerInfo.PlayerId);
            SessionData = await _realEstateServices.GetGroupDataByGroupesId(playerGroup.Id, true, true, true);
            _entitiesCrawler.AddToCache(SessionData, true);
        }
        return SessionData;
    }

    public Task<RepositoryCheckResult> GetOrFetchAsync(object identifier, bool checkForUpdate = false, CancellationToken cancellationToken = new CancellationToken())
    {
        throw new NotSupportedException();
    }

    public Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(IBaseEntity resource)
    {
        throw new NotSupportedException();
    }

    public Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        throw new NotSupportedException();
    }

    public Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier, ICollection<Type> lookingForTypes)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The resource must be a RealEstateGroupData, otherwise the cast throws InvalidCastException.
    /// The method always saves and reports the group's Id as Updated.
    /// </summary>
    public async Task<SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null, bool saveChanges = true)
    {
        var groupData = (RealEstateGroupData)resource;
        var dbGroup = _mapper.Map<gfGroup>(groupData.Group);
        // The existence check runs without tracking so it does not attach a second instance of the
        // group that would conflict with dbGroup when dbGroup is tracked later.
        if (await _context.Groupes.AsNoTracking().AnyAsync(f => f.Id == groupData.Group.Id))
        {
            dbGroup.EntityState = EntityState.Modified;
        }
        else
        {
            dbGroup.EntityState = EntityState.Added;
        }

        // Each group type keeps its links in its own table; only the branch matching Group.Type
        // runs, and Group is cast to the matching subtype, so a runtime class that disagrees with
        // Type leaves the cast null and the member access throws.
        switch (groupData.Group.Type)
        {
            case RealEstateGroupType.ByFirme:
                foreach (var firm in (groupData.Group as GroupByFirm).FirmCodes)
                {
                    // A firm code is linked only when that firm is in the batch; codes for firms
                    // not loaded are skipped, and their existing links survive because the removal
                    // below filters on FirmCodes, not on Firms.
                    if (groupData.Firms.Any(f => f.Code == firm))
                    {
                        // Selecting Id with FirstOrDefaultAsync yields 0 when no link exists, so 0
                        // means a new link (Added) and a positive Id reuses the row (Modified).
                        // Example: an existing link with Id 17 is rebuilt with Id 17 and marked
                        // Modified.
                        var linkId = await _context.GroupesFirmes.AsNoTracking().Where(g => g.FirmeId == firm && g.GroupeId == groupData.GroupId).Select(g => g.Id)
                            .FirstOrDefaultAsync();

                        var dbLink = new GroupesFirmes
                        {
                            FirmeId = firm,
                            GroupeId = groupData.GroupId,
                        };
                        dbLink.Id = linkId;
                        dbLink.EntityState = dbLink.Id > 0 ? EntityState.Modified : EntityState.Added;
                        dbGroup.GroupesFirmes.Add(dbLink);
                    }
                }
                // Links of this group whose firm code is no longer in FirmCodes are loaded with
                // tracking and removed, so they are deleted at save; the Contains over the
                // in-memory list becomes an IN list in SQL.
                foreach (var gf in await _context.GroupesFirmes.Where(g => g.GroupeId == groupData.GroupId && !(groupData.Group as GroupByFirm).FirmCodes.Contains(g.FirmeId)).ToListAsync())
                {
                    _context.GroupesFirmes.Remove(gf);
                }
                break;

            case RealEstateGroupType.ByOffice:
                foreach (var office in (groupData.Group as GroupByOffice).OfficeCodes)
                {
                    if (groupData.Offices.Any(f => f.Code == office))
                    {
                        // Same link rule as for firms: Id 0 means Added, a positive Id means
                        // Modified.
                        var linkId = await _context.GroupesBureaux.AsNoTracking().Where(g => g.BureauId == office && g.GroupeId == groupData.GroupId).Select(g => g.Id).FirstOrDefaultAsync();

                        var dbLink = new GroupesBureaux
                        {
                            BureauId = office,
                            GroupeId = groupData.GroupId,
                        };
                        dbLink.Id = linkId;
                        dbLink.EntityState = dbLink.Id > 0 ? EntityState.Modified : EntityState.Added;
                        dbGroup.GroupesBureaux.Add(dbLink);
                    }
                }
                foreach (var gf in await _context.GroupesBureaux.Where(g => g.GroupeId == groupData.GroupId && !(groupData.Group as GroupByOffice).OfficeCodes.Contains(g.BureauId)).ToListAsync())
                {
                    _context.GroupesBureaux.Remove(gf);
                }
                break;

            case RealEstateGroupType.ByMember:
                foreach (var member in (groupData.Group as GroupByMember).MemberCodes)
                {
                    if (groupData.Members.Any(f => f.Code == member))
                    {
                        // Same link rule as for firms, keyed by member code.
                        var linkId = await _context.GroupesMembres.AsNoTracking().Where(g => g.MembreId == member && g.GroupeId == groupData.GroupId).Select(g => g.Id)
                            .FirstOrDefaultAsync();

                        var dbLink = new GroupesMembres
                        {
                            MembreId = member,
                            GroupeId = groupData.GroupId,
                        };
                        dbLink.Id = linkId;
                        dbLink.EntityState = dbLink.Id > 0 ? EntityState.Modified : EntityState.Added;
                        dbGroup.GroupesMembres.Add(dbLink);
                    }
                }
                foreach (var gf in await _context.GroupesMembres.Where(g => g.GroupeId == groupData.GroupId && !(groupData.Group as GroupByMember).MemberCodes.Contains(g.MembreId)).ToListAsync())
                {
                    _context.GroupesMembres.Remove(gf);
                }
                break;

            case RealEstateGroupType.BySuscription:
                // Unlike the other group types, every id in IdxIds gets a link; nothing checks it
                // against a loaded collection.
                foreach (var idx in (groupData.Group as GroupByIdx).IdxIds)
                {
                    // The stored id is cast to long so it compares with the long ids of the group.
                    var linkId = await _context.GroupesIdx.AsNoTracking().Where(g => (long)g.ProviderAccountIdxId == idx && g.GroupeId == groupData.GroupId).Select(g => g.Id)
                        .FirstOrDefaultAsync();

                    var dbLink = new GroupesIdx
                    {
                        ProviderAccountIdxId = Convert.ToInt32(idx),
                        GroupeId = groupData.GroupId,
                    };
                    dbLink.Id = linkId;
                    dbLink.EntityState = dbLink.Id > 0 ? EntityState.Modified : EntityState.Added;
                    dbGroup.GroupesIdx.Add(dbLink);
                }
                foreach (var gf in await _context.GroupesIdx.Where(g => g.GroupeId == groupData.GroupId && !(groupData.Group as GroupByIdx).IdxIds.Contains((long)g.ProviderAccountIdxId)).ToListAsync())
                {
                    _context.GroupesIdx.Remove(gf);
                }
                break;
        }

        // Firms are keyed by code so offices can find their parent and the tracking steps can tell
        // whether a firm is in the batch; Dictionary.Add throws ArgumentException when Firms holds
        // the same code twice.
        var dbFirms = new Dictionary<string, gfFirm>();
        foreach (var firm in groupData.Firms)
        {
            var dbFirm = _mapper.Map<gfFirm>(firm);
            if (await _context.Firmes.AsNoTracking().AnyAsync(f => f.Code == firm.Code))
            {
                dbFirm.EntityState = EntityState.Modified;
            }
            else
            {
                dbFirm.EntityState = EntityState.Added;
            }

            dbFirms.Add(dbFirm.Code, dbFirm);
        }

        var dbBureaux = new Dictionary<string, gfOffice>();
        foreach (var office in groupData.Offices)
        {
            var dbOffice = _mapper.Map<gfOffice>(office);

            if (await _context.Bureaux.AsNoTracking().AnyAsync(f => f.Code == office.Code))
            {
                dbOffice.EntityState = EntityState.Modified;
            }
            else
            {
                dbOffice.EntityState = EntityState.Added;
            }

            dbBureaux.Add(dbOffice.Code, dbOffice);
            // Putting the office in its firm's Bureaux makes tracking the firm graph reach it; an
            // office whose firm is not in the batch stays unattached and is tracked as its own
            // root later.
            if (dbFirms.TryGetValue(dbOffice.FirmeCode, out gfFirm gfFirm))
            {
                gfFirm.Bureaux.Add(dbOffice);
            }
        }

        var dbMembres = new Dictionary<string, gfMember>();
        var dbTypeCertificats = new List<string>();
        foreach (var member in groupData.Members)
        {
            var dbMember = _mapper.Map<gfMember>(member);

            if (await _context.Membres.AsNoTracking().AnyAsync(f => f.Code == member.Code))
            {
                dbMember.EntityState = EntityState.Modified;
            }
            else
            {
                dbMember.EntityState = EntityState.Added;
            }

            // Each certificate type value is written at most once per call, with its French text
            // from Title and English text from TitleEn. Example: two members with the same type
            // store only the first member's titles.
            if (!string.IsNullOrEmpty(member.TypeCertificat) && !dbTypeCertificats.Any(c => c == member.TypeCertificat))
            {
                var typeExists = await _context.ValeursFixes.AsNoTracking().AnyAsync(f => f.Valeur == member.TypeCertificat && f.Domaine == "TYPE_CERTIFICAT_MEMBRE");
                // The lookup row is attached straight to the context with Added or Modified,
                // outside any tracked graph.
                _context.Entry(new ValeursFixes()
                {
                    Valeur = member.TypeCertificat,
                    Domaine = "TYPE_CERTIFICAT_MEMBRE",
                    DescriptionFrancaise = member.Title,
                    Description = member.TitleEn,
                }).State = typeExists ? Microsoft.EntityFrameworkCore.EntityState.Modified : Microsoft.EntityFrameworkCore.EntityState.Added;
                dbTypeCertificats.Add(member.TypeCertificat);
            }
            // Members are keyed by member.Code; the office lookup below uses the mapped BurCode.
            dbMembres.Add(member.Code, dbMember);
            if (dbBureaux.TryGetValue(dbMember.BurCode, out gfOffice gfOffice))
            {
                gfOffice.Membres.Add(dbMember);
            }
        }

        var dbCategories = new List<string>();
        var dbBuildingTypes = new List<string>();
        var dbMunicipalities = new List<string>();
        var dbRegions = new List<string>();
        var dbSousRegions = new List<string>();
        var dbCharacteristics = new List<Caracteristics>();
        // The lists above record codes and values already handled so each shared municipality,
        // region, sub-region, lookup row and characteristic is attached once per call.
        foreach (var listing in groupData.Listings)
        {
            var dbListing = _mapper.Map<gfListing>(listing);

            if (await _context.Inscriptions.AsNoTracking().AnyAsync(f => f.NoInscription == listing.NoInscription))
            {
                dbListing.EntityState = EntityState.Modified;
            }
            else
            {
                dbListing.EntityState = EntityState.Added;
            }

            foreach (var characteristic in listing.Caracteristics)
            {
                // This query tracks its result, unlike the others: an existing link is left as it
                // is, and only a missing link is added as a new row.
                var photo = await _context.CaracteristiquesInscription.FirstOrDefaultAsync(c => c.NoInscription == listing.NoInscription && c.CaracteristiqueId == characteristic.Id);
                if (photo == null)
                {
                    dbListing.Caracteristique.Add(new CaracteristiquesInscription
                    {
                        NoInscription = listing.NoInscription,
                        CaracteristiqueId = characteristic.Id,
                        EntityState = EntityState.Added
                    });
                }
                if (!dbCharacteristics.Any(c => c.Id == characteristic.Id))
                {
                    dbCharacteristics.Add(characteristic);
                }
            }

            var oldCaracteristics = listing.Caracteristics.Select(lc => lc.Id).ToList();
            // Links stored for this listing whose characteristic is gone are marked Deleted and
            // put under the listing so they are tracked with it. Example: stored 1,2,3 and listing
            // 2,3,4 gives 4 Added, 1 Deleted, 2 and 3 untouched.
            var deletedCaracteristics = await _context.CaracteristiquesInscription.AsNoTracking().Where(c =>
                 c.NoInscription == listing.NoInscription && !oldCaracteristics.Contains(c.CaracteristiqueId)).ToListAsync();
            foreach (var deletedCaracteristic in deletedCaracteristics)
            {
                deletedCaracteristic.EntityState = EntityState.Deleted;
                dbListing.Caracteristique.Add(deletedCaracteristic);
            }

            foreach (var photo in dbListing.Photos)
            {
                // Photos and media are matched on listing number and sequence; remarks further
                // below on listing, remark number, language and display order.
                var oldPhoto = await _context.Photos.AsNoTracking().AnyAsync(p => p.NoInscription == photo.NoInscription && p.Seq == photo.Seq);
                photo.EntityState = oldPhoto ? EntityState.Modified : EntityState.Added;
            }
            foreach (var media in dbListing.ListingMedia)
            {
                var oldMedia = await _context.ListingMedia.AsNoTracking().AnyAsync(p => p.NoInscription == media.NoInscription && p.Seq == media.Seq);
                media.EntityState = oldMedia ? EntityState.Modified : EntityState.Added;
            }

            foreach (var remark in dbListing.Remarques)
            {
                var oldRemark = await _context.Remarques.AsNoTracking().AnyAsync(p => p.NoInscription == remark.NoInscription && p.NoRemarque == remark.NoRemarque
                    && p.CodeLangue == remark.CodeLangue && p.OrdreAffichage == remark.OrdreAffichage);
                remark.EntityState = oldRemark ? EntityState.Modified : EntityState.Added;
            }

            // A municipality is attached through the first listing that names it; once its code is
            // recorded, later listings have their Municipalite navigation cleared so the same
            // entity is not tracked twice. Example: listings A and B in one municipality M: A
            // carries M, B's Municipalite becomes null.
            if (dbListing.Municipalite != null && !dbMunicipalities.Contains(dbListing.MunCode))
            {
                var oldMunicipality = await _context.Municipalites.AsNoTracking().AnyAsync(p => p.Code == dbListing.Municipalite.Code);
                dbListing.Municipalite.EntityState = oldMunicipality ? EntityState.Modified : EntityState.Added;
                dbMunicipalities.Add(dbListing.Municipalite.Code);

                if (dbListing.Municipalite.Region != null && !dbRegions.Contains(dbListing.Municipalite.Region.Code))
                {
                    var oldRegion = await _context.Regions.AsNoTracking().AnyAsync(p => p.Code == dbListing.Municipalite.Region.Code);
                    dbListing.Municipalite.Region.EntityState = oldRegion ? EntityState.Modified : EntityState.Added;
                    dbRegions.Add(dbListing.Municipalite.Region.Code);
                }
                else
                {
                    // The region is cleared when it is already null or an earlier listing in this
                    // call carried it.
                    dbListing.Municipalite.Region = null;
                }
            }
            else
            {
                dbListing.Municipalite = null;
            }

            // Sub-regions follow the same first-listing-carries-it rule as municipalities.
            if (dbListing.SousRegion != null && !dbSousRegions.Contains(dbListing.SousRegion.Code))
            {
                var oldMunicipality = await _context.SousRegions.AsNoTracking().AnyAsync(p => p.Code == dbListing.SousRegion.Code);
                dbListing.SousRegion.EntityState = oldMunicipality ? EntityState.Modified : EntityState.Added;
                dbSousRegions.Add(dbListing.SousRegion.Code);
            }
            else
            {
                dbListing.SousRegion = null;
            }

            // Category and building type lookup rows follow the same once-per-value rule as member
            // certificate types.
            if (!string.IsNullOrEmpty(listing.CategorieInscription) && !dbCategories.Any(c => c == listing.CategorieInscription))
            {
                var categoryExists = await _context.ValeursFixes.AsNoTracking().AnyAsync(f => f.Valeur == listing.CategorieInscription && f.Domaine == "CATEGORIE_PROPRIETE");
                _context.Entry(new ValeursFixes()
                {
                    Valeur = listing.CategorieInscription,
                    Domaine = "CATEGORIE_PROPRIETE",
                    DescriptionFrancaise = listing.CategorieFr,
                    Description = listing.CategorieEn,
                }).State = categoryExists ? Microsoft.EntityFrameworkCore.EntityState.Modified : Microsoft.EntityFrameworkCore.EntityState.Added;
                dbCategories.Add(listing.CategorieInscription);
            }

            if (!string.IsNullOrEmpty(listing.BuildingType) && !dbBuildingTypes.Any(c => c == listing.BuildingType))
            {
                var buildingTypeExists = await _context.ValeursFixes.AsNoTracking().AnyAsync(f => f.Valeur == listing.BuildingType && f.Domaine == "TYPE_BATIMENT");
                _context.Entry(new ValeursFixes()
                {
                    Valeur = listing.BuildingType,
                    Domaine = "TYPE_BATIMENT",
                    DescriptionFrancaise = listing.TypeFr,
                    Description = listing.TypeEn,
                }).State = buildingTypeExists ? Microsoft.EntityFrameworkCore.EntityState.Modified : Microsoft.EntityFrameworkCore.EntityState.Added;
                dbBuildingTypes.Add(listing.BuildingType);
            }

            // A listing joins a tracked graph through its first agent. When that agent is not in
            // this batch the listing is tracked as its own root, with its agent code cleared like
            // an office or member whose parent is not in the batch.
            if (dbMembres.TryGetValue(dbListing.AgentInscripteur1, out gfMember gfMember))
            {
                // Listings under a batch member are tracked later through that member's graph.
                gfMember.Inscriptions.Add(dbListing);
            }
            else
            {
                _Logger.LogWarning("Could not find agent to attach listing {NoInscription} to", dbListing.NoInscription);
                dbListing.AgentInscripteur1 = null;
                // The listing is tracked right away because no member graph will reach it; being
                // tracked also keeps it out of the listing deletion sweep at the end.
                _context.ChangeTracker.TrackGraph(dbListing, CommonUtils.SetEntityState);
            }
        }

        // Records global characteristic ids already attached so each is attached once.
        var dbCaracteListed = new List<long>();
        foreach (var characteristic in dbCharacteristics)
        {
            var dbCharacteristic = _mapper.Map<CaracteristiquesDictionnaireProvider>(characteristic);

            if (await _context.CaracteristiquesDictionnaireProvider.AsNoTracking().AnyAsync(c => c.Id == characteristic.Id))
            {
                // Setting State on an entry affects only that entity, which is why the global
                // characteristic needs its own state below.
                _context.Entry(dbCharacteristic).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            }
            else
            {
                _context.Entry(dbCharacteristic).State = Microsoft.EntityFrameworkCore.EntityState.Added;
            }

            // CaracteristiqueGlobaleId is nullable; a null id compares false with 0, so
            // characteristics without a global one skip this block.
            if (dbCharacteristic.CaracteristiqueGlobaleId > 0 && !dbCaracteListed.Any(g => g == dbCharacteristic.CaracteristiqueGlobaleId))
            {
                dbCaracteListed.Add(dbCharacteristic.CaracteristiqueGlobaleId.Value);
                if (await _context.CaracteristiquesGlobales.AsNoTracking().AnyAsync(c => c.Id == characteristic.GlobalId))
                {
                    _context.Entry(dbCharacteristic.CaracteristiqueGlobaleNavigation).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
                else
                {
                    _context.Entry(dbCharacteristic.CaracteristiqueGlobaleNavigation).State = Microsoft.EntityFrameworkCore.EntityState.Added;
                }
            }
        }

        //Cascade tracking on each tree starting with the root group
        _context.ChangeTracker.TrackGraph(dbGroup, CommonUtils.SetEntityState);

        //Then the firms
        foreach (var firm in dbFirms.Values)
        {
            // TrackGraph does not traverse into entities already tracked, so each firm brings in
            // the offices, members and listings hung under it, and later roots only add what no
            // earlier graph reached.
            _context.ChangeTracker.TrackGraph(firm, CommonUtils.SetEntityState);
        }

        //Then the offices and remove the firm references if the firm is not part of the saved data
        foreach (var office in dbBureaux.Values)
        {
            // Offices under a batch firm were already tracked through it; only an office whose
            // firm is absent gets its firm code cleared here, before it is tracked as its own
            // root.
            if (!dbFirms.Any(f => f.Key == office.FirmeCode))
                office.FirmeCode = null;

            _context.ChangeTracker.TrackGraph(office, CommonUtils.SetEntityState);
        }

        //Then the members and remove the office references if the office is not part of the saved data
        foreach (var member in dbMembres.Values)
        {
            // Same rule for members whose office is not in the batch.
            if (!dbBureaux.Any(f => f.Key == member.BurCode))
                member.BurCode = null;

            _context.ChangeTracker.TrackGraph(member, CommonUtils.SetEntityState);
        }

        // And then the listings and remove the office reference if the office is not part of the saved data
        foreach (var listing in _context.Inscriptions.Local)
        {
            // Runs over every tracked listing, however it was reached; the cleared office code is
            // picked up when changes are detected at save.
            if (!dbBureaux.Any(f => f.Key == listing.BureauInscripteur1))
                listing.BureauInscripteur1 = null;
        }

        // Local holds everything tracked so far and the Select is evaluated when the query runs.
        // Every firm row whose code is not tracked is removed with its group links, in all groups.
        // Example: stored X,Y,Z with batch X,Y deletes Z.
        var trackedFirms = _context.Firmes.Local.Select(m => m.Code);
        foreach (var deleted in await _context.Firmes.Where(m => !trackedFirms.Contains(m.Code)).ToListAsync())
        {
            _Logger.LogInformation("Deleting firm " + deleted.Code);
            foreach (var gf in await _context.GroupesFirmes.Where(gf => gf.FirmeId == deleted.Code).ToListAsync())
            {
                _context.GroupesFirmes.Remove(gf);
            }
            _context.Firmes.Remove(deleted);
        }

        // Offices not tracked are removed with their group links in the same way.
        var trackedOffices = _context.Bureaux.Local.Select(m => m.Code);
        foreach (var deleted in await _context.Bureaux.Where(m => !trackedOffices.Contains(m.Code)).ToListAsync())
        {
            _Logger.LogInformation("Deleting office " + deleted.Code);
            foreach (var gf in await _context.GroupesBureaux.Where(gf => gf.BureauId == deleted.Code).ToListAsync())
            {
                _context.GroupesBureaux.Remove(gf);
            }
            _context.Bureaux.Remove(deleted);
        }

        // Members not tracked are removed with their group links in the same way.
        var trackedMembers = _context.Membres.Local.Select(m => m.Code);
        foreach (var deleted in await _context.Membres.Where(m => !trackedMembers.Contains(m.Code)).ToListAsync())
        {
            _Logger.LogInformation("Deleting member " + deleted.Code);
            foreach (var gf in await _context.GroupesMembres.Where(gf => gf.MembreId == deleted.Code).ToListAsync())
            {
                _context.GroupesMembres.Remove(gf);
            }
            _context.Membres.Remove(deleted);
        }

        var trackedListings = _context.Inscriptions.Local.Select(m => m.NoInscription);
        // Listings not tracked are removed; no link table rows are removed for them here.
        foreach (var deleted in await _context.Inscriptions.Where(m => !trackedListings.Contains(m.NoInscription)).ToListAsync())
        {
            _Logger.LogInformation("Deleting listing " + deleted.NoInscription);
            _context.Inscriptions.Remove(deleted);
        }
        // One save writes the group, links, lookups, graphs and deletions together; if it throws,
        // no result is returned.
        await _context.SaveChangesAsync();

        // Result is Updated even when the group was just added.
        return new SaveResult()
        {
            Identifier = groupData.GroupId,
            Result = SaveResultTypes.Updated
        };
    }
    #endregion IRepository

}
