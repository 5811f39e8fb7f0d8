/*
 * Describes a data source that templates can use: inline XML, a URL or a stored file as input, its
 * XSD and JSON schemas, several byte-coded options, and the URLs for reading and saving. It owns
 * the links that connect it to templates, plus optional Excel or CSV settings that are keyed on
 * its Id.
 */
using System;
using System.Collections.Generic;
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateDatasource' table object
    /// </summary>	
    
    public class TemplateDatasource : NorleTroEntity, INorleTroEntityWithDates
    {

        /// <summary>
        /// The links set starts empty, so a new source can take links without a null check.
        /// </summary>
        public TemplateDatasource()
        {


            this.TemplateDatasourceLinks = new HashSet<TemplateDatasourceLink>();
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Column(TypeName = "int") maps this long to an int column, so only ids up to
        /// 2,147,483,647 fit.
        /// </summary>
        [Column(TypeName = "int")]
        public long? GroupAccountId { get; set; }

		

        public string SourceXml { get; set; }

		

        public string SourceUrl { get; set; }

		

        public string DatasourceXsd { get; set; }

		

        public string JsonSchema { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
		
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// These option fields are raw bytes with no enum attached here; the nullable ones can also
        /// be absent.
        /// </summary>
        public byte? SourceType { get; set; }

        public byte? ExternalDataType { get; set; }

        public byte? IsDefault { get; set; }

        public byte? DataType { get; set; }

        public byte ProviderType { get; set; }

        [StringLength(1000)]
        public string GetUrl { get; set; }

        [StringLength(1000)]
        public string SaveUrl { get; set; }

        public byte EmptyListHandling { get; set; }

        public long? SourceFileId { get; set; }

        [RelatedEntity(RelationType.Requirement, "SourceFileId")]
        public File SourceFile { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "GroupAccountId")]
        public GroupAccount GroupAccount { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<TemplateDatasourceLink> TemplateDatasourceLinks { get; set; }

        [RelatedEntity(RelationType.Requirement)]
        public TemplateExcelDataSourceSpecs TemplateExcelDataSourceSpecs { get; set; }

        [RelatedEntity(RelationType.Requirement)]
        public TemplateCsvDataSourceSpecs TemplateCsvDataSourceSpecs  { get; set; }
    }
}
