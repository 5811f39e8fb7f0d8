/*
 * Records one language code and a short Order value for a playlist element, which it is tied to as
 * parent through PlaylistElementId.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class PlaylistElementLanguage : NorleTroEntity
{

    // BASICS
    public long PlaylistElementId { get; set; }
    public string LanguageCode { get; set; } = null!;
    public short Order { get; set; }

    // Relationships
    [RelatedEntity(RelationType.Parent, "PlaylistElementId")]
    public PlaylistElement PlaylistElement { get; set; } = null!;


}
