/*
 * Matches a URI when a regular expression matches anywhere in its absolute text.
 */
using System;
using System.Text.RegularExpressions;

namespace Calvora.EvtaVel.Data
{
    public class RegexUriMatcher : UriMatcher
    {
        #region Properties
        public Regex Regex { get; }
        #endregion

        #region Ctor

        /// <summary>
        /// Lets GetUriMatcher build one from its parameter string; there is no parameterless
        /// constructor.
        /// </summary>
        public RegexUriMatcher(string pattern)
        {
            Regex = new Regex(pattern);
        }

        public RegexUriMatcher(Regex regex)
        {
            this.Regex = regex;
        }
        #endregion

        #region Methods
        public override bool ValidateUri(Uri uri)
        {
            return Regex.IsMatch(uri.AbsoluteUri);
        }
        #endregion


        public override bool Equals(object obj)
        {
            if (!(obj is RegexUriMatcher)) return false;
            // Equal only when both share one Regex object, as Regex keeps object's reference
            // equality.
            return base.Equals(obj) && Regex.Equals((obj as RegexUriMatcher).Regex);
        }
    }
}
