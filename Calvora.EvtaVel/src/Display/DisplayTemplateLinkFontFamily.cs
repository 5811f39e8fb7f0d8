/*
 * Join entity that attaches one font family to one display template link.
 */
using Calvora.Common;
using Calvora.Common.Fonts;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayTemplateLinkFontFamily : LinkBaseEntity
    {
        public long DisplayTemplateLinkId { get; set; }

        public long FontFamilyId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(DisplayTemplateLinkId))]
        public DisplayTemplateLink DisplayTemplateLink { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
        public FontFamily FontFamily { get; set; }

        /// <summary>
        /// The identifier combines both ids, so link 12 with font family 3 gives "12_3". The pair,
        /// not a single id, identifies the row.
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{this.DisplayTemplateLinkId}_{this.FontFamilyId}";
        }
    }
}
