/*
 * Describes a named data source owned by an account group. It stores inline source data, a source
 * URL, a source file id, XSD and JSON schema text, get and save URLs, provider, source and data
 * types, a default flag and an empty-list option as plain fields. Timestamps are picked out by
 * attributes, and a Guid is generated when an instance is built.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using NJsonSchema.NewtonsoftJson.Converters;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Template
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    [KnownType(typeof(TemplateExcelDataSource))]
    public class TemplateDataSource : BaseEntity, IBaseEntityWithDates
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(120)]
        public string Name { get; set; }
        
        public long AccountGroupId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "AccountGroupId")]
        public AccountGroup AccountGroup { get; set; }

        public string SourceData { get; set; }
        public string SourceUrl { get; set; }
        public string DatasourceXsd { get; set; }
        public string JsonSchema { get; set; }
        /// <summary>
        /// New data sources use the Standard provider unless another one is set.
        /// </summary>
        public DatasourceProviderType ProviderType { get; set; } = DatasourceProviderType.Standard;

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public ExternalDataSourceEntryType SourceType { get; set; }
        public ExternalDataTypes ExternalDataType { get; set; }

        public bool IsDefault { get; set; }
        public DataType? DataType { get; set; }

        [StringLength(1000)]
        public string GetUrl { get; set; }

        [StringLength(1000)]
        public string SaveUrl { get; set; }

        public DataEmptyListHandlingOption EmptyListHandling { get; set; }

        [FileId]
        public long SourceFileId { get; set; }
        
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "SourceFileId")]
        public File SourceFile { get; set; }
        
        public System.Guid Guid { get; set; } = System.Guid.NewGuid();
    }
}
