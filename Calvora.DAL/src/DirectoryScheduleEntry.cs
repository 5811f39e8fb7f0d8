/*
 * Links a schedule entry to the directory entry that acts as its resource. The schedule entry is
 * tied through its own Id, and the resource through ResourceId.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.DAL.Entities;
namespace Calvora.DAL.Entities
{
    public class DirectoryScheduleEntry : NorleTroEntity
    {
        public DirectoryScheduleEntry() { }
        
        public long ResourceId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(ScheduleEntry.Id))]
        public ScheduleEntry ScheduleEntry { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(ResourceId))]
        public DirectoryEntry Resource { get; set; }

    }
}
