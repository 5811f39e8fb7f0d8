/*
 * Defines a point on a directory floor, with X/Y position, bilingual descriptions, byte-valued
 * type fields and its links to other points, and prepares it for saving. BeforeTrackAsync reads
 * the stored copy of the point, then compares its outgoing link collection against it to decide
 * which links are added, updated or deleted. Each entity it marks goes into the shared changes
 * list. A point with no stored row is marked Added together with all of its links.
 */
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace Calvora.DAL.Entities;

public class DirectoryFloorPoint : NorleTroEntity
{
    /// <summary>
    /// Start every collection empty so a newly built point can go through BeforeTrackAsync without
    /// null checks on its link collection.
    /// </summary>
    public DirectoryFloorPoint()
    {
        DirectoryLocations = new HashSet<DirectoryLocation>();
        DirectoryRoomFloorPoints = new HashSet<DirectoryRoomFloorPoint>();
        FloorPointLinksFloorPointId1Navigation = new HashSet<DirectoryFloorPointLink>();
        FloorPointLinksFloorPointId2Navigation = new HashSet<DirectoryFloorPointLink>();
    }

    public long DirectoryFloorId { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public byte IsStart { get; set; }
    public byte IsDestination { get; set; }
    public byte IsStairs { get; set; }
    public string DescriptionFr { get; set; }
    public string DescriptionEn { get; set; }
    public long? VenueMapTagId { get; set; }
    public byte PointType { get; set; }
    public byte? PointSubType { get; set; }
    public string DefinitionId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(DirectoryFloorId), false)]
    public DirectoryFloor DirectoryFloor { get; set; }
    public ICollection<DirectoryFloorPointLink> FloorPointLinksFloorPointId1Navigation { get; set; }
    public ICollection<DirectoryFloorPointLink> FloorPointLinksFloorPointId2Navigation { get; set; }
    public ICollection<DirectoryRoomFloorPoint> DirectoryRoomFloorPoints { get; set; }
    public ICollection<DirectoryLocation> DirectoryLocations { get; set; }

    /// <summary>
    /// Only FloorPointLinksFloorPointId1Navigation is reconciled; the second link collection is not
    /// examined. Example: stored links {1,2} and current links {2,3} give link 1 Deleted, link 3
    /// Added and link 2 with its entry set to Modified.
    /// </summary>
    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // AsNoTracking keeps the stored copy and its links detached, so they do not clash with the
        // incoming instances that share their Ids.
        var databaseFloorPoint = await context.DirectoryFloorPoints
            .AsNoTracking()
            .Include(p => p.FloorPointLinksFloorPointId1Navigation)
            .FirstOrDefaultAsync(p => p.Id == Id).ConfigureAwait(false);

        if (databaseFloorPoint != null)
        {
            var updateList = new List<DirectoryFloorPointLink>();
            // Any stored link whose Id is absent from the current collection was removed by the
            // caller, so it is queued for deletion.
            foreach (var deleted in databaseFloorPoint.FloorPointLinksFloorPointId1Navigation.Where(db => !FloorPointLinksFloorPointId1Navigation.Any(l => l.Id == db.Id)))
                {
                    deleted.EntityState = EntityState.Deleted;
                    changes.Add(deleted);
                    updateList.Add(deleted);
                }

            EntityState = EntityState.Modified;
            changes.Add(this);

            // ToList iterates over a snapshot, so later changes to the navigation collection
            // cannot break this enumeration.
            foreach (var filter in FloorPointLinksFloorPointId1Navigation.ToList())
            {
                if (!databaseFloorPoint.FloorPointLinksFloorPointId1Navigation.Any(db => db.Id == filter.Id))
                {
                    filter.EntityState = EntityState.Added;
                    changes.Add(filter);
                }
                else if (updateList.Contains(filter) == false && filter.EntityState != EntityState.Deleted)
                {
                    // Links already stored are updated by setting the EF entry state directly
                    // rather than through the changes list.
                    _ = context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }

            }
        }
        else 
        { 
                   // No stored row means the point and each of its links are all new.
                   EntityState = EntityState.Added;
                   changes.Add(this);
                   foreach (var link in FloorPointLinksFloorPointId1Navigation)
                   {
                       link.EntityState = EntityState.Added;
                       changes.Add(link);
                   }
               
        }
    }
}
