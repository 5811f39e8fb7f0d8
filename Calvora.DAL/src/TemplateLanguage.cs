/*
 * Links a template to one language code and gives that language version a name.
 */
using Calvora.Common;
using System.Diagnostics.CodeAnalysis;

namespace Calvora.DAL.Entities
{
    public class TemplateLanguage : LinkNorleTroEntity
    {
        public long TemplateId { get; set; }
        public string LanguageCode { get; set; }
        public string Name { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(TemplateId))]
        public Template Template { get; set; }
        
        /// <summary>
        /// Builds the identifier from both keys; template 7 with code "fr" yields "7_fr".
        /// </summary>
        [return: NotNull]
        public override object GetIdentifier() => $"{TemplateId}_{LanguageCode}";
    }
}
