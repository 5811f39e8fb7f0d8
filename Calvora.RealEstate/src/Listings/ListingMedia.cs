/*
 * Describes one media link for a listing; new instances start at Sequence 1, and IGuide (1) is the
 * only media type defined.
 */
namespace Calvora.RealEstate.Listings
{
    public sealed class ListingMedia
    {
        public int Sequence { get; set; }
        public string URL { get; set; }
        public string ListingId { get; set; }
        public ListingMediaTypes MediaType { get; set; }
        public long Id { get; set; }

        public ListingMedia()
        {
            this.Sequence = 1;
        }
    }

    public enum ListingMediaTypes
    {
        IGuide = 1,
    }
}
