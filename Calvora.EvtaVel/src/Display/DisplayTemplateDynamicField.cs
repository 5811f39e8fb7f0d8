/*
 * Dynamic field value that belongs to one display template link, identified by
 * DisplayTemplateLinkId.
 */
using Calvora.Common;
using Calvora.EvtaVel.Template;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayTemplateDynamicField : DynamicFieldValue
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long DisplayTemplateLinkId { get; set; }

        /// <summary>
        /// The loaded link is kept out of serialization, so only its id travels.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(DisplayTemplateLinkId))]
        public DisplayTemplateLink DisplayTemplateLink { get; set; }
    }
}
