namespace Calvora.EvtaVel.Data.Directory.Wayfinding
{
    /// <summary>
    /// A point of a map's wayfinding paths; locations point at one by its id.
    /// </summary>
    public class PathPoint : BaseEntity
    {
        public long id { get; set; }

        /// <summary>
        /// The paths leaving this point.
        /// </summary>
        public List<PathPointLink> links { get; set; } = new List<PathPointLink>();

        /// <summary>
        /// The rooms reached at this point.
        /// </summary>
        public List<PathPointRoomLink> RoomsLink { get; set; } = new List<PathPointRoomLink>();
    }

    /// <summary>
    /// A path from one point to another point of the same map.
    /// </summary>
    public class PathPointLink
    {
        public PathPoint targetPoint { get; set; }
    }

    /// <summary>
    /// Ties a point to a room reached there.
    /// </summary>
    public class PathPointRoomLink
    {
        public long DirectoryRoomId { get; set; }
    }
}
