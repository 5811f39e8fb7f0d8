/*
 * Links a template to one data source. It records the main data node to use, an optional number of
 * items per slide, requirement text, a model data source name, a reference node, whether the link
 * is optional, and how empty lists are handled.
 */
using Calvora.Common;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.Template
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class TemplateDataSourceLink : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// JkNodes to use as a reference
        /// </summary>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(500)]
        public string MainDataNode { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public int? ItemsPerSlide { get; set; }

        [StringLength(500)]
        public string Requirements { get; set; }

        [StringLength(120)]
        public string ModelDsName { get; set; }

        /// <summary>
        /// Reference node in the satellite data
        /// </summary>
        [StringLength(50)]
        public string Iednode { get; set; }

        public bool IsOptional { get; set; }

        /// <summary>
        /// DataSourceId and TemplateId are the keys named by the two Requirement relations below.
        /// The navigation objects are left out of data-contract serialization, so a serialized link
        /// refers to both only by id.
        /// </summary>
        public long DataSourceId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "DataSourceId")]
        public TemplateDataSource DataSource { get; set; }

        public long TemplateId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public TemplateDefinition Template { get; set; }

        public DataEmptyListHandlingOption EmptyListHandling { get; set; }
    }
}
