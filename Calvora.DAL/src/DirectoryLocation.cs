/*
 * Places a directory entry, either on a floor point or at optional latitude, longitude and
 * altitude, with an optional orientation angle and a byte Type. It shares its Id with its
 * DirectoryEntry and owns collections of room directions, schedule clips and component configs.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

#pragma warning disable S2365 // Properties should not make collection or array copies
#pragma warning disable MA0016 // Prefer using collection abstraction instead of implementation
#pragma warning disable S3218 // Inner class members should not shadow outer class "static" or type members

public class DirectoryLocation : NorleTroEntity
{
    /// <summary>
    /// Collections start empty so a new location never exposes null lists.
    /// </summary>
    public DirectoryLocation()
    {
        DirectoryRoomLocationDirections = new HashSet<DirectoryRoomLocationDirection>();
        ScheduleClips = new HashSet<ScheduleClip>();
        DirectoryComponentConfigs = new HashSet<DirectoryComponentConfig>();
    }

    public long? FloorPointId { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? Altitude { get; set; }
    public decimal? OrientationAngle { get; set; }
    public byte Type { get; set; }

    /// <summary>
    /// FloorPointId is nullable, so a location may have no floor point.
    /// </summary>
    [RelatedEntityList(RelationType.Child, nameof(FloorPointId), false)]
    public DirectoryFloorPoint FloorPoint { get; set; }

    /// <summary>
    /// The key is this entity's own Id, so a location and its DirectoryEntry share one primary key.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(Id), false)]
    public DirectoryEntry DirectoryEntry { get; set; }

    public ICollection<DirectoryRoomLocationDirection> DirectoryRoomLocationDirections { get; set; }
    public ICollection<ScheduleClip> ScheduleClips { get; set; }
    public ICollection<DirectoryComponentConfig> DirectoryComponentConfigs { get; set; }

}
