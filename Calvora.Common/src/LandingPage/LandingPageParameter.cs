/*
 * Entity for one name-value parameter of a landing page, linked to the page by LandingPageId
 * through a Parent relation. Name and Value are required, and Name may be at most 255 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.Common.LandingPage
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly, MappingRestriction.NoRestriction)]
    public class LandingPageParameter : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Name { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        public string Value { get; set; }
        public long LandingPageId { get; set; }
        
        [RelatedEntity(RelationType.Parent, nameof(LandingPageId), false)]
        [IgnoreDataMember]
        public LandingPage LandingPage { get; set; }
    }
}
