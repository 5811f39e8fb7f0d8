/*
 * Pairs an image's size and source data with a separate source string; both start null.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookMedia
    {
        public FacebookImage image
        {
            get;
            set;
        }
        public string source
        {
            get;
            set;
        }
    }
}
