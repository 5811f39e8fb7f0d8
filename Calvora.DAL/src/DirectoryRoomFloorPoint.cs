/*
 * Join row tying a room to one floor point through two foreign keys.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryRoomFloorPoint : NorleTroEntity
{
    public long DirectoryRoomId { get; set; }
    /// <summary>
    /// Rooms reconcile floor points by this id, so changing it means a delete plus an add.
    /// </summary>
    public long DirectoryFloorPointsId { get; set; }

    [RelatedEntity(RelationType.Requirement, "DirectoryRoomId", false)]
    public DirectoryRoom DirectoryRoom { get; set; }

    [RelatedEntity(RelationType.Requirement, "DirectoryFloorPointsId", false)]
    public DirectoryFloorPoint DirectoryFloorPoint { get; set; }
}
