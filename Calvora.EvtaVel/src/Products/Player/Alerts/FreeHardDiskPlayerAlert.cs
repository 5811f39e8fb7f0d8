/*
 * Reports low free disk space on a player; FreeSpace is the base Value passed through, so it stays
 * null when unset, alongside total space, disk name and label.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class FreeHardDiskPlayerAlert:PlayerAlert
    {
        public FreeHardDiskPlayerAlert():
            base(AlertCode.FreeHardDisk)
        {

        }

        public long? FreeSpace
        {
            get
            {
                return Value;
            }
        }


        public long? TotalSpace{get;set;}
        public string DiskName { get; set;}

        public string DiskLabel { get; set;}
        
    }
}
