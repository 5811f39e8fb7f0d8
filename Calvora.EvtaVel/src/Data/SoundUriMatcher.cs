/*
 * Matches URIs whose path ends in one of the listed audio extensions.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data
{
    public class SoundUriMatcher : ExtensionUriMatcher
    {
        #region Properties
        protected override IEnumerable<string> Extensions
        {
            get
            {
                return extensions;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// .webm is also in VideoUriMatcher's list, so such URIs pass both matchers.
        /// </summary>
        internal static readonly IEnumerable<string> extensions = new List<string>() { ".wav", ".aac", ".m4a", ".mp3", ".webm", ".ogg", ".flac" };
        #endregion
    }
}
