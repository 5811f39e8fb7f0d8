/*
 * Plain settable caption record; create_time stays a raw int and is never converted to a date
 * here.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class Caption
    {
        public int create_time { get; set; }
        public bool is_auto_generated { get; set; }
        public bool is_default { get; set; }
        public string locale { get; set; }
        public string locale_name { get; set; }
        public string uri { get; set; }
    }
}
