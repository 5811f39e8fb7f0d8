/*
 * Holds a list of like entries and a separate total_count. The list starts empty rather than null,
 * and the count is stored on its own rather than worked out from the list.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookLikes
    {
        public List<FacebookLike> data
        {
            get;
            set;
        } = new();
        public uint total_count
        {
            get;
            set;
        }
    }
}
