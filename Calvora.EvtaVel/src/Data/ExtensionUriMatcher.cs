/*
 * Matches a URI when its path's lowercased extension is in the dot-prefixed list each subclass
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calvora.EvtaVel.Data
{
    public abstract class ExtensionUriMatcher : UriMatcher
    {
        #region Properties
        protected abstract IEnumerable<string> Extensions { get; }
        #endregion


        #region Methods
        public override bool ValidateUri(Uri uri)
        {
            // Query and fragment are outside AbsolutePath, so '/a/b.PNG?x=1' yields '.png'.
            return (Path.HasExtension(uri.AbsolutePath) && Extensions.Contains(Path.GetExtension(uri.AbsolutePath).ToLowerInvariant()));
        }
        #endregion
    }
}
