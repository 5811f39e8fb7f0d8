/*
 * Entity for one font of a family. It references a font file and style, weight and stretch entries
 * by id, and builds its display name from those entries.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Runtime.Serialization;

namespace Calvora.Common.Fonts
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly, MappingRestriction.NoRestriction)]
    public class FontFamilyMember : BaseEntity
    {
        public long FontFileId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FontFileId), false)]
        public FontFile FontFile { get; set; }

        [StringLength(255)]
        public string FontFamilyName { get; set; }

        public long FontStyleId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FontStyleId), false)]
        public FontStyle FontStyle { get; set; }

        public long FontWeightId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FontWeightId), false)]
        public FontWeight FontWeight { get; set; }

        public long FontStretchId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FontStretchId), false)]
        public FontStretch FontStretch { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]

        public long FontFamilyId { get; set; }
        /// <summary>
        /// Parent relation to the owning family, keyed on FontFamilyId.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(FontFamilyId), false)]
        public FontFamily FontFamily { get; set; }


        /// <summary>
        /// Joins the family name and the style name with one space, and returns an empty string
        /// when FontFamilyName is null. Example: family "Roboto" with weight "Bold" gives "Roboto
        /// Bold", and with every entry "Normal" it gives just "Roboto".
        /// </summary>
        public string Name
        {
            get
            {
                return FontFamilyName == null ? string.Empty : FontFamilyName + (!string.IsNullOrEmpty(StyleName) ? " " + StyleName : "");
            }
        }
        /// <summary>
        /// Appends the weight, style and stretch names in that order, each after a space. It skips
        /// any entry that is missing or named exactly "Normal", then trims the leading space.
        /// Example: weight "Bold", style "Italic" and stretch "Normal" give "Bold Italic".
        /// </summary>
        public string StyleName
        {
            get
            {
                string text = "";
                if (FontWeight != null && FontWeight.Name != "Normal")
                {
                    text = text + " " + FontWeight.Name;
                }
                if (FontStyle != null && FontStyle.Name != "Normal")
                {
                    text = text + " " + FontStyle.Name;
                }
                if (FontStretch != null && FontStretch.Name != "Normal")
                {
                    text = text + " " + FontStretch.Name;
                }
                return text.TrimStart(Array.Empty<char>());
            }
        }
    }
}
