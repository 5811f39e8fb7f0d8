/*
 * Compares matchers by runtime type alone, ignoring overridden Equals, so two RegexUriMatchers
 * with different patterns count as equal.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data
{
    public class UriMatcherComparer : IEqualityComparer<UriMatcher>
    {
        #region Methods
        public bool Equals(UriMatcher x, UriMatcher y)
        {
            if (ReferenceEquals(x, y)) return true;

            if (x == null || y == null)
                return false;
            return x.GetType() == y.GetType();
        }
        public int GetHashCode(UriMatcher obj)
        {
            if (obj == null)
                return 0;
            // Hashes the type so it agrees with Equals; null hashes to 0.
            return obj.GetType().GetHashCode();
        }
        #endregion
    }
}
