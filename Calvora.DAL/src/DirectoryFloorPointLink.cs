/*
 * Holds a link from one floor point to another, with a decimal distance, a description, and
 * optional direction fields. DirectoryFloorPoint.BeforeTrackAsync adds, updates and deletes these
 * through the FloorPointLinksFloorPointId1Navigation collection of the first point.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

#pragma warning disable S2365 // Properties should not make collection or array copies
#pragma warning disable MA0016 // Prefer using collection abstraction instead of implementation
#pragma warning disable S3218 // Inner class members should not shadow outer class "static" or type members

public class DirectoryFloorPointLink : NorleTroEntity
{
    /// <summary>
    /// Each Id pairs with the navigation of the same name below.
    /// </summary>
    public long FloorPointId1 { get; set; }
    public long FloorPointId2 { get; set; }
    public decimal Distance { get; set; }
    public string Description { get; set; }
    public byte? Direction { get; set; }
    public bool? FollowDirection { get; set; }

    public DirectoryFloorPoint FloorPointId1Navigation { get; set; }
    public DirectoryFloorPoint FloorPointId2Navigation { get; set; }

}
