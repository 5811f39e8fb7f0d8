/*
 * Bandwidth row for one player, giving its description and reference with megabyte, gigabyte and
 * terabyte amounts as doubles.
 */
namespace Calvora.DAL.Entities
{
    public class BandwidthUsageReport
    {
        public string? Player_Description { get; set; }
        public string? Player_Reference { get; set; }
        public double Bandwidth_MB { get; set; }
        public double Bandwidth_GB { get; set; }
        public double Bandwidth_TB { get; set; }
    }



}
