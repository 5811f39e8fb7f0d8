/*
 * Holds one log entry with its date, thread, level, logger, message and exception text. It also
 * keeps the firm, office, member and listing ids as plain strings, plus an optional link to an
 * update row through UpdateId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class ImmoLogs
    {
       
        public long Id { get; set; }
        public DateTime? Date { get; set; }
        public string Thread { get; set; }
        public string Level { get; set; }
        public string Logger { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string FirmId { get; set; }
        public string OfficeId { get; set; }
        public string MemberId { get; set; }
        public string InscriptionId { get; set; }
        public int? UpdateId { get; set; }
        public Updates Update { get; set; }
    }
     
}
