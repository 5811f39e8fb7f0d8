/*
 * Player alert signalling a pending system upgrade, with no data beyond its code.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class SystemUpgradePendingPlayerAlert:PlayerAlert
    {
        public SystemUpgradePendingPlayerAlert(): base(AlertCode.SystemUpgradePending)
        {

        }
    }
}
