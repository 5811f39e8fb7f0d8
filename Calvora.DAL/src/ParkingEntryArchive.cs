/*
 * Holds the same scalar columns as ParkingEntry but has no Parking or ParkingUser navigation
 * properties, so its rows carry only the raw ids.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class ParkingEntryArchive : NorleTroEntity
{
    public long ParkingId { get; set; }

    public int TotalPlaces { get; set; }

    public int AvailablePlaces { get; set; }

    public byte Status { get; set; }

    public long? ParkingUserId { get; set; }

    public DateTime Timestamp { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }
}
