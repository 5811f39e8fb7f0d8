/*
 * Entity for a named font family that belongs to an account group and holds its member fonts. Name
 * and AccountGroupId are required, and Name may be at most 255 characters.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.Common.Fonts
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly, MappingRestriction.NoRestriction)]
    public class FontFamily : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Name { get; set; }
        public bool Inheritable { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        public long AccountGroupId { get; set; }

        /// <summary>
        /// This ParentContainer relation on AccountGroupId is the relation that
        /// BaseEntity.GetParent resolves to.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.ParentContainer, nameof(AccountGroupId), false)]
        public AccountGroup AccountGroup { get; set; }
        /// <summary>
        /// A Component relation keyed on Id. The list starts empty rather than null, so a new
        /// family can be enumerated right away.
        /// </summary>
        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<FontFamilyMember> Members { get; set; } = new List<FontFamilyMember>();
    }

}
