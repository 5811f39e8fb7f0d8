using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Links a ScheduleClip to one resource it is filtered by, identified either through
    /// DirectoryEntryId or through an ExternalId of at most 255 characters.
    /// </summary>
    public class ScheduleClipResourceFilter : NorleTroEntity
    {
        /// <summary>
        /// ID of the mandatory ScheduleClip relationship -> No nullable value neither URI value needed
        /// </summary>
        public long ScheduleClipId { get; set; }
        /// <summary>
        /// This ID will be null if we are filtering by ExternalId -> No URI assigned
        /// </summary>
        public long? DirectoryEntryId { get; set; }
        /// <summary>
        /// This field will be null if we are filtering by ResourceId
        /// </summary>
        [StringLength(255)]
        public string ExternalId { get; set; } = null!;

        #region RELATIONSHIPS
        /// <summary>
        /// Optional navigation: it stays null when the filter uses ExternalId instead of a
        /// directory entry.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntryId))]
        public DirectoryEntry? DirectoryEntry { get; set; }
        [RelatedEntity(RelationType.Parent, nameof(ScheduleClipId))]
        public ScheduleClip ScheduleClip { get; set; } = null!;
        #endregion
    }
}
