/*
 * Directory entry of the Location kind with optional coordinates, an orientation angle and an
 * optional map point.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Directory.Wayfinding;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryLocation : DirectoryEntry
    {
        #region Methods

        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Location;
        }

        #endregion

        #region Constructors

        public DirectoryLocation() : base(DirectoryElementType.Location)
        {
        }

        #endregion
        #region Properties

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public double? Altitude { get; set; }

        public double OrientationAngle { get; set; }

        /// <summary>
        /// DirectoryData.LocationFloorLevel finds the floor by looking for a map whose path points
        /// include this id. When this is null, no map matches and the level reads as 0.
        /// </summary>
        public long? MapPointId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(MapPointId), required: false, lazyload: false)]
        public PathPoint? MapPoint { get; set; }

        #endregion
    }
}
