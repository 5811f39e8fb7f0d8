/*
 * Alert for a data provider fallback that carries an optional Name. The occurrence count comes
 * from the inherited Value, and a null Value reads as 0.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class DataProviderFallbackAlert : PlayerAlert
    {
        public DataProviderFallbackAlert() : base(AlertCode.DataProviderFallback)
        {
        }

        /// <summary>
        /// Number of occurrences.
        /// </summary>
        public long Occurrences => Value ?? 0;
        public string? Name { get; set; }
    }
}
