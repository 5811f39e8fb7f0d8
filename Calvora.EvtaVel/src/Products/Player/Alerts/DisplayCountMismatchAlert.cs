/*
 * Alert that holds a display count and an expected count. They are read from the inherited Value
 * and Threshold, and either one reads as 0 when null.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class DisplayCountMismatchAlert : PlayerAlert
    {
        public DisplayCountMismatchAlert() : base(AlertCode.DisplayCountMismatch)
        {
        }

        public long Count => Value ?? 0;
        public long ExpectedCount => Threshold ?? 0;
    }
}
