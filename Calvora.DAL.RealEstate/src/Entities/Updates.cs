/*
 * Record of one import run from a data provider: when it ran, its file name, per-entity totals and
 * updated counts, a byte status, a message and a command key, plus its related ImmoLogs.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Updates
    {
        /// <summary>
        /// The log collection starts empty so logs can be added to a new run without a null check.
        /// </summary>
        public Updates()
        {
            ImmoLogs = new HashSet<ImmoLogs>();
        }

        public int IdUpdate { get; set; }
        public DateTime DateUpdate { get; set; }
        public DateTime? DateReelle { get; set; }
        public string NomFichier { get; set; }
        /// <summary>
        /// TimestampDateRelle is required while DateReelle above is nullable, so a row always
        /// carries this timestamp even when DateReelle is unset.
        /// </summary>
        public DateTime TimestampDateRelle { get; set; }
        public string DataProvider { get; set; }
        /// <summary>
        /// Totals and updated counts are nullable ints, so an unknown count stays distinct from
        /// zero.
        /// </summary>
        public int? TotalFirms { get; set; }
        public int? TotalOffices { get; set; }
        public int? TotalMembers { get; set; }
        public int? TotalInscriptions { get; set; }
        public int? TotalPhotos { get; set; }
        public int? FirmsUpdated { get; set; }
        public int? OfficesUpdated { get; set; }
        public int? MembersUpdated { get; set; }
        public int? InscriptionsUpdated { get; set; }
        public int? PhotosUpdated { get; set; }
        public long ProviderId { get; set; }
        public byte Status { get; set; }
        public string Message { get; set; }
        public string CommandKey { get; set; }

        public Dataproviders Provider { get; set; }
        public ICollection<ImmoLogs> ImmoLogs { get; set; }
    }
}
