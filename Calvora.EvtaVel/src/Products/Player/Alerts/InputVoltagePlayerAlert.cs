/*
 * Reports input voltage, stored in the base Value as hundredths: a Value of 1210 reads as 12.1,
 * and no Value reads as null.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class InputVoltagePlayerAlert:PlayerAlert
    {
        public InputVoltagePlayerAlert():base(AlertCode.InputVoltage)
        {

        }

        public double? Voltage { 
            get
            {
                if (this.Value == null)
                    return null;
                return this.Value.Value / 100d;
            }
        }
    }
}
