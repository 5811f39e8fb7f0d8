/*
 * Presence status log row for a member code at a timestamp, with no navigation to Membres.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class PresenceLog
    {
        public string MemberCode { get; set; }

        public DateTime Timestamp { get; set; }

        public int? Status { get; set; }

        public int Id { get; set; }

    }
}
