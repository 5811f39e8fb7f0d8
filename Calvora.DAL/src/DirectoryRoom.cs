using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

/// <summary>
/// Room entity. Before tracking, it matches its floor-point links against the stored row.
/// </summary>
public class DirectoryRoom : NorleTroEntity
{
    /// <summary>
    /// Collections start empty rather than null so the reconciliation in BeforeTrackAsync can
    /// enumerate them on a room built without children.
    /// </summary>
    public DirectoryRoom()
    {
        DirectoryRoomFloorPoints = new HashSet<DirectoryRoomFloorPoint>();
        DirectoryTenantRooms = new HashSet<DirectoryTenantRoom>();
        DirectoryRoomLocationDirectionLinks = new HashSet<DirectoryRoomLocationDirection>();
    }

    public string RoomNumber { get; set; }

    public long? DirectoryBuildingId { get; set; }
    public long? ImageFileId { get; set; }
    public string DescriptionEn { get; set; }
    public string DescriptionFr { get; set; }
    public DirectoryBuilding DirectoryBuilding { get; set; }

    [RelatedEntity(RelationType.Requirement, "ImageFileId", false)]
    public File ImageFile { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public ICollection<DirectoryRoomFloorPoint> DirectoryRoomFloorPoints { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false)]
    public DirectoryEntry DirectoryEntry { get; set; }

    [RelatedEntity(RelationType.Requirement, "DirectoryBuildingId", false)]
    public DirectoryBuilding DirectoryEntryBuilding { get; set; }

    [RelatedEntityList(RelationType.Child, "Id", false)]
    public ICollection<DirectoryRoomLocationDirection> DirectoryRoomLocationDirectionLinks { get; set; }

    public ICollection<DirectoryTenantRoom> DirectoryTenantRooms { get; set; }

    // ConfigureAwait(false) used because this runs within a library context
    // where SynchronizationContext is not required.
    public override async Task BeforeTrackAsync(IxraNix context,
        List<IDataBaseEntity<IxraNix>> changes)
    {
        // Load existing DB state to reconcile child entities
        var dbItem = await context.DirectoryRooms
            .Include(t => t.DirectoryRoomFloorPoints)
            .FirstOrDefaultAsync(m => m.Id == Id)
            .ConfigureAwait(false);

        // No stored row with this Id means the room is new.
        if (dbItem != null)
        {
            // Track the child entities that were just marked for deletion
            var trackedDeletedIds = new List<DirectoryRoomFloorPoint>();

            // Links are matched on DirectoryFloorPointsId, not on their own Id. Example: stored
            // {1, 2, 3} and incoming {2, 4} deletes 1 and 3, creates 4 and detaches 2. An empty
            // incoming set deletes every stored link.
            foreach (var db in dbItem.DirectoryRoomFloorPoints
                         .Where(db => !DirectoryRoomFloorPoints
                             .Any(l => l.DirectoryFloorPointsId == db.DirectoryFloorPointsId)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                trackedDeletedIds.Add(db);
            }

            // Mark parent as updated so it gets flushed back to DB
            EntityState = EntityState.Modified;
            // The changes list receives deletions first, then the room, then new links.
            changes.Add(this);

            foreach (var point in DirectoryRoomFloorPoints.ToList())
            {
                if (!dbItem.DirectoryRoomFloorPoints.Any(db => db.DirectoryFloorPointsId == point.DirectoryFloorPointsId))
                {
                    // New child (no matching record in DB) - create it
                    point.EntityState = EntityState.Added;
                    changes.Add(point);
                }
                else if (!trackedDeletedIds.Contains(point) && point.EntityState != EntityState.Deleted)
                {
                    // Detach child from change tracking to prevent unintended
                    // EF Core side effects when no explicit state is set
                    context.Entry(point).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
        }
        else
        {
            // New record - mark self and all children for creation
            EntityState = EntityState.Added;
            changes.Add(this);

            // Every child is created whatever state it already had. An empty set leaves only the
            // room in changes.
            foreach (var point in DirectoryRoomFloorPoints)
            {
                point.EntityState = EntityState.Added;
                changes.Add(point);
            }
        }
    }
}
