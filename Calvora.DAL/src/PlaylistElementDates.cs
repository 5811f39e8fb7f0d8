/*
 * Holds a start date and an optional end date for one playlist element, which it is tied to as
 * parent through PlaylistElementId.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities;

public class PlaylistElementDates : NorleTroEntity
{

    // BASICS
    public long PlaylistElementId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get; set; }

    // Relationships
    [RelatedEntity(RelationType.Parent, "PlaylistElementId")]
    public PlaylistElement PlaylistElement { get; set; } = null!;


}
