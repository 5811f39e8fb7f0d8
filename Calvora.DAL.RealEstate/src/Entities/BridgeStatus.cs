/*
 * Records the state of one processing run: a byte status code, start and last-update times,
 * optional progress, and the provider and working file being handled.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class BridgeStatus
    {
        public int Id { get; set; }
        public byte Status { get; set; }
        public DateTime ProcessStartDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public byte? Progress { get; set; }
        public string CurrentProvider { get; set; }
        public string WorkingFile { get; set; }
        public string StatusAdditionalNote { get; set; }
    }
}
