/*
 * Link entity joining one ParkingUser to one Parking, identified by both ids together.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class ParkingUserParking : LinkNorleTroEntity
{
    public long ParkingUserId { get; set; }
    public long ParkingId { get;set; }

    [RelatedEntity(RelationType.Parent, "ParkingUserId", false, false)]
    public ParkingUser ParkingUser { get; set; }

    [RelatedEntity(RelationType.Requirement, "ParkingId", false, false)]
    public Parking Parking { get; set; }

    public override object GetIdentifier()
    {
        // User 7 and parking 12 give "7_12".
        return $"{ParkingUserId}_{ParkingId}";
    }
}
