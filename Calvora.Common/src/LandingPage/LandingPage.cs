/*
 * Entity for a user's named landing page and its parameters. Name is required and may be at most
 * 255 characters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.Common.LandingPage
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly, MappingRestriction.NoRestriction)]
    public class LandingPage : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Name { get; set; }
        public long UserId { get; set; }
        /// <summary>
        /// A Child relation keyed on Id. Unlike Members in FontFamily, this list is not
        /// initialized, so it stays null until it is set.
        /// </summary>
        [RelatedEntityList(RelationType.Child, "Id", false)]
        public List<LandingPageParameter> LandingPageParameters { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(UserId), false)]
        [IgnoreDataMember]
        public EvvavioUser User { get; set; }

    }
}
