/*
 * Attachment record: text fields plus nested media and target objects; type and url stay untyped
 * strings.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookAttachment
    {
        public string description { get; set; }
        public FacebookMedia media { get; set; }
        public Target target { get; set; }
        public string title { get; set; }
        public string type { get; set; }
        public string url { get; set; }
    }
}
