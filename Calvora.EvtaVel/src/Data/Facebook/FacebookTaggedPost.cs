/*
 * A FacebookPost with one more field, tagged_time, a DateTime that defaults to DateTime.MinValue.
 */
using System;

namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookTaggedPost : FacebookPost
    {
        public DateTime tagged_time
        {
            get;
            set;
        }
    }
}
