/*
 * Connects one template to one data source through TemplateId and DataSourceId. It stores how the
 * linked data is used, such as the main data node, items per slide and empty-list handling.
 */
using System;
using Calvora.Common;


namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateDatasourceLink' table object
    /// </summary>	
    
    public class TemplateDatasourceLink : NorleTroEntity, INorleTroEntityWithDates
    {

		
        public string MainDataNode { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
		
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Nullable, so a link can leave items per slide unset.
        /// </summary>
        public int? ItemsPerSlide { get; set; }

        public string Requirements { get; set; }

        public string ModelDsName { get; set; }

        public string Iednode { get; set; }

        /// <summary>
        /// Byte flag rather than bool, so null stays distinct from 0.
        /// </summary>
        public byte? IsOptional { get; set; }

        public long DataSourceId { get; set; }

        public byte EmptyListHandling { get; set; }

        public long TemplateId { get; set; }

        [RelatedEntity(RelationType.Requirement, "DataSourceId")]
        public TemplateDatasource DataSource { get; set; }

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public Template Template { get; set; }




    }
}
