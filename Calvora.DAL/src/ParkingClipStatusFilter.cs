/*
 * Stores one status value for a parking clip. ParkingClip.BeforeTrackAsync matches these rows by
 * Status rather than by Id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

[Table("ParkingClipsStatusFilters")]
public class ParkingClipStatusFilter : NorleTroEntity
{
    public long ParkingClipId { get; set; }
    public byte Status { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ParkingClipId))]
    public ParkingClip? ParkingClip { get; set;}
}
