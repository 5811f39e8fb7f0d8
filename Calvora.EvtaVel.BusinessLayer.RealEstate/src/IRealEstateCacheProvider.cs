using System.Collections.Generic;
using System.Threading.Tasks;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate
{
    /// <summary>
    /// Class that gets and caches general information for the RealEstate.EvtaVel calls
    /// </summary>
    public interface IRealEstateCacheProvider
    {
        /// <summary>
        /// Categories and types come back as string-keyed dictionaries. Reading an absent key
        /// through the indexer throws, so lookups should use TryGetValue.
        /// </summary>
        Task<IDictionary<string, ListingCategory>> GetListingCategoriesAsync();
        Task<IDictionary<string, ListingType>> GetListingTypesAsync();

        Task<IDictionary<string, Certificate>> GetMemberCertificatesAsync();

        /// <summary>
        /// Gets the last update time of the most recently listing/data updated for this group.
        /// </summary>
        Task<System.DateTime?> GetProviderLastUpdateTimeAsync(long providerId);
    }
}
