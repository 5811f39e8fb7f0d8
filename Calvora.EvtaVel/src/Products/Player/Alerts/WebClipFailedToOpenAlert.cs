/*
 * Reports a web clip that failed to open, with its URL and an occurrence count read from Value, 0
 * when unset.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class WebClipFailedToOpenAlert:PlayerAlert
    {

        public WebClipFailedToOpenAlert():base(AlertCode.WebClipFailedToOpen)
        {

        }


        public long Occurrences
        {
            get
            {
                return Value ?? 0;
            }
        }

        public string Url { get; set; }
    }
}
