/*
 * Reports free memory on a player: FreeMemory passes the base Value through, null when unset,
 * beside total memory and a per-process usage list that starts null.
 */
using Calvora.EvtaVel.Alerts;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class FreeMemoryPlayerAlert:PlayerAlert
    {
        public FreeMemoryPlayerAlert()
            : base(AlertCode.FreeMemory)
        {

        }


        public long? FreeMemory {
            get { 
                return Value;
            }
        }

        public List<KeyValuePair<string, long>> MemoryUsagePerProcess { get; set; }

        public long TotalMemory { get; set; }
    }
}
