/*
 * Treats two firms as equal when their Id values are equal, and hashes that same Id.
 */
using System.Collections.Generic;

namespace Calvora.RealEstate.Firms
{
    public class FirmComparer : IEqualityComparer<Firm>
    {
        public bool Equals(Firm item1, Firm item2)
        {
            return item1.Id.Equals(item2.Id);
        }

        public int GetHashCode(Firm item)
        {
            return item.Id.GetHashCode();
        }
    }
}
