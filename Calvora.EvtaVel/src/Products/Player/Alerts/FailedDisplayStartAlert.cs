/*
 * Reports a display that failed to start, with the display's Id and name and the base Value read
 * as an occurrence count that defaults to 0.
 */
using Calvora.EvtaVel.Alerts;
using Calvora.Common;
using Calvora.EvtaVel.Display;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class FailedDisplayStartAlert:PlayerAlert
    {
        public FailedDisplayStartAlert():
            base(AlertCode.FailedDisplayStart)
        {

        }

        public long Occurences
        {
            get
            {
                return Value ?? 0;
            }
        }

        public long DisplayId { get; set; }
        public string DisplayName { get; set; }

    }
}
