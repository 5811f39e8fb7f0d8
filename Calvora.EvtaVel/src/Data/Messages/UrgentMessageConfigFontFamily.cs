using Calvora.Common;
using Calvora.Common.Fonts;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Relation table between UrgentMessageConfig and FontFamily.
    /// It's necessary to check if some font is used before deleting resource.
    /// </summary>
    public class UrgentMessageConfigFontFamily : LinkBaseEntity
    {
        /// <summary>
        /// Gets the urgent message configuration identifier.
        /// </summary>
        /// <value>
        /// The urgent message configuration identifier.
        /// </value>
        public long UrgentMessageConfigId { get; set; }

        /// <summary>
        /// Gets the font family identifier.
        /// </summary>
        /// <value>
        /// The font family identifier.
        /// </value>
        public long FontFamilyId { get; set; }

        /// <summary>
        /// Navigational property to the associated UrgentMessageConfig.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(UrgentMessageConfigId))]
        public UrgentMessageConfig UrgentMessageConfig { get; set; }

        /// <summary>
        /// Navigational property to the associated FontFamily.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
        public FontFamily FontFamily { get; set; }

        /// <inheritdoc/>
        public override object GetIdentifier()
        {
            // Identity is the configuration-font pair rather than an id of its own. Configuration
            // 8 with font 2 gives "8_2", and the underscore keeps 8/21 and 82/1 apart.
            return $"{UrgentMessageConfigId}_{FontFamilyId}";
        }
    }
}
