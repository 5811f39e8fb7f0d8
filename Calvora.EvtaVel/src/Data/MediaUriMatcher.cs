/*
 * Matches URIs with any image, video or sound extension by joining the three lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.Data
{
    public class MediaUriMatcher : ExtensionUriMatcher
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
        /// .webm appears twice in the joined sequence, which Contains ignores.
        /// </summary>
        internal static readonly IEnumerable<string> extensions = ImageUriMatcher.extensions.Concat(VideoUriMatcher.extensions).Concat(SoundUriMatcher.extensions);
        #endregion
    }
}
