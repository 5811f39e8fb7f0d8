using Calvora.Common;
using Calvora.Common.Fonts;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Relation table between MessageItem and FontFamily.
    /// It's necessary to check if some font is used before deleting resource.
    /// </summary>
    public class MessageItemFontFamily : LinkBaseEntity
    {
        /// <summary>
        /// Gets the message item identifier.
        /// </summary>
        /// <value>
        /// The message item identifier.
        /// </value>
        public long MessageItemId { get; set; }

        /// <summary>
        /// Gets the font family identifier.
        /// </summary>
        /// <value>
        /// The font family identifier.
        /// </value>
        public long FontFamilyId { get; set; }

        /// <summary>
        /// Navigational property to the associated MessageItem.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(MessageItemId))]
        public MessageItem MessageItem { get; set; }

        /// <summary>
        /// Navigational property to the associated FontFamily.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
        public FontFamily FontFamily { get; set; }

        /// <inheritdoc/>
        public override object GetIdentifier()
        {
            // Identity is the item-font pair, so linking the same font to an item twice produces
            // the same key. Item 5 with font 3 gives "5_3", and the underscore keeps 5/31 and 53/1
            // apart.
            return $"{MessageItemId}_{FontFamilyId}";
        }
    }
}
