/*
 * Groups a player's active alerts with its resolved ones, and pairs each resolved entry as an
 * alert code and a string.
 */
using Calvora.EvtaVel.Alerts;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class AlertPayload
    {
        public List<PlayerAlert> ActiveAlerts { get; set; } = new();
        public List<KeyValuePair<AlertCode, string>> ResolvedAlerts { get; set; } = new();
    }
}
