/*
 * Matches URIs whose path ends in .mp4 or .webm.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data
{
    public class VideoUriMatcher : ExtensionUriMatcher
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
        /// Internal for MediaUriMatcher's joined list; .webm also appears in SoundUriMatcher.
        /// </summary>
        internal static readonly IEnumerable<string> extensions = new List<string>() { ".mp4", ".webm" };
        #endregion
    }
}
