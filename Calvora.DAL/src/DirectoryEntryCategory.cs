/*
 * Joins a directory entry to a directory category through two id columns, each with its
 * navigation; DirectoryEntry.BeforeTrackAsync matches these links on DirectoryCategoryId.
 */
namespace Calvora.DAL.Entities {
    using Common;

    public class DirectoryEntryCategory : NorleTroEntity {
        public long DirectoryEntryId { get; set; }
        public long DirectoryCategoryId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntryId))]
        public DirectoryEntry DirectoryEntry { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryCategoryId))]
        public DirectoryCategory DirectoryCategory { get; set; }
    }
}
