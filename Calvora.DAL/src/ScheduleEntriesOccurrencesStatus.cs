using System;
using System.Text.Json.Serialization;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Stores the Status byte of one dated occurrence of a ScheduleEntry, linked through
    /// ScheduleEntryId. The Table attribute fixes the mapped table name, so it does not depend on
    /// EF Core naming conventions or on the DbSet property name.
    /// </summary>
    [Table("ScheduleEntriesOccurrencesStatus")]
    public class ScheduleEntriesOccurrencesStatus : NorleTroEntity, INorleTroEntityWithDates
    {
        /// <summary>
        /// ScheduleEntry ID
        /// </summary>
        public long ScheduleEntryId { get; set; }
        /// <summary>
        /// Date of the occurrence.
        /// </summary>
        [Required]
        public DateTime Occurrence { get; set; }
        /// <summary>
        /// WRITE ONLY -> Creation date DateTimeOffset which does not affect representation
        /// </summary>

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// WRITE ONLY -> Last Modification date DateTimeOffset which does not affect representation
        /// </summary>
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        /// <summary>
        /// This flag sets if an occurrence is disabled
        /// </summary>
        public byte Status { get; set; }

        #region RELATED ENTITIES
        /// <summary>
        /// The Schedule entry this occurrence belongs to
        /// </summary>
        [RelatedEntity(RelationType.Parent, nameof(ScheduleEntryId))]

        public ScheduleEntry ScheduleEntry { get; set; } = null!;

        #endregion
    }

}
