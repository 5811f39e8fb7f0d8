/*
 * CPU load alert that exposes the inherited nullable Value unchanged as a load percentage.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class CpuLoadPlayerAlert : PlayerAlert
    {
        public CpuLoadPlayerAlert() : base(AlertCode.CpuLoad)
        {
        }

        public long? LoadPercent => Value;
    }
}
