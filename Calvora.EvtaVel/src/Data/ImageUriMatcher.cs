/*
 * Matches URIs whose path ends in a common raster or vector image extension.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data
{
    public class ImageUriMatcher : ExtensionUriMatcher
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


        #region Methods

        #endregion

        #region Helpers
        /// <summary>
        /// Internal so MediaUriMatcher can concatenate it; entries stay lowercase to match the
        /// lowercased extension.
        /// </summary>
        internal static readonly IEnumerable<string> extensions = new List<string>() { ".jpg", ".jpeg", ".png", ".webp", ".gif", ".apng", ".svg", ".bmp" };
        #endregion
    }
}
