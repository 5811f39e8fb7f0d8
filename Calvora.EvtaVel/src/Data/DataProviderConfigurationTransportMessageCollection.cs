/*
 * Link entity that joins a data provider configuration to a transport message collection by their
 * two ids. Both navigation properties are left out of data-contract serialization.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Transport;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data
{
    public class DataProviderConfigurationTransportMessageCollection : LinkBaseEntity
    {
        public long DataProviderId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "DataProviderId")]
        public DataProviderConfiguration? DataProvider { get; set; }

        public long TransportMessageCollectionId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
        public TransportMessageCollection? TransportMessageCollection { get; set; }

        public override object GetIdentifier()
        {
            // The composite identifier joins both ids, e.g. provider 12 and collection 7 give
            // "12_7".
            return $"{DataProviderId}_{TransportMessageCollectionId}";
        }
    }
}
