/*
 * Links a transport message collection to a display group collection, identified by the pair of
 * their keys; only the collection navigation carries a Requirement relation attribute.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class TransportMessageCollectionDisplayGroupCollection : LinkNorleTroEntity
    {
        public long TransportMessageCollectionId { get; set; }
        public long TransportMessageDisplayGroupCollectionId { get; set; }

        public virtual TransportMessageDisplayGroupCollection TransportMessageDisplayGroupCollection { get; set; } = null!;

        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
        public virtual TransportMessageCollection TransportMessageCollection { get; set; } = null!;

        public override object GetIdentifier()
        {
            // Collection 5 with display group collection 8 yields "5_8".
            return $"{TransportMessageCollectionId}_{TransportMessageDisplayGroupCollectionId}";
        }
    }
}
