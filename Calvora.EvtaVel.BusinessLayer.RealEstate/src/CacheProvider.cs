/*
 * Loads code-to-description lookups for listing categories, building types and member
 * certificates, each filtered by its domain, plus each provider's latest finished update time.
 * Every getter queries the context only on its first call, keeps the result in a field and returns
 * that same object on later calls. Nothing is ever refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.DAL.RealEstate.Entities;
using Calvora.RealEstate.Listings;
using System.Threading.Tasks;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.DataProviders;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate
{
    public class CacheProvider : IRealEstateCacheProvider
    {
        private SyneRioDataContext Context;
        private IDictionary<string, ListingCategory> ListingCategories;
        private IDictionary<string, ListingType> ListingTypes;
        private IDictionary<string, Certificate> MemberCertificates;
        /// <summary>
        /// Caches per provider, including a null result, so a provider with no finished update is
        /// not queried again.
        /// </summary>
        private IDictionary<long, DateTime?> ProviderLastUpdates = new Dictionary<long, DateTime?>();

        public CacheProvider(SyneRioDataContext context)
        {
            Context = context;
        }

        public async Task<IDictionary<string, ListingCategory>> GetListingCategoriesAsync()
        {
            if (ListingCategories == null)
            {
                var categories = await Context.ValeursFixes.Where(v => v.Domaine == "CATEGORIE_PROPRIETE")
                    .Select(v => new ListingCategory { Category = v.Valeur, DescriptionEn = v.Description, DescriptionFr = v.DescriptionFrancaise })
                    .ToListAsync();

                // Keyed by Valeur; ToDictionary throws ArgumentException if two rows in the domain
                // share a value.
                ListingCategories = categories.ToDictionary(x => x.Category, x => x);
            }

            return ListingCategories;
        }

        public async Task<IDictionary<string, ListingType>> GetListingTypesAsync()
        {
            if (ListingTypes == null)
            {
                var types = await Context.ValeursFixes.Where(v => v.Domaine == "TYPE_BATIMENT")
                    .Select(v => new ListingType { Type = v.Valeur, DescriptionEn = v.Description, DescriptionFr = v.DescriptionFrancaise })
                    .ToListAsync();

                // Keyed by Valeur; duplicate values in the domain make ToDictionary throw.
                ListingTypes = types.ToDictionary(x => x.Type, x => x);
            }

            return ListingTypes;
        }

        public async Task<IDictionary<string, Certificate>> GetMemberCertificatesAsync()
        {
            if (MemberCertificates == null)
            {
                var certificates = await Context.ValeursFixes.Where(v => v.Domaine == "TYPE_CERTIFICAT_MEMBRE")
                    .Select(v => new Certificate { Type = v.Valeur, DescriptionEn = v.Description, DescriptionFr = v.DescriptionFrancaise })
                    .ToListAsync();

                // Keyed by Valeur; duplicate values in the domain make ToDictionary throw.
                MemberCertificates = certificates.ToDictionary(x => x.Type, x => x);
            }

            return MemberCertificates;
        }

        public async Task<DateTime?> GetProviderLastUpdateTimeAsync(long providerId)
        {
            if (ProviderLastUpdates.ContainsKey(providerId))
            {
                return ProviderLastUpdates[providerId];
            }
            
            // Only runs with warnings or full success count; ordering by DateReelle descending and
            // taking the first gives the newest date, or the default when none match.
            var lastUpdate = await Context.Updates.Where(u => u.ProviderId == providerId && (u.Status == (int)ProviderStatus.FINISHED_SUCCESFUL || u.Status == (int)ProviderStatus.FINISHED_WITH_WARNINGS))
                .OrderByDescending(u => u.DateReelle).Select(u => u.DateReelle).FirstOrDefaultAsync();
            
            // Reached only when the key is absent, so Add cannot collide here.
            ProviderLastUpdates.Add(providerId, lastUpdate);
            return lastUpdate;
        }
    }
}
