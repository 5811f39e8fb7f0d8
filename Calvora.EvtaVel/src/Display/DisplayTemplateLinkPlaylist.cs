/*
 * Assigns a playlist to one template component inside a display template link, so each component
 * of a linked template can play its own playlist. The three ids are the relation keys, and the
 * matching navigation properties hold the loaded entities.
 */
using Calvora.Common;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Template;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayTemplateLinkPlaylist : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// Marked required and validated with the shared Validation_RequiredField message resource.
        /// </summary>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long TemplateComponentId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(TemplateComponentId))]
        public TemplateComponent TemplateComponent { get; set; }

        /// <summary>
        /// Obsolete alias that returns TemplateComponentId unchanged.
        /// </summary>
        [Obsolete]
        public long ZoneId => TemplateComponentId;

        public long DisplayLinkId { get; set; }

        /// <summary>
        /// The navigation properties are excluded from serialization, so only the ids and dates are
        /// sent.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(DisplayLinkId))]
        public DisplayTemplateLink DisplayLink { get; set; }

        public long PlaylistId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(PlaylistId))]
        public PlaylistDefinition Playlist { get; set; }


        [CreationDate]
        public System.DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public System.DateTimeOffset LastUpdate { get; set; }
    }
}
