/*
 * Links one transport message collection to another that serves as its library; both keys
 * reference the same entity type, so the two TransportMessageCollection navigations are told apart
 * by their key names.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class TransportMessageCollectionLibrary : LinkNorleTroEntity
    {
        public long TransportMessageCollectionId { get; set; }
        public long TransportMessageCollectionLibraryId { get; set; }

        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
        public virtual TransportMessageCollection TransportMessageCollection { get; set; } = null!;

        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionLibraryId")]
        public virtual TransportMessageCollection TransportMessageCollectionLibraryNavigation { get; set; } = null!;

        public override object GetIdentifier()
        {
            // Order matters here: collection 5 using library 9 gives "5_9", not "9_5".
            return $"{TransportMessageCollectionId}_{TransportMessageCollectionLibraryId}";
        }
    }
}
