/*
 * Reports clock drift, reading the base Value as milliseconds: 1500 gives 1.5 seconds, and no
 * Value gives a zero difference.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class TimeDifferenceAlert:PlayerAlert
    {
        public TimeDifferenceAlert():base(AlertCode.TimeDifference)
        {

        }

        public TimeSpan Difference
        {
            get
            {
                return Value == null ? TimeSpan.Zero : TimeSpan.FromMilliseconds(Value.Value);
            }
        }
    }
}
