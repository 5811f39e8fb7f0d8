/*
 * Persisted entity for one configured data provider: its name, owning data group, provider Guid
 * and child lists of configuration values and transport message collection links.
 * GetDataProviderTypeByGuid matches the Guid against DataProviderDefinitionAttribute.Guid on
 * provider classes to find the provider type, and from that type come its clip and component
 * types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents a data provider configuration.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public partial class DataProviderConfiguration : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// Foreign key for the DataGroup relation declared below.
        /// </summary>
        public long DataGroupId { get; set; }
        [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
        [StringLength(255)]
        public string? Name { get; set; }
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        /// <summary>
        /// Clip and component type lists are cached in static dictionaries keyed by this value, so
        /// changing it on an existing instance leaves the lists cached under the old Guid in place.
        /// </summary>
        public Guid Guid { get; set; }
        public bool UseTransportProperties { get; set; }

        /// <summary>
        /// Represents the data provider's configuration values.
        /// </summary>
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DataProviderConfigurationValue>? ConfigurationValues { get; set; } = new List<DataProviderConfigurationValue>();

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DataProviderConfigurationTransportMessageCollection>? TransportMessageCollections { get; set; } = new List<DataProviderConfigurationTransportMessageCollection>();

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DataProviderConfigurationTransportMessageDisplayGroupCollection>? TransportMessageDisplayGroupCollections { get; set; } = new List<DataProviderConfigurationTransportMessageDisplayGroupCollection>();

        [RelatedEntity(RelationType.Requirement, "DataGroupId")]
        public DataGroup? DataGroup { get; set; }
    }
}
