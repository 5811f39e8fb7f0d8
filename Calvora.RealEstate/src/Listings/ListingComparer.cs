using System.Collections.Generic;

namespace Calvora.RealEstate.Listings
{
    /// <summary>
    /// Listings are equal when NoInscription matches by case-sensitive ordinal comparison. Two
    /// listings with null NoInscription are equal and both hash to 0, which stays consistent with
    /// Equals.
    /// </summary>
    public class ListingComparer : IEqualityComparer<Listing>
    {
        public bool Equals(Listing x, Listing y)
        {
            //Check whether the compared objects reference the same data.
            if (ReferenceEquals(x, y))
                return true;

            //Check whether any of the compared objects is null.
            if (x is null || y is null)
                return false;

            //Check whether the listings' numbers are equal.
            return x.NoInscription == y.NoInscription;
        }

        public int GetHashCode(Listing obj)
        {
            //Check whether the object is null
            if (obj is null) return 0;

            //Get hash code for the NoInscription field if it is not null.
            return obj.NoInscription != null ? obj.NoInscription.GetHashCode() : 0;
        }
    }
}
