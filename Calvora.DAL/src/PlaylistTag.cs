/*
 * Tags a playlist by joining a required Tag to its parent Playlist through their Ids.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class PlaylistTag : NorleTroEntity
{

    // BASICS
    public long TagId { get; set; }
    [RelatedEntity(RelationType.Requirement, "TagId")]
    public Tag Tag { get; set; } = null!;
    public long PlaylistId { get; set; }

    // Relationships
    [RelatedEntity(RelationType.Parent, "PlaylistId")]
    public Playlist Playlist { get; set; } = null!;
}
