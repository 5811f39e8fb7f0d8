/*
 * Links a message item to a font family, with the pair of ids forming its identity.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class MessageItemFontFamilies : LinkNorleTroEntity
{
    public long MessageItemId { get; set; }
    public long FontFamilyId { get; set; }
    [RelatedEntity(RelationType.Requirement, nameof(MessageItemId))]
    public MessageItem MessageItem { get; set; }
    [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
    public FontFamily FontFamily { get; set; }

    /// <summary>
    /// For example, item 7 with font family 3 yields "7_3".
    /// </summary>
    public override object GetIdentifier() => $"{MessageItemId}_{FontFamilyId}";
}
