namespace Calvora.RealEstate.Listings
{
    /// <summary>
    /// represents a category of properties (e.g. condo)
    /// </summary>
    public class ListingCategory
    {
        /// <summary>
        /// the category itself
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// the ENGLISH description
        /// </summary>
        public string DescriptionEn { get; set; }

        /// <summary>
        /// the FRENCH description
        /// </summary>
        public string DescriptionFr { get; set; }
    }
}
