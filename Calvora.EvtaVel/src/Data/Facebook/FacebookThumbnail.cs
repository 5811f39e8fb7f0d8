/*
 * One thumbnail option: an identifier, a name, a uri, a pixel width and height as uint, a float
 * scale and an is_preferred flag. The flag defaults to false, so no entry counts as preferred
 * unless one is set.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookThumbnail
    {
        public string id
        {
            get;
            set;
        }
        public uint height
        {
            get;
            set;
        }
        public bool is_preferred
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }
        public float scale
        {
            get;
            set;
        }
        public string uri
        {
            get;
            set;
        }
        public uint width
        {
            get;
            set;
        }
    }
}
