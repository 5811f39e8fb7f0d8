/*
 * Pairs a list of reaction entries, empty from the start, with a total_count that is stored
 * separately and not computed from the list.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookReactions
    {
        public List<FacebookReaction> data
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
