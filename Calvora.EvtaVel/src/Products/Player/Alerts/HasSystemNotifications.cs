/*
 * Player alert carrying a list of system notification texts, which starts empty rather than null.
 */
using Calvora.EvtaVel.Alerts;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class HasSystemNotifications : PlayerAlert
    {

        public HasSystemNotifications() : base(AlertCode.HasSystemNotifications)
        {

        }

        public List<string> Notifications { get; set; } = new List<string>();


    }
}
