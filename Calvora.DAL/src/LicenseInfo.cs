/*
 * Pairs a client id and player id with an optional DisableLicencesValidationUntil timestamp.
 */
using System;

namespace Calvora.DAL.Entities
{
    public class LicenseInfo
    {
        public string? ClientId { get; set; }
        public long PlayerId { get; set; }
        public DateTimeOffset? DisableLicencesValidationUntil { get; set; }
    }
}
