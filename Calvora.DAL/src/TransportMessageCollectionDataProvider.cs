/*
 * Links a transport message collection to a data provider; both navigations carry Requirement
 * relation attributes on their key columns, and the identifier joins the two keys.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class TransportMessageCollectionDataProvider: LinkNorleTroEntity
    {
        public long TransportMessageCollectionId { get; set; }
        public long DataProviderId { get; set; }

        [RelatedEntity(RelationType.Requirement, "DataProviderId")]
        public virtual DataProvider DataProvider { get; set; } = null!;

        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
        public virtual TransportMessageCollection TransportMessageCollection { get; set; } = null!;

        public override object GetIdentifier()
        {
            // The composite key is returned as text: collection 5 with provider 12 gives "5_12".
            return $"{TransportMessageCollectionId}_{DataProviderId}";
        }
    }
}
