/*
 * Alert for a frozen display that identifies the affected display by its id and an optional name.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class DisplayFrozenAlert : PlayerAlert
    {
        public DisplayFrozenAlert() : base(AlertCode.DisplayFrozen)
        {
        }


        public long DisplayId { get; set; }
        public string? DisplayName { get; set; }
    }
}
