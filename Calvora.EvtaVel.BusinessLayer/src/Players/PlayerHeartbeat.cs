/*
 * Holds one player's heartbeat: its time, a check flag and the time it was last updated.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public class PlayerHeartbeat
    {

        public long PlayerId { get; set; }


        public DateTime HbDate { get; set; }


        public int CheckedFlag { get; set; }

        public DateTime LastUpdate { get; set; }
    }
}
