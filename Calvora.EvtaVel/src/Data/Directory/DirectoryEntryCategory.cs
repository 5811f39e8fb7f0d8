/*
 * Links a directory entry to a category by id, and DirectoryData's category filter reads
 * DirectoryCategoryId from it. DirectoryTenantId and DirectoryPartnerId both return
 * DirectoryEntryId unchanged.
 */
using Calvora.Common;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryEntryCategory : BaseEntity
    {
        public long DirectoryEntryId { get; set; }
        public long DirectoryCategoryId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(DirectoryEntryId), lazyload: false)]
        public DirectoryEntry? DirectoryEntry { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryCategoryId), lazyload: false)]
        public DirectoryCategory? DirectoryCategory { get; set; }

        public long DirectoryTenantId => DirectoryEntryId;

        public long DirectoryPartnerId => DirectoryEntryId;
    }
}
