/*
 * Attaches a preview template to a transport message collection, one row per collection and
 * template.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class TransportMessageCollectionPreviewTemplate: LinkNorleTroEntity
    {
        public long TransportMessageCollectionId { get; set; }
        public long TemplateId { get; set; }

        /// <summary>
        /// Carries no relation attribute, unlike the collection navigation below.
        /// </summary>
        public virtual Template Template { get; set; }

        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
        public virtual TransportMessageCollection TransportMessageCollection { get; set; } = null!;

        public override object GetIdentifier()
        {
            // Collection 5 with template 3 gives "5_3".
            return $"{TransportMessageCollectionId}_{TemplateId}";
        }
    }
}
