/*
 * Entity for a font style entry with a required value and name, each at most 255 characters.
 * FontFamilyMember.StyleName leaves out a Name of exactly "Normal".
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.Common.Fonts
{
    [CopyRestrictions(CopyRestriction.ExportOnly, MappingRestriction.NoRestriction)]
    public class FontStyle : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Value { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Name { get; set; }
    }
}
