/*
 * Loads real-estate listing rows and turns them into Listing models, selected by listing id, by
 * office, or by firm. Each public method passes through to an internal one, and all of them end in
 * the static GetListingsAsync. That method filters the query, then loads photos, characteristics,
 * municipalities and sub-regions in separate batch queries keyed by listing code. It then maps the
 * rows with AutoMapper, clears co-agent codes that do not point to active members, and fills in
 * agent details using data from the cache provider. Firm lookups first resolve the firm's offices
 * and then run one office lookup per office.
 */
using AutoMapper;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.RealEstate.Members;
using LoneWolf.API.Client;
using Calvora.RealEstate;
using Calvora.RealEstate.Listings;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Offices;
using Calvora.RealEstate.Offices;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    public class ListingsServices : BaseServices
    {
        protected readonly SyneRioDataContext _context;
        private IRealEstateCacheProvider _cacheProvider;
        private RealEstateSettings _realEstateSettings;
        protected ClaimsPrincipal _user;

        private IMapper _mapper;

        /// <summary>
        /// The realEstateSettings argument may be null. It is only stored and passed on to the
        /// profile helpers.
        /// </summary>
        public ListingsServices(SyneRioDataContext context, IRealEstateCacheProvider cacheProvider, IMapper mapper, RealEstateSettings realEstateSettings = null)
        {
            _context = context;
            _cacheProvider = cacheProvider;
            _realEstateSettings = realEstateSettings;
            _mapper = mapper;
        }

        public async Task<Listing> GetListingAsync(string listingId, DateTime? lastUpdate = null)
        {
            // Expired listings are excluded, and by default so are listings whose primary agent is
            // inactive. The result is therefore null both when no listing has this id and when the
            // listing is filtered out.
            return await _GetListingAsync(listingId, lastUpdate);
        }

        public async Task<List<Listing>> GetInscriptionByOfficeAsync(string officeId, DateTime? lastUpdate = null)
        {
            // Uses the internal defaults: expired listings are left out and only listings with an
            // active primary agent are kept.
            return await _GetInscriptionByOfficeAsync(officeId, lastUpdate);
        }
        public async Task<List<Listing>> GetInscriptionByFirmAsync(string firmId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            return await _GetInscriptionByFirmAsync(firmId, lastUpdate, activeOnly );
        }
        internal async Task<Listing> _GetListingAsync(string listingId, DateTime? lastUpdate = null, bool getExpire = false)
        {
            // FirstOrDefault returns null when the filtered query yields no listing.
            var listings = await GetListingsAsync(_context.Inscriptions.Where(i => i.NoInscription == listingId), _context, _cacheProvider, _realEstateSettings, _mapper, lastUpdate, getExpire);
            return listings.FirstOrDefault();
        }

        internal async Task<List<Listing>> _GetInscriptionByOfficeAsync(string officeId, DateTime? lastUpdate = null, bool getExpire = false, bool activeOnly = true)
        {
            return await GetListingsAsync(_context.Inscriptions.Where(b => b.BureauInscripteur1 == officeId), _context, _cacheProvider, _realEstateSettings, _mapper, lastUpdate, getExpire, activeOnly );
        }

        /// <summary>
        /// Static, and takes the context, cache, settings and mapper as arguments, so it uses no
        /// instance state. Every step below narrows or enriches the same set of listings keyed by
        /// NoInscription.
        /// </summary>
        internal static async Task<List<Listing>> GetListingsAsync(IQueryable<Inscriptions> baseQuery, SyneRioDataContext context, IRealEstateCacheProvider cacheProvider
            , RealEstateSettings realEstateSettings, IMapper mapper, DateTime? lastUpdate = null, bool getExpire = false, bool activeOnly = true)
        {
            // Media and remarks are loaded with the main query. Photos and the other related data
            // are attached by the separate batch queries that follow.
            IQueryable<Inscriptions> query = baseQuery
                .Include(i => i.ListingMedia)
                .Include(i => i.Remarques);

            if (lastUpdate != null)
            {
                // The bound is inclusive: with lastUpdate at 10:00, a listing updated at exactly
                // 10:00 is returned.
                query = query.Where(i => i.DateUpdate >= lastUpdate);
            }

            if (getExpire == false)
            {
                // A null DateExpiration counts as never expiring. The cutoff is the local
                // DateTime.Now at the moment the query is built.
                query = query.Where(i => i.DateExpiration == null || i.DateExpiration > DateTime.Now);
            }

            if (activeOnly == true)
            {
                // Only the primary listing agent's Actif flag is checked here. Co-agents are
                // checked after mapping.
                query = query.Where(i => i.AgentInscripteur1Navigation.Actif == 1);
            }

            //join photos
            var dbListings = await query.ToDictionaryAsync(l => l.NoInscription, l => l);
            // The dictionary is keyed by NoInscription, so a duplicate code in the query would
            // make ToDictionaryAsync throw. These codes drive every batch query below.
            var listingsCodes = dbListings.Values.Select(l => l.NoInscription).ToList();
            var dbPhotos = await context.Photos
                .Where(p => listingsCodes.Contains(p.NoInscription))
                .ToListAsync();
            foreach(var listing in dbListings.Values)
            {
                listing.Photos = dbPhotos.Where(p => p.NoInscription == listing.NoInscription).ToList();
            }

            //join caracteristiques
            var inscriptionsCaracteristique = await context.CaracteristiquesInscription.Where(p => listingsCodes.Contains(p.NoInscription)).ToListAsync();
            // Distinct ids ensure that each characteristic definition is fetched once, however
            // many listings share it.
            var caracteristiqueIds = inscriptionsCaracteristique.Select(c => c.CaracteristiqueId).Distinct().ToList();
            var caracs = await context.CaracteristiquesDictionnaireProvider.Include(c=>c.CaracteristiqueGlobaleNavigation).Where(c => caracteristiqueIds.Contains(c.Id)).ToDictionaryAsync(c=> c.Id, c=>c);
            foreach (var insCarac in inscriptionsCaracteristique)
            {
                // The listing lookup always succeeds, because the rows were filtered by
                // listingsCodes. The caracs indexer, however, throws KeyNotFoundException if a
                // row's CaracteristiqueId has no matching dictionary entry.
                var dbListing = dbListings[insCarac.NoInscription];
                insCarac.CaracteristiquesDictionnaireProviderNavigation = caracs[insCarac.CaracteristiqueId];
                dbListing.Caracteristique.Add(insCarac);
            }

            //join municipalite
            var municipalitesCodes = dbListings.Values.Select(c => c.MunCode).Distinct().ToList();
            var municipalites = await context.Municipalites.Include(m => m.Region).Where(m => municipalitesCodes.Contains(m.Code)).ToDictionaryAsync(m => m.Code, m => m);
            foreach(var listing in dbListings.Values.Where(l=>string.IsNullOrEmpty(l.MunCode) == false))
            {
                // TryGetValue leaves Municipalite unset when no municipality matches the code.
                if (municipalites.TryGetValue(listing.MunCode, out var dbMunicipalite))
                {

                    listing.Municipalite = dbMunicipalite;
                }
            }

            //join sous regions
            var sousRegionsCodes = dbListings.Values.Select(c => c.SousRegionCode).Distinct().ToList();
            var sousRegions = await context.SousRegions.Where(m => sousRegionsCodes.Contains(m.Code)).ToDictionaryAsync(m => m.Code, m => m);
            foreach (var listing in dbListings.Values.Where(l => string.IsNullOrEmpty(l.SousRegionCode) == false))
            {
                // Same pattern as municipalities: an unknown or empty sub-region code leaves
                // SousRegion unset.
                if (sousRegions.TryGetValue(listing.SousRegionCode, out var dbSousRegion))
                {

                    listing.SousRegion = dbSousRegion;
                }
            }

            // Mapping runs only after all the joins, so the mapper sees the attached photos,
            // characteristics and locations.
            var listings = mapper.Map<List<Listing>>(dbListings.Values);

            //update agents
            var agents = listings.Select(l => l.Agent1Code)
                .Concat(listings.Select(l => l.Agent2Code))
                .Concat(listings.Select(l => l.Agent3Code))
                .Concat(listings.Select(l => l.Agent4Code))
                .Where(m => m != null)
                .Distinct().ToList();
            // Agent1 through Agent4 codes are gathered and only active members are loaded. The
            // resulting list serves both the co-agent checks and AddAdditionalAgentAsync.
            var validAgents = await context.Membres.Where(m => agents.Contains(m.Code) && m.Actif == 1).ToListAsync();

            // The three cache calls are awaited again on every iteration, once per listing.
            foreach (var listing in listings)
            {
                //update listing type and category
                await ListingsProfile.SetListingValuesAsync(context, listing
                    , await cacheProvider.GetListingCategoriesAsync()
                    , await cacheProvider.GetListingTypesAsync()
                    , realEstateSettings);

                // Only co-agents are cleared; Agent1Code is never reset here. For example, if
                // Agent2Code is "X" and no active member has that code, it becomes null and
                // AddAdditionalAgentAsync skips that slot.
                if (listing.Agent2Code != null && validAgents.Any(m => m.Code == listing.Agent2Code) == false) listing.Agent2Code = null;
                if (listing.Agent3Code != null && validAgents.Any(m => m.Code == listing.Agent3Code) == false) listing.Agent3Code = null;
                if (listing.Agent4Code != null && validAgents.Any(m => m.Code == listing.Agent4Code) == false) listing.Agent4Code = null;
                await AddAdditionalAgentAsync(context, mapper, listing, validAgents, await cacheProvider.GetMemberCertificatesAsync(), realEstateSettings);
            }

            return listings;
        }

        /// <summary>
        /// With lastUpdate set, only offices whose own DateUpdate is on or after it, or that hold a
        /// listing updated since then, are visited. Expired listings are always excluded here.
        /// </summary>
        internal async Task<List<Listing>> _GetInscriptionByFirmAsync(string firmId, DateTime? lastUpdate = null, bool activeOnly = true)
        {
            // Offices are selected by the code on the firm navigation, not by an office column
            // holding the firm id.
            List<Listing> listings = new List<Listing>();
            var query = _context.Bureaux
                .Where(b => b.FirmeCodeNavigation.Code == firmId);

            if (lastUpdate != null)
            {
                // An office qualifies if its own DateUpdate is recent or if the subquery finds a
                // listing of that office, by BureauInscripteur1, updated since lastUpdate.
                query = query.Where(i => i.DateUpdate >= lastUpdate
                    || _context.Inscriptions.Any(l => l.BureauInscripteur1 == i.Code && l.DateUpdate >= lastUpdate));
            }

            var offices = await query.Select(b => b.Code).ToListAsync();

            foreach (var officeId in offices)
            {
                // Each office runs the full GetListingsAsync pipeline, so a firm with N offices
                // issues N rounds of batch queries. The listing-level lastUpdate filter is applied
                // again inside each round.
                listings.AddRange(await _GetInscriptionByOfficeAsync(officeId, lastUpdate, activeOnly: activeOnly));
            }
            return listings;
        }

        /// <summary>
        /// Returns an empty string if any part is null or empty. No separator is inserted after
        /// baseFilePath, so "a/", "b" and "c.jpg" give "a/b/sia/c.jpg".
        /// </summary>
        public static string GetListingPhotoUrl(string baseFilePath, string pictureSubFolder, string picturePath)
        {
            if (String.IsNullOrEmpty(baseFilePath) || string.IsNullOrEmpty(pictureSubFolder) || string.IsNullOrEmpty(picturePath))
            {
                return "";
            }
            return baseFilePath + pictureSubFolder + "/sia/" + picturePath;
        }

        /// <summary>
        /// Does nothing unless the mapper has already populated Agent1. Agent1's info is refreshed
        /// first. Each co-agent code is then either resolved against the agents list and mapped to
        /// a Member, or cleared when no entry matches. The dbAgent variable is reused for each of
        /// the three slots.
        /// </summary>
        internal static async Task AddAdditionalAgentAsync(SyneRioDataContext context, IMapper mapper, Listing listing, List<Membres> agents, IDictionary<string, Certificate> memberCertificates, RealEstateSettings realEstateSettings = null)
        {
            Membres? dbAgent = null;
            if (listing.Agent1 != null)
            {
                await MembersProfile.UpdateMemberInfoAsync(context, listing.Agent1, memberCertificates, realEstateSettings);
                if (listing.Agent2Code != null)
                {
                    // Matching is by Code only. The agents list already holds only active members,
                    // so a code missing from it is treated the same as an inactive member.
                    dbAgent = agents.FirstOrDefault(m => m.Code == listing.Agent2Code);
                    if (dbAgent == null)
                    {
                        listing.Agent2Code = null;
                    }
                    else
                    {
                        listing.Agent2 = mapper.Map<Membres, Member>(dbAgent);
                        await MembersProfile.UpdateMemberInfoAsync(context, listing.Agent2, memberCertificates, realEstateSettings);
                    }
                }
                if (listing.Agent3Code != null)
                {
                    dbAgent = agents.FirstOrDefault(m => m.Code == listing.Agent3Code);
                    if (dbAgent == null)
                    {
                        listing.Agent3Code = null;
                    }
                    else
                    {
                        listing.Agent3 = mapper.Map<Membres, Member>(dbAgent);
                        await MembersProfile.UpdateMemberInfoAsync(context, listing.Agent3, memberCertificates, realEstateSettings);
                    }
                }
                if (listing.Agent4Code != null)
                {
                    dbAgent = agents.FirstOrDefault(m => m.Code == listing.Agent4Code);
                    if (dbAgent == null)
                    {
                        listing.Agent4Code = null;
                    }
                    else
                    {
                        listing.Agent4 = mapper.Map<Membres, Member>(dbAgent);
                        await MembersProfile.UpdateMemberInfoAsync(context, listing.Agent4, memberCertificates, realEstateSettings);
                    }
                }
            }

        }
    }

}
