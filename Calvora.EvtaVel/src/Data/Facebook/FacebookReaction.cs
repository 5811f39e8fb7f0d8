/*
 * One reaction entry: an identifier, a name string and a type held as ViewerReaction, all at their
 * defaults until set.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookReaction
    {
        public string id
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public ViewerReaction type
        {
            get;
            set;
        }
    }
}
