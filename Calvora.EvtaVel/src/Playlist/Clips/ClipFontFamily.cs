/*
 * Link entity that joins a clip to a font family by their two ids, with both references kept out
 * of serialization.
 */
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.Common.Fonts;

namespace Calvora.EvtaVel.Playlist.Clips;

public class ClipFontFamily : LinkBaseEntity
{
    public long ClipId { get; set; }

    public long FontFamilyId { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "ClipId")]
    public Clip Clip { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "FontFamilyId")]
    public FontFamily FontFamily { get; set; }

    /// <summary>
    /// Composite key from both ids; for example, clip 12 and font family 5 give "12_5".
    /// </summary>
    public override object GetIdentifier()
    {
        return $"{ClipId}_{FontFamilyId}";
    }
}
