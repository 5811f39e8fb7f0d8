/*
 * Declares two player alerts about the operating system. OsUpdateRequiredAlert carries a version
 * and a channel name as strings. OutdatedOsPlayerAlert reads the base Value as UTC ticks for its
 * support end date, which is null when unset. A tick count outside DateTime's range makes the
 * DateTime constructor throw ArgumentOutOfRangeException.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class OsUpdateRequiredAlert:PlayerAlert
    {

        public OsUpdateRequiredAlert():base(AlertCode.OsUpdateRequired)
        {

        }
        public string Version { get; set; }
        public string ChannelName { get; set; }
    }

    public class OutdatedOsPlayerAlert : PlayerAlert
    {
        public OutdatedOsPlayerAlert():base(AlertCode.OutdatedOs)
        {

        }


        public DateTime? SupportEndDate
        {
            get
            {
                return Value == null ? null :
                    new DateTime(Value.Value, DateTimeKind.Utc);
            }
        }

        public string ChannelName { get; set; }

        public DateTime? LastOsUpdate { get; set; } 
    }
}
