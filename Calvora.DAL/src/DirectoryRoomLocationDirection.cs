/*
 * Join row tying a room to a location and a direction, each navigation property resolved by the
 * foreign key named in its attribute.
 */
using Calvora.Common;
using Calvora.DAL.Entities;

// ReSharper disable once CheckNamespace
namespace Calvora.DAL.Entities;

public class DirectoryRoomLocationDirection : NorleTroEntity
{
    /// <summary>
    /// Unlike floor points, the room's BeforeTrackAsync never adds or deletes these rows.
    /// </summary>
    public long DirectoryRoomId { get; set; }
    public long DirectoryLocationId { get; set; }
    public long DirectoryDirectionId { get; set; }

    [RelatedEntity(RelationType.Requirement, "DirectoryRoomId", false)]
    public DirectoryRoom DirectoryRoom { get; set; }

    [RelatedEntity(RelationType.Requirement, "DirectoryLocationId", false)]
    public DirectoryLocation DirectoryLocation { get; set; }

    [RelatedEntity(RelationType.Requirement, "DirectoryDirectionId", false)]
    public DirectoryDirection DirectoryDirection { get; set; }
}
