/*
 * Entity for a font weight with a required integer value and a required name of at most 255
 * characters. A Name of exactly "Normal" is left out of FontFamilyMember.StyleName.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.Common.Fonts
{
    [CopyRestrictions(CopyRestriction.ExportOnly, MappingRestriction.NoRestriction)]
    public class FontWeight : BaseEntity
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        public int Value { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Name { get; set; }
    }
}
