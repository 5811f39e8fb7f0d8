/*
 * Links a display group collection to a data provider; only the collection side carries a
 * Requirement relation attribute.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class TransportMessageDisplayGroupCollectionDataProvider : LinkNorleTroEntity
    {
        public long TransportMessageDisplayGroupCollectionId { get; set; }
        public long DataProviderId { get; set; }

        public virtual DataProvider DataProvider { get; set; } = null!;

        [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupCollectionId")]
        public virtual TransportMessageDisplayGroupCollection TransportMessageDisplayGroupCollection { get; set; } = null!;

        public override object GetIdentifier()
        {
            // The identifier joins both keys as text: collection 8 with provider 12 gives "8_12".
            return $"{TransportMessageDisplayGroupCollectionId}_{DataProviderId}";
        }
    }
}
