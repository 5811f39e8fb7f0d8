/*
 * Cover image record holding a source string and float offsets; the empty constructor leaves every
 * property at its default.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class CoverPhoto
    {
        public CoverPhoto()
        {
        }
        public string id { get; set; }
        public string cover_id { get; set; }
        public float offset_x { get; set; }
        public float offset_y { get; set; }
        public string source { get; set; }
    }
}
