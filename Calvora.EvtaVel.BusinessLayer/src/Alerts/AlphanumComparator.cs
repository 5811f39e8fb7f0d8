/*
 * Walks both strings in step, comparing digit runs as whole numbers and other characters
 * case-insensitively; on a full tie, the string with fewer characters left sorts first.
 */
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Alerts
{
    /// <summary>
    /// Compares strings in natural order: runs of digits compare by number, so "T2" sorts before "T10".
    /// </summary>
    public class AlphanumComparator : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // A null string sorts before any non-null string.
            if (x == null || y == null) return string.Compare(x, y, StringComparison.Ordinal);
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string a = x[si..i].TrimStart('0'), b = y[sj..j].TrimStart('0');
                    // After leading zeros are trimmed, a longer run is a larger number, so no
                    // parsing is needed and long runs cannot overflow. For example, "10" beats "9"
                    // on length, and "007" ties "7".
                    int c = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
                    if (c != 0) return c;
                }
                else
                {
                    int c = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (c != 0) return c;
                    i++; j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
