/*
 * Directory entry of the Map kind describing one floor: its path points, an optional building, a
 * floor number and up to four floor images, one per rotation. Each image has a file id marked with
 * FileId and a navigation property hidden from data-contract serialization. Only the matching path
 * strings are serialized, read from the loaded file's RealFileName.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data.Directory.Wayfinding;
using Calvora.EvtaVel.Files;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryMap : DirectoryEntry
    {
        #region Methods

        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Map;
        }

        #endregion

        #region Constructors

        public DirectoryMap() : base(DirectoryElementType.Map)
        {
        }

        #endregion
        #region Properties

        /// <summary>
        /// Held as components of the map; DirectoryData.LocationFloorLevel searches them for a
        /// location's MapPointId.
        /// </summary>
        [RelatedEntityList(RelationType.Component, nameof(BaseEntity.Id), lazyload: false)]
        public List<PathPoint> PathPoints { get; set; } = new List<PathPoint>();

        public long? BuildingId { get; set; }

        /// <summary>
        /// Hidden from serialization, so only BuildingId goes out.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(BuildingId), required: false, lazyload: false)]
        public DirectoryBuilding? Building { get; set; }

        /// <summary>
        /// Defaults to 0, the same value LocationFloorLevel returns when nothing matches.
        /// </summary>
        public int FloorNumber { get; set; } = 0;

        /// <summary>
        /// The four image ids are independent, so any rotation may be missing, and its path is then
        /// null.
        /// </summary>
        [FileId]
        public long? FloorImageId { get; set; }

        [FileId]
        public long? FloorImageRotated90Id { get; set; }

        [FileId]
        public long? FloorImageRotated180Id { get; set; }

        [FileId]
        public long? FloorImageRotated270Id { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FloorImageId), required: false, lazyload: false)]
        public EvtaVel.Files.File? FloorImage { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FloorImageRotated90Id), required: false, lazyload: false)]
        public EvtaVel.Files.File? FloorImageRotated90 { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FloorImageRotated180Id), required: false, lazyload: false)]
        public EvtaVel.Files.File? FloorImageRotated180 { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FloorImageRotated270Id), required: false, lazyload: false)]
        public EvtaVel.Files.File? FloorImageRotated270 { get; set; }

        /// <summary>
        /// Path to floor image file
        /// </summary>
        [DataMember]
        public string? FloorImagePath => FloorImage?.RealFileName;

        /// <summary>
        /// Path to floor image file rotated by 90 degrees
        /// </summary>
        [DataMember]
        public string? FloorImageRotated90Path => FloorImageRotated90?.RealFileName;

        /// <summary>
        /// Path to floor image file rotated by 180 degrees
        /// </summary>
        [DataMember]
        public string? FloorImageRotated180Path => FloorImageRotated180?.RealFileName;

        /// <summary>
        /// Path to floor image file rotated by 270 degrees
        /// </summary>
        [DataMember]
        public string? FloorImageRotated270Path => FloorImageRotated270?.RealFileName;

        public string? Definition { get; set; }
        #endregion
    }
}
