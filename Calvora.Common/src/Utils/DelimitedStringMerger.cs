namespace Calvora.Common.Utils;

  public static class DelimitedStringMerger
    {
        /// <summary>
        /// Merges two strings that use the same delimiter structure.
        ///
        /// Behavior:
        /// - Splits both strings by <paramref name="groupDelimiter"/>.
        /// - Compares corresponding segments (using <paramref name="comparison"/>, optionally trimming whitespace).
        /// - If segments are identical, it keeps one.
        /// - If segments are different and not empty, it joins them with <paramref name="subGroupDelimiter"/>.
        ///
        /// Example with groupDelimiter ".":
        /// a = "1.1:AAa.b.c.d.e;;"
        /// b = "1.1:AAAa.b.c.d.e;;"
        /// result = "1.1:AAa ~ 1:AAAa.b.c.d.e;;"
        ///
        /// Empty segments:
        /// If one side is empty and the other side is not, the non-empty one is used.
        /// </summary>
        public static string Merge(
            string a,
            string b,
            string groupDelimiter = "",
            string subGroupDelimiter = " ~ ",
            StringComparison comparison = StringComparison.Ordinal,
            bool trimSegments = true,
            bool keepEmptyGroups = true)
        {
            ArgumentNullException.ThrowIfNull(groupDelimiter, nameof(groupDelimiter));
            ArgumentNullException.ThrowIfNull(subGroupDelimiter, nameof(subGroupDelimiter));

            // Null inputs are merged as empty strings.
            a ??= string.Empty;
            b ??= string.Empty;

            // Removing empty entries shifts later segments left, so segments may pair by a
            // different position than in the source strings.
            var splitOptions = keepEmptyGroups
                ? StringSplitOptions.None
                : StringSplitOptions.RemoveEmptyEntries;

            // With the default empty delimiter nothing is split, and the two whole strings are
            // merged as one segment.
            var partsA = a.Split(groupDelimiter, splitOptions);
            var partsB = b.Split(groupDelimiter, splitOptions);

            // The shorter side is padded with empty segments, so extra segments of the longer side
            // pass through unchanged.
            int count = Math.Max(partsA.Length, partsB.Length);
            var result = new List<string>(count);

            for (int i = 0; i < count; i++)
            {
                string segA = i < partsA.Length ? partsA[i] : string.Empty;
                string segB = i < partsB.Length ? partsB[i] : string.Empty;

                string left = trimSegments ? segA.Trim() : segA;
                string right = trimSegments ? segB.Trim() : segB;

                // Two empty segments also match here, which keeps an empty group in place.
                if (string.Equals(left, right, comparison))
                {
                    result.Add(left);
                    continue;
                }

                if (string.IsNullOrEmpty(left))
                {
                    result.Add(right);
                    continue;
                }

                if (string.IsNullOrEmpty(right))
                {
                    result.Add(left);
                    continue;
                }

                // Example: "ab" and "cd" with the default sub-delimiter give "ab ~ cd".
                result.Add(left + subGroupDelimiter + right);
            }

            return string.Join(groupDelimiter, result);
        }
    }
