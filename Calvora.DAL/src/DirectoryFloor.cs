/*
 * Describes one floor: a definition text, a floor number, an optional building, and a base image
 * with 90, 180 and 270 degree rotated versions. Each image is held as a nullable file id plus its
 * navigation. A floor also has a collection of child points and a link to its directory entry.
 */
namespace Calvora.DAL.Entities {
    using Common;
    using System.Collections.Generic;

    public class DirectoryFloor : NorleTroEntity {
        /// <summary>
        /// The points collection starts empty, so it is not null on a new floor.
        /// </summary>
        public DirectoryFloor() {
            DirectoryFloorPoints = new HashSet<DirectoryFloorPoint>();
        }
        public string Definition { get; set; }
        public int Floor { get; set; }
        public long? FloorImageId { get; set; }
        public long? FloorImageRotated90Id { get; set; }
        public long? FloorImageRotated180Id { get; set; }
        public long? FloorImageRotated270Id { get; set; }
        public long? DirectoryBuildingId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryBuildingId))]
        public DirectoryBuilding DirectoryBuilding { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FloorImageId))]
        public File FloorImage { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FloorImageRotated90Id))]
        public File FloorImageRotated90 { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FloorImageRotated180Id))]
        public File FloorImageRotated180 { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FloorImageRotated270Id))]
        public File FloorImageRotated270 { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(DirectoryFloorPoint.Id))]
        public ICollection<DirectoryFloorPoint> DirectoryFloorPoints { get; set; }

        /// <summary>
        /// The entry link uses the entry's Id, as do the other kind rows that DirectoryEntry
        /// references.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(Entities.DirectoryEntry.Id))]
        public DirectoryEntry DirectoryEntry { get; set; }
    }
}
