using Calvora.Common;

namespace Calvora.DAL.Entities;

public class PlaylistTag : NorleTroEntity
{

    // BASICS
    public long TagId { get; set; }
    /// <summary>
    /// Each row pairs one Tag and one Playlist through TagId and PlaylistId.
    /// </summary>
    [RelatedEntity(RelationType.ManyToOne, "TagId")]
    public Tag Tag { get; set; } = null!;
    public long PlaylistId { get; set; }

    // Relationships
    [RelatedEntity(RelationType.OneToMany, "PlaylistId")]
    public Playlist Playlist { get; set; } = null!;
}
