/*
 * Plain data holder for one image: a source string and its pixel height and width, both signed
 * ints that default to zero.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookImage
    {
        public int height
        {
            get;
            set;
        }
        public string src
        {
            get;
            set;
        }
        public int width
        {
            get;
            set;
        }
    }
}
