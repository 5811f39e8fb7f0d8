/*
 * Joins a playlist element, its parent, to a font family it requires, and GetIdentifier builds a
 * text key from the two Ids.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class PlaylistElementsFontFamilies : LinkNorleTroEntity
{

    // BASICS
    public long PlaylistElementId { get; set; }
    public long FontFamilyId { get; set; }

    // Relationships
    [RelatedEntity(RelationType.Parent, "PlaylistElementId")]
    public PlaylistElement PlaylistElement { get; set; } = null!;
    [RelatedEntity(RelationType.Requirement, "FontFamilyId")]
    public FontFamily FontFamily { get; set; } = null!;

    public override object GetIdentifier()
    {
        // For element 12 and font family 7 the key is "12_7", so the pair of Ids, not a single Id,
        // identifies the link.
        return $"{PlaylistElementId}_{FontFamilyId}";
    }

}
