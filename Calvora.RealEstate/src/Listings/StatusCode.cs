/*
 * Two listing statuses, 0 and 1; Listing.StatusCode reads back the member name.
 */
namespace Calvora.RealEstate.Listings
{
    public enum StatusCode
    {
        EV = 0
        , VE = 1
    }
}
