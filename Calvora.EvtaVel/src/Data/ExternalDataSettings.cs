/*
 * Holds the configuration of one external data feed tied to a clip and a component: its source,
 * fallback file, request options, parsing and matcher choices. GetUniqueIdentifier folds the
 * content-bearing settings into one underscore-joined key, and adds an Excel data source id and
 * parking thresholds when present.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data;

[CopyRestrictions(CopyRestriction.ExplicitOnly, MappingRestriction.Never)]
public class ExternalDataSettings : BaseEntity
{
	#region Properties
	public long ExternalDataClipId { get; set; }
	[IgnoreDataMember]
	[RelatedEntity(RelationType.Parent, nameof(ExternalDataClipId))]
	public ExternalDataClip ExternalDataClip { get; set; }
	public long ExternalDataComponentId { get; set; }
	[IgnoreDataMember]
	[RelatedEntity(RelationType.Parent, nameof(ExternalDataComponentId))]
	public ExternalDataComponent ExternalDataComponent { get; set; }
	[Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField))]
	public ExternalDataTypes DataType { get; set; }
	[StringLength(120)]
	[Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField))]
	public string ModelDsName { get; set; }
	[FileId]
	public long? LinkedFileId { get; set; }
	[IgnoreDataMember]
	[RelatedEntity(RelationType.Requirement, nameof(LinkedFileId))]
	public File LinkedFile { get; set; }
	public DataNotAvailableHandlingOption NAOption { get; set; }
	[FileId]
	public long? DataNafileId { get; set; }
	[IgnoreDataMember]
	[RelatedEntity(RelationType.Requirement, nameof(DataNafileId))]
	public File DataNafile { get; set; }
	public int RefreshRate { get; set; }
	[StringLength(500)]
	public string RequestHeaders { get; set; }
	/// <summary>
	/// Byte fits the validated 5 to 120 range; new instances default to 30.
	/// </summary>
	[Range(5, 120)]
	public byte RequestTimeout { get; set; } = 30;
	[StringLength(500)]
	public string Url { get; set; }
	public int? CustomI1 { get; set; }
	[StringLength(200)]
	public string CustomS1 { get; set; }
	[StringLength(200)]
	public string CustomS2 { get; set; }
	public DataEmptyListHandlingOption EmptyListHandling { get; set; }
	public string RelatedUriMatcher { get; set; }
	public string RelatedUriMatcherParameter { get; set; }
	public string DataProcessor { get; set; }
	public string DataProcessorParameter { get; set; }
	public bool HasHeaders { get; set; }
	[StringLength(1)]
	public string Delimiter { get; set; }
	/// <summary>
	/// Component relation keyed by this entity's own Id rather than a separate foreign key.
	/// </summary>
	[RelatedEntity(RelationType.Component, "Id")]
	public ExternalDataClipParkingSettings ExternalDataClipParkingSettings { get; set; }
	#endregion


	#region Methods
	/// <summary>
	/// Null members print as empty text, so null and empty strings give the same key. Ids,
	/// ModelDsName, RefreshRate, RequestTimeout, HasHeaders and Delimiter are left out, so settings
	/// that differ only in those share one key. The link argument matters only for Excel sources.
	/// </summary>
	public string GetUniqueIdentifier(TemplateDataSourceLink templateDataSourceLink = null) 
	{
		// Url is followed by two underscores and every other pair of members by one; enums print
		// by name.
		var id = $"{DataType}_{LinkedFileId}_{NAOption}_{DataNafileId}_{RequestHeaders}_{Url}__{(CustomI1 == null ? "" : CustomI1.ToString())}_{CustomS1}_{CustomS2}_{EmptyListHandling}_{RelatedUriMatcher}_{RelatedUriMatcherParameter}_{DataProcessor}_{DataProcessorParameter}";
		if (templateDataSourceLink?.DataSource is TemplateExcelDataSource) 
		{
			// Distinguishes one Excel data source from another when everything else matches.
			id += $"_{(templateDataSourceLink.DataSource as TemplateExcelDataSource).Id}";
		}
		
		if (ExternalDataClipParkingSettings != null) 
        {
			// Status filters are joined in list order, so the same statuses in another order give
			// a different key.
			id += $"_{ExternalDataClipParkingSettings.MinimumAvailablePlaces}_{ExternalDataClipParkingSettings.MinimumAvailablePlacesPercent}_{string.Join("_", ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.Select(s => s.Status))}";
        }
		return id;
	}
	#endregion
}
