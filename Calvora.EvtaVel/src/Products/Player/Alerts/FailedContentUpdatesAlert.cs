/*
 * Reports failed content updates for a player as a list of string key-value pairs, which starts
 * null.
 */
using Calvora.EvtaVel.Alerts;

using System.Collections.Generic;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class FailedContentUpdatesAlert : PlayerAlert
    {
        public FailedContentUpdatesAlert() : base(AlertCode.FailedContentUpdates)
        {

        }

        public List<KeyValuePair<string, string>> ContentUpdates { get; set; }
    }
}
