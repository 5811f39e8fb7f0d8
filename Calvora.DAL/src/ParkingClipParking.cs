/*
 * Links a parking clip to one parking, either by internal ParkingId or by an external id of up to
 * 255 characters. ParkingClip.BeforeTrackAsync matches these rows by ParkingId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

[Table("ParkingClipsParkings")]
public class ParkingClipParking : NorleTroEntity
{
    public long ParkingClipId { get; set; }
    public long? ParkingId { get; set; }
    [StringLength(255)]
    public string? ExternalParkingId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ParkingClipId))]
    public ParkingClip? ParkingClip { get; set; }


    [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
    public Parking? Parking { get; set; }
}
