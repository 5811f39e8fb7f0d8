/*
 * Reports an unstable signal connection, reading the base Value as an occurrence count that falls
 * back to 0 when unset.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class UnstableSignalConnectionAlert:PlayerAlert
    {
        public UnstableSignalConnectionAlert():base(AlertCode.UnstableSignalConnection)
        {
        }

        public long Occurrences
        {
            get
            {
                return Value ?? 0;
            }
        }
    }
}
