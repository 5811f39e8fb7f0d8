/*
 * Reports failed external data downloads for a player, exposing the base Value as an occurrence
 * count that reads 0 when unset, with the URL concerned.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class ExternalDataDownloadFailedAlert:PlayerAlert
    {
        public ExternalDataDownloadFailedAlert()
            : base(AlertCode.ExternalDataDownloadFailed)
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
