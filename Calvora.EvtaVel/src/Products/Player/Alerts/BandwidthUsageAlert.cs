/*
 * Bandwidth usage alert that holds inbound and outbound figures. The total is read from the
 * inherited Value, and a null Value gives 0.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class BandwidthUsageAlert : PlayerAlert
    {
        public BandwidthUsageAlert() : base(AlertCode.BandwidthUsage)
        {

        }

        public long InboundBandwidth { get; set; }

        public long OutboundBandwidth { get; set; }

        public long TotalBandwidth => Value ?? 0;
    }
}
