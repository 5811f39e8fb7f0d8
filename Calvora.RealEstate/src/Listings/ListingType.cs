using Calvora.RealEstate.Firms;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Offices;

namespace Calvora.RealEstate.Listings
{
    #region Listing Type infrastructure

    /// <summary>
    /// contains information about listing types (e.g. condo, apartment, etc.)
    /// </summary>
    public class ListingType
    {
        /// <summary>
        /// the actual type - used for identification in databases and url resolution
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// the ENGLISH description as used in presentations
        /// </summary>
        public string DescriptionEn { get; set; }
        /// <summary>
        /// the FRENCH description as used in presentations
        /// </summary>
        public string DescriptionFr { get; set; }
    }
    #endregion
}
