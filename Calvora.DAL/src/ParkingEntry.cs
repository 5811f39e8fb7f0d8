/*
 * Records one reading of a parking's total places, available places and status at Timestamp,
 * optionally tied to a parking user. CreationDate is kept separately as a DateTimeOffset marked
 * with the CreationDate attribute.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class ParkingEntry : NorleTroEntity
{
    public long ParkingId { get; set; }

    public int TotalPlaces { get; set; }

    public int AvailablePlaces { get; set; }

    public byte Status { get; set; }

    public long? ParkingUserId { get; set; }

    public DateTime Timestamp { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
    public Parking? Parking { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ParkingUserId))]
    public ParkingUser? ParkingUser { get; set; }
}
