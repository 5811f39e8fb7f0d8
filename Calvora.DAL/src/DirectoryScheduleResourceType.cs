/*
 * One resource-type value allowed by a directory schedule. DirectorySchedule.BeforeTrackAsync adds
 * and deletes these rows by comparing ResourceType alone.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.Entities
{
    [Table("DirectoryScheduleResourceTypes")]
    public class DirectoryScheduleResourceType : LinkNorleTroEntity
    {
        public long ScheduleId { get; set; }
        public byte ResourceType { get; set; }
        [RelatedEntity(RelationType.Requirement)]
        public DirectorySchedule DirectorySchedule { get; set; }
        /// <summary>
        /// Example: ScheduleId 7 with ResourceType 2 gives "7_2".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{ScheduleId}_{ResourceType}";
        }
    }
}
