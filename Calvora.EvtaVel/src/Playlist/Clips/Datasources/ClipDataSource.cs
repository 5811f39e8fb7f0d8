/*
 * Entity classes describing where a clip's data comes from. ClipDatasource holds the shared
 * fields, length limits and the creation and modification timestamps. ExcelClipDatasource adds an
 * ExcelClipDatasourceSpecs block that names an Excel file and a cell range. The specs refer to the
 * file by FromExcelFileId; the File navigation property is left out of data-member serialization
 * and is linked as a required related entity through that id.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips.Datasources;
using Calvora.EvtaVel.Template;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips.Datasources
{
    public class ClipDatasource : IBaseEntityWithDates
    {
        public int ClipType { get; set; }

        [Key]
        public long Id { get; set; }

        [StringLength(120)]
        public string SourceName { get; set; }

        public int? NumberOfItems { get; set; }

        /// <summary>
        /// MainDataNode is the only required field. Its error message comes from the shared
        /// resource entry instead of a literal, so it follows the resource lookup.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Common.Resources), ErrorMessageResourceName = nameof(Common.Resources.Validation_RequiredField))]
        [StringLength(500)]
        public string MainDataNode { get; set; }

        public bool Optional { get; set; }

        public Calvora.EvtaVel.Template.DataType DataType { get; set; }

        [CreationDate]

        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
    }

    public class ExcelClipDatasource : ClipDatasource
    {
        public ExcelClipDatasourceSpecs ExcelSpecs { get; set; }
    }

    public class ExcelClipDatasourceSpecs
    {
        [FileId]
        public long? FromExcelFileId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FromExcelFileId))]
        public Files.File ExcelFile { get; set; }

        public string ExcelFileName { get; set; }

        public string ExcelRangeName { get; set; }
        public string ExcelRangeSheet { get; set; }
        public string ExcelRangePoint1 { get; set; }
        public string ExcelRangePoint2 { get; set; }

        public bool TransposeData { get; set; }
    }
}
