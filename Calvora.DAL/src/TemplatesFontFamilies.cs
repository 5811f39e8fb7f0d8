/*
 * Links a template to a font family, with the template as parent and the font family as a
 * requirement.
 */
using Calvora.Common;
using System.Diagnostics.CodeAnalysis;

namespace Calvora.DAL.Entities
{
    public class TemplatesFontFamilies : LinkNorleTroEntity
    {
        public long TemplateId { get; set; }
        public long FontFamilyId { get; set; }
        [RelatedEntity(RelationType.Parent, nameof(TemplateId))]
        public Template Template { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
        public FontFamily FontFamily { get; set; }
        
        /// <summary>
        /// Combines both keys into one identifier; template 7 with font family 12 yields "7_12".
        /// </summary>
        [return: NotNull]
        public override object GetIdentifier() => $"{TemplateId}_{FontFamilyId}";
    }
}
