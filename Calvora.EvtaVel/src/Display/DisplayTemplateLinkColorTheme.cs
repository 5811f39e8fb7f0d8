/*
 * Join entity that attaches one colour theme to one display template link.
 */
using Calvora.Common;
using Calvora.EvtaVel.Template;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayTemplateLinkColorTheme : LinkBaseEntity
    {
        public long DisplayTemplateLinkId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(DisplayTemplateLinkId))]
        public DisplayTemplateLink DisplayTemplateLink { get; set; }

        public long ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ColorThemeId))]
        public ColorTheme ColorTheme { get; set; }

        /// <summary>
        /// The identifier combines both ids, so link 12 with theme 5 gives "12_5". The pair, not a
        /// single id, identifies the row.
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{this.DisplayTemplateLinkId}_{this.ColorThemeId}";
        }
    }
}
