/*
 * Link entity that joins a data provider configuration to a transport message display group
 * collection, keyed by both ids.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Transport;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data
{
    public class DataProviderConfigurationTransportMessageDisplayGroupCollection : LinkBaseEntity
    {
        public long DataProviderId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "DataProviderId")]
        public DataProviderConfiguration? DataProvider { get; set; }

        public long TransportMessageDisplayGroupCollectionId { get; set; }

        /// <summary>
        /// Unlike DataProvider, this navigation has no IgnoreDataMember, so it stays in
        /// data-contract serialization.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupCollectionId")]
        public TransportMessageDisplayGroupCollection? TransportMessageDisplayGroupCollection { get; set; }

        public override object GetIdentifier()
        {
            // Identifier is both ids joined by an underscore, e.g. 12 and 3 give "12_3".
            return $"{DataProviderId}_{TransportMessageDisplayGroupCollectionId}";
        }
    }
}
