/*
 * Link row joining a schedule entry to a directory entry used as its subject. Its shape matches
 * the category link apart from the table name.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.Entities
{
    [Table("DirectoryScheduleEntrySubjects")]
    public class DirectoryScheduleEntrySubject : LinkNorleTroEntity
    {
        public long ScheduleEntryId { get; set; }
        public long DirectoryEntryId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(ScheduleEntryId))]
        public ScheduleEntry ScheduleEntry { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntryId))]
        public DirectoryEntry DirectoryEntry { get; set; }

        /// <summary>
        /// Composite identifier built from both ids; for example, 8 and 3 give "8_3".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{ScheduleEntryId}_{DirectoryEntryId}";
        }
    }
}
