/*
 * One resource filter row, belonging to a ScheduleClip through ScheduleClipId, that names a
 * directory entry and an external id. ScheduleClip puts each filter into its identifier as
 * "DirectoryEntryId;ExternalId". The obsolete ResourceFilters list keeps only positive directory
 * entry ids.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class ScheduleClipResourceFilter : BaseEntity
    {
        public long ScheduleClipId { get; set; }
        public long DirectoryEntryId { get; set; }
        [StringLength(255)]
        public string ExternalId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntryId))]
        public DirectoryEntry DirectoryEntry { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(ScheduleClipId))]
        public ScheduleClip ScheduleClip { get; set; }
    }
}
