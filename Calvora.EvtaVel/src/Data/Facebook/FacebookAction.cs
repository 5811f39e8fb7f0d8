/*
 * Name and link string pair, both null until set.
 */
using Newtonsoft.Json;
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookAction
    {
        public string name { get; set; }
        public string link { get; set; }
    }
}
