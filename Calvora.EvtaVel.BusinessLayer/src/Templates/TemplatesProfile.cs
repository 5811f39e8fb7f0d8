/*
 * Registers AutoMapper maps between the database entities (alias Dal) and the template domain
 * model (alias Tpl): template definitions, input fields with their select values, color themes
 * with their entries, files, languages, font families, components, and data sources with Excel and
 * CSV variants. Most types are mapped in both directions. The maps turn stored byte and int codes
 * into enums and back, turn nullable foreign keys into 0 and back, and rename members whose names
 * differ between the layers. Every map turns on PreserveReferences, so a source object reached
 * twice in one graph maps to a single destination instance. The static helpers at the end supply
 * member options that the template and data source maps pass by name.
 */
using System;
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Transitions;
using Dal = Calvora.DAL.Entities;
using Tpl = Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Templates;

public partial class TemplatesProfile : Profile
{
	/// <summary>
	/// All maps are registered in this constructor, so they exist as soon as the profile is added
	/// to a mapper configuration; nothing here runs per mapping call.
	/// </summary>
	public TemplatesProfile()
	{
		// Entity to definition. The Type, SubType and input-field code casts keep the stored
		// number without range checks, so a stored 7 becomes (TemplateTypes)7 even if no member
		// has that value. A null DataGroupId, ParentTemplateId or IntroDuration becomes 0. The
		// DataGroup and ParentTemplateDefinition navigations are ignored, so only their ids carry
		// over. LanguagesCodes is ignored, and Languages is filled from TemplateLanguages instead.
		CreateMap<Dal.Template, Tpl.TemplateDefinition>()
			.PreserveReferences()
			.ForMember(dest => dest.Type, opts => opts.MapFrom(src => (Tpl.TemplateTypes)src.Type))
			.ForMember(dest => dest.SubType, opts => opts.MapFrom(src => (PlaylistClipSubType)src.SubType))
			.ForMember(dest => dest.DataGroup, opts => opts.Ignore())
			.ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId ?? 0L))
			.ForMember(dest => dest.ParentTemplateDefinitionId, opts => opts.MapFrom(src => src.ParentTemplateId ?? 0L))
			.ForMember(dest => dest.Files, opts => opts.MapFrom(src => src.TemplateFiles))
			.ForMember(dest => dest.ColorThemes, opts => opts.MapFrom(src => src.TemplateColorThemes))
			.ForMember(dest => dest.DataSources, opts => opts.MapFrom(src => src.TemplateDatasourceLinks))
			.ForMember(dest => dest.IntroTransitionType, ConfigureIntroTransitionType)
			.ForMember(dest => dest.IntroTransitionLength, ConfigureIntroTransitionLength)
			.ForMember(dest => dest.IntroDuration, opts => opts.MapFrom(src => src.IntroDuration ?? 0))
			.ForMember(dest => dest.Fields, opts => opts.MapFrom(src => src.TemplateInputFields))
			.ForMember(dest => dest.TemplateFontFamilies, opts => opts.MapFrom(src => src.TemplatesFontFamilies))
			.ForMember(dest => dest.Components, opts => opts.MapFrom(src => src.TemplateComponents))
			.ForMember(dest => dest.ParentTemplateDefinition, opts => opts.Ignore())
			.ForMember(dest => dest.LanguagesCodes, opts => opts.Ignore())
			.ForMember(dest => dest.Languages, opts => opts.MapFrom(src => src.TemplateLanguages));

		// Definition to entity, the reverse of the map above. Ids of 0 or below become null, so 0
		// becomes null, -3 becomes null and 5 stays 5. This makes 0 round-trip as a null foreign
		// key. The long run of ignored collections are entity navigations with no source member
		// here; mapping onto an existing entity leaves them as they were. IntroTransitionType is
		// written as a plain byte, so a column that was read as null comes back as 0.
		CreateMap<Tpl.TemplateDefinition, Dal.Template>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
			.ForMember(dest => dest.Type, opts => opts.MapFrom(src => (byte)src.Type))
			.ForMember(dest => dest.SubType, opts => opts.MapFrom(src => (byte)src.SubType))
			.ForMember(dest => dest.IntroTransitionType, opts => opts.MapFrom(src => (byte)src.IntroTransitionType))
			.ForMember(dest => dest.DataGroup, opts => opts.Ignore())
			.ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId > 0L ? src.DataGroupId : (long?)null))
			.ForMember(dest => dest.ParentTemplateId, opts => opts.MapFrom(src => src.ParentTemplateDefinitionId > 0L ? src.ParentTemplateDefinitionId : (long?)null))
			.ForMember(dest => dest.TemplateFiles, opts => opts.MapFrom(src => src.Files))
			.ForMember(dest => dest.TemplateDatasourceLinks, opts => opts.MapFrom(src => src.DataSources))
			.ForMember(dest => dest.TemplateInputFields, opts => opts.MapFrom(src => src.Fields))
			.ForMember(dest => dest.TemplatesFontFamilies, opts => opts.MapFrom(src => src.TemplateFontFamilies))
			.ForMember(dest => dest.TemplateColorThemes, opts => opts.MapFrom(src => src.ColorThemes))
			.ForMember(dest => dest.TemplateComponents, opts => opts.MapFrom(src => src.Components))
			.ForMember(dest => dest.DisplayScenarios, opts => opts.Ignore())
			.ForMember(dest => dest.ExternalDataClips, opts => opts.Ignore())
			.ForMember(dest => dest.ImmoClips, opts => opts.Ignore())
			.ForMember(dest => dest.LinkedModelsModel1, opts => opts.Ignore())
			.ForMember(dest => dest.LinkedModelsModel2, opts => opts.Ignore())
			.ForMember(dest => dest.MessageClips, opts => opts.Ignore())
			.ForMember(dest => dest.MessageCollection, opts => opts.Ignore())
			.ForMember(dest => dest.PlayerDisplayTemplates, opts => opts.Ignore())
			.ForMember(dest => dest.PlayerUrgentMessageConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.TemplateClips, opts => opts.Ignore())
			.ForMember(dest => dest.WeatherClips, opts => opts.Ignore())
			.ForMember(dest => dest.DirectoryClips, opts => opts.Ignore())
			.ForMember(dest => dest.ScheduleClips, opts => opts.Ignore())
			.ForMember(dest => dest.OutlookCalendarClips, opts => opts.Ignore())
			.ForMember(dest => dest.TransportClips, opts => opts.Ignore())
			.ForMember(dest => dest.ParkingClips, opts => opts.Ignore())
			.ForMember(dest => dest.FacebookClips, opts => opts.Ignore())
			.ForMember(dest => dest.TransportMessageCollectionPreviewTemplates, opts => opts.Ignore())
			.ForMember(dest => dest.TemplateLanguages, opts => opts.MapFrom(src => src.Languages));

		// Input-field entity to dynamic field. It renames the Field* columns to the shorter domain
		// names and casts the stored byte to DynamicFieldType. The Template back-reference is
		// ignored, so the parent is not mapped again from each child.
		CreateMap<Dal.TemplateInputField, Tpl.DynamicFieldDefinition>()
			.PreserveReferences()
			.ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.FieldName))
			.ForMember(dest => dest.LabelEn, opts => opts.MapFrom(src => src.FieldLabelEn))
			.ForMember(dest => dest.LabelFr, opts => opts.MapFrom(src => src.FieldLabelFr))
			.ForMember(dest => dest.Number, opts => opts.MapFrom(src => src.FieldNumber))
			.ForMember(dest => dest.FieldType, opts => opts.MapFrom(src => (Tpl.DynamicFieldType)src.FieldType))
			.ForMember(dest => dest.Template, opts => opts.Ignore())
			.ForMember(dest => dest.Values, opts => opts.MapFrom(src => src.TemplateInputFieldSelectValues));

		// Reverse of the field map. It ignores the collections of stored input values that point
		// at this field, and it ignores WebPermissionId and WebPermission. When mapping onto a
		// loaded entity these keep their current values; on a new entity they keep whatever the
		// entity starts with.
		CreateMap<Tpl.DynamicFieldDefinition, Dal.TemplateInputField>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.FieldName, opts => opts.MapFrom(src => src.Name))
			.ForMember(dest => dest.FieldLabelEn, opts => opts.MapFrom(src => src.LabelEn))
			.ForMember(dest => dest.FieldLabelFr, opts => opts.MapFrom(src => src.LabelFr))
			.ForMember(dest => dest.FieldNumber, opts => opts.MapFrom(src => src.Number))
			.ForMember(dest => dest.FieldType, opts => opts.MapFrom(src => (byte)src.FieldType))
			.ForMember(dest => dest.Template, opts => opts.Ignore())
			.ForMember(dest => dest.TemplateInputFieldSelectValues, opts => opts.MapFrom(src => src.Values))
			.ForMember(dest => dest.ClipDynamicInputValues, opts => opts.Ignore())
			.ForMember(dest => dest.MessageInputValues, opts => opts.Ignore())
			.ForMember(dest => dest.PlayerDisplayModelDynamicInputValues, opts => opts.Ignore())
			.ForMember(dest => dest.PlayerUrgentMessageConfigInputValues, opts => opts.Ignore())
			.ForMember(dest => dest.WebPermissionId, opts => opts.Ignore())
			.ForMember(dest => dest.WebPermission, opts => opts.Ignore());

		// The nullable DataGroupId becomes 0 when it is null, which matches the template
		// convention above.
		CreateMap<Dal.ColorTheme, Tpl.ColorTheme>()
			.PreserveReferences()
			.ForMember(dest => dest.Entries, opts => opts.MapFrom(src => src.ColorThemeEntries))
			.ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId ?? 0L))
			.ForMember(dest => dest.DataGroup, opts => opts.Ignore());

		// DataGroupId is mapped back to null when it is not positive. The collections that link
		// the theme to templates and player display models are ignored, so saving a theme does not
		// change those links.
		CreateMap<Tpl.ColorTheme, Dal.ColorTheme>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
			.ForMember(dest => dest.ColorThemeEntries, opts => opts.MapFrom(src => src.Entries))
			.ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId > 0L ? src.DataGroupId : (long?)null))
			.ForMember(dest => dest.TemplateColorThemes, opts => opts.Ignore())
			.ForMember(dest => dest.PlayerDisplayModelColorThemes, opts => opts.Ignore())
			.ForMember(dest => dest.DataGroup, opts => opts.Ignore());

		// Entry to domain entry, with member names matched by convention. The ColorTheme
		// back-reference is ignored, so mapping a theme's entries does not map the theme again.
		CreateMap<Dal.ColorThemeEntry, Tpl.ColorThemeEntry>()
			.PreserveReferences()
			.ForMember(dest => dest.ColorTheme, opts => opts.Ignore());

		// Domain entry back to entity. It reuses the member configuration registered for the
		// IBaseEntity and IBaseEntityWithDates interface pairs.
		CreateMap<Tpl.ColorThemeEntry, Dal.ColorThemeEntry>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
			.ForMember(dest => dest.ColorTheme, opts => opts.Ignore());

		// Template file rows map by matching member names. Only the Template back-reference is
		// skipped.
		CreateMap<Dal.TemplateFile, Tpl.TemplateDefinitionFile>()
			.PreserveReferences()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// The IncludeBase reuses the member configuration registered for the IBaseEntity interface
		// pair, just as the other domain-to-entity maps do.
		CreateMap<Tpl.TemplateDefinitionFile, Dal.TemplateFile>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Maps the link row between a template and a color theme. Template is ignored so that the
		// link does not recurse into its owner.
		CreateMap<Dal.TemplateColorTheme, Tpl.TemplateDefinitionColorTheme>()
			.PreserveReferences()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Reverse of the link map, with the same base configuration and the same Template
		// exclusion.
		CreateMap<Tpl.TemplateDefinitionColorTheme, Dal.TemplateColorTheme>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Template language rows map by name, without their parent template.
		CreateMap<Dal.TemplateLanguage, Tpl.TemplateLanguage>()
			.PreserveReferences()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Reverse of the language map. Template is ignored, so the parent comes only from the
		// template-level map.
		CreateMap<Tpl.TemplateLanguage, Dal.TemplateLanguage>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Data source entity to domain. GroupAccountId is renamed to AccountGroupId, and null
		// becomes 0. SourceXml is renamed to SourceData. The four code columns go through the
		// static helpers below. A null SourceFileId becomes 0.
		CreateMap<Dal.TemplateDatasource, Tpl.TemplateDataSource>()
			.PreserveReferences()
			.ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
			.ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.GroupAccountId ?? 0L))
			.ForMember(dest => dest.DataType, ConfigureDataSourceDataType)
			.ForMember(dest => dest.SourceType, ConfigureDataSourceSourceType)
			.ForMember(dest => dest.ExternalDataType, ConfigureDataSourceExternalDataType)
			.ForMember(dest => dest.ProviderType, ConfigureDataSourceProviderType)
			.ForMember(dest => dest.SourceData, opts => opts.MapFrom(src => src.SourceXml))
			.ForMember(dest => dest.SourceFileId, opts => opts.MapFrom(src => src.SourceFileId ?? 0L))
			.ForMember(dest => dest.EmptyListHandling, opts => opts.MapFrom(src => (DataEmptyListHandlingOption)src.EmptyListHandling));

		// Domain data source to entity. Account group and source file ids that are not positive
		// become null. DataType keeps a nullable cast, and SourceType and ExternalDataType use the
		// byte? helpers. ProviderType and EmptyListHandling are written as plain bytes. The Excel
		// and CSV spec navigations are ignored here; the derived maps below fill them.
		CreateMap<Tpl.TemplateDataSource, Dal.TemplateDatasource>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
			.ForMember(dest => dest.GroupAccount, opts => opts.Ignore())
			.ForMember(dest => dest.GroupAccountId, opts => opts.MapFrom(src => src.AccountGroupId > 0L ? src.AccountGroupId : (long?)null))
			.ForMember(dest => dest.DataType, opts => opts.MapFrom(src => (byte?)src.DataType))
			.ForMember(dest => dest.SourceType, ConfigureDatasourceEntitySourceType)
			.ForMember(dest => dest.ExternalDataType, ConfigureDatasourceEntityExternalDataType)
			.ForMember(dest => dest.ProviderType, opts => opts.MapFrom(src => (byte)src.ProviderType))
			.ForMember(dest => dest.SourceXml, opts => opts.MapFrom(src => src.SourceData))
			.ForMember(dest => dest.SourceFileId, opts => opts.MapFrom(src => src.SourceFileId > 0L ? src.SourceFileId : (long?)null))
			.ForMember(dest => dest.EmptyListHandling, opts => opts.MapFrom(src => (byte)src.EmptyListHandling))
			.ForMember(dest => dest.TemplateDatasourceLinks, opts => opts.Ignore())
			.ForMember(dest => dest.TemplateExcelDataSourceSpecs, opts => opts.Ignore())
			.ForMember(dest => dest.TemplateCsvDataSourceSpecs, opts => opts.Ignore());

		// The link's EmptyListHandling byte is cast to the option enum. The number carries over
		// unchanged.
		CreateMap<Dal.TemplateDatasourceLink, Tpl.TemplateDataSourceLink>()
			.PreserveReferences()
			.ForMember(dest => dest.EmptyListHandling, opts => opts.MapFrom(src => (DataEmptyListHandlingOption)src.EmptyListHandling))
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Reverse of the link map. The enum goes back to its byte value, and Template stays
		// unmapped.
		CreateMap<Tpl.TemplateDataSourceLink, Dal.TemplateDatasourceLink>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
			.ForMember(dest => dest.EmptyListHandling, opts => opts.MapFrom(src => (byte)src.EmptyListHandling))
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// ComponentType is an int code cast to the enum. DiagramLock turns true for any value
		// above 0: 2 gives true, while 0 and -1 give false.
		CreateMap<Dal.TemplateComponent, Tpl.TemplateComponent>()
			.PreserveReferences()
			.ForMember(dest => dest.ComponentType, opts => opts.MapFrom(src => (TemplateComponentTypes)src.ComponentType))
			.ForMember(dest => dest.DiagramLock, opts => opts.MapFrom(src => src.DiagramLock > 0))
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// DiagramLock is written back as 1 or 0, so a stored 2 is saved again as 1 after a round
		// trip. The per-kind component config collections and the playlist zone links are ignored,
		// so saving a component leaves them as they are.
		CreateMap<Tpl.TemplateComponent, Dal.TemplateComponent>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
			.ForMember(dest => dest.ComponentType, opts => opts.MapFrom(src => (int)src.ComponentType))
			.ForMember(dest => dest.DiagramLock, opts => opts.MapFrom(src => src.DiagramLock ? 1 : 0))
			.ForMember(dest => dest.ExternalDataComponentConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.WebComponentConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.RealEstateComponents, opts => opts.Ignore())
			.ForMember(dest => dest.DirectoryComponentConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.MotionDetectionComponentConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.TextToSpeechComponentConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.TransportComponentConfigs, opts => opts.Ignore())
			.ForMember(dest => dest.DisplayPlaylistsZones, opts => opts.Ignore())
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// This map extends the base data source map through IncludeBase, so the shared columns use
		// the configuration at the top of this group. The Excel columns are read from the
		// one-to-one TemplateExcelDataSourceSpecs row. TransposeData is boxed and passed to
		// Convert.ToBoolean, where any nonzero number gives true.
		CreateMap<Dal.TemplateDatasource, Tpl.TemplateExcelDataSource>()
			.PreserveReferences()
			.IncludeBase<Dal.TemplateDatasource, Tpl.TemplateDataSource>()
			.ForMember(dest => dest.ExcelRangeName, opts => opts.MapFrom(src => src.TemplateExcelDataSourceSpecs.RangeName))
			.ForMember(dest => dest.ExcelRangePoint1, opts => opts.MapFrom(src => src.TemplateExcelDataSourceSpecs.RangeFrom))
			.ForMember(dest => dest.ExcelRangePoint2, opts => opts.MapFrom(src => src.TemplateExcelDataSourceSpecs.RangeTo))
			.ForMember(dest => dest.ExcelRangeSheet, opts => opts.MapFrom(src => src.TemplateExcelDataSourceSpecs.Worksheet))
			.ForMember(dest => dest.TransposeData, opts => opts.MapFrom(src => Convert.ToBoolean((object)src.TemplateExcelDataSourceSpecs.TransposeData)));

		// The whole Excel source is handed to the Excel-to-specs map below, which builds the
		// nested specs entity. The ForPath then copies the source's EntityState onto that nested
		// specs, so both carry the same state.
		CreateMap<Tpl.TemplateExcelDataSource, Dal.TemplateDatasource>()
			.PreserveReferences()
			.IncludeBase<Tpl.TemplateDataSource, Dal.TemplateDatasource>()
			.ForMember(dest => dest.TemplateExcelDataSourceSpecs, opts => opts.MapFrom(src => src))
			.ForPath(dest => dest.TemplateExcelDataSourceSpecs.EntityState, opts => opts.MapFrom(src => src.EntityState));

		// Builds the specs row from the flat Excel members. Convert.ToByte turns TransposeData
		// into 1 for true and 0 for false. The TemplateDatasource back-reference is ignored,
		// because the owning entity is built by the map above.
		CreateMap<Tpl.TemplateExcelDataSource, Dal.TemplateExcelDataSourceSpecs>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.RangeFrom, opts => opts.MapFrom(src => src.ExcelRangePoint1))
			.ForMember(dest => dest.RangeName, opts => opts.MapFrom(src => src.ExcelRangeName))
			.ForMember(dest => dest.RangeTo, opts => opts.MapFrom(src => src.ExcelRangePoint2))
			.ForMember(dest => dest.TemplateDatasource, opts => opts.Ignore())
			.ForMember(dest => dest.TransposeData, opts => opts.MapFrom(src => Convert.ToByte(src.TransposeData)))
			.ForMember(dest => dest.Worksheet, opts => opts.MapFrom(src => src.ExcelRangeSheet));

		// This is the CSV counterpart of the Excel map. HasHeaders and Delimiter are read from the
		// one-to-one TemplateCsvDataSourceSpecs row.
		CreateMap<Dal.TemplateDatasource, Tpl.TemplateCsvDataSource>()
			.PreserveReferences()
			.IncludeBase<Dal.TemplateDatasource, Tpl.TemplateDataSource>()
			.ForMember(dest => dest.HasHeaders, opts => opts.MapFrom(src => src.TemplateCsvDataSourceSpecs.HasHeaders))
			.ForMember(dest => dest.Delimiter, opts => opts.MapFrom(src => src.TemplateCsvDataSourceSpecs.Delimiter));

		// As in the Excel case, the whole CSV source is mapped into the nested specs, and its
		// EntityState is copied onto that nested specs.
		CreateMap<Tpl.TemplateCsvDataSource, Dal.TemplateDatasource>()
			.PreserveReferences()
			.IncludeBase<Tpl.TemplateDataSource, Dal.TemplateDatasource>()
			.ForMember(dest => dest.TemplateCsvDataSourceSpecs, opts => opts.MapFrom(src => src))
			.ForPath(dest => dest.TemplateCsvDataSourceSpecs.EntityState, opts => opts.MapFrom(src => src.EntityState));

		// The remaining specs members, such as HasHeaders and Delimiter, map by matching names.
		// Only the back-reference to the owning data source is skipped.
		CreateMap<Tpl.TemplateCsvDataSource, Dal.TemplateCsvDataSourceSpecs>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.TemplateDatasource, opts => opts.Ignore());

		// ReverseMap creates the domain-to-entity map as well. The calls after it configure that
		// reverse map, so it too gets PreserveReferences, the base interface configuration and an
		// ignored Template.
		CreateMap<Dal.TemplatesFontFamilies, Tpl.TemplateFontFamily>()
			.PreserveReferences()
			.ForMember(dest => dest.Template, opts => opts.Ignore())
			.ReverseMap()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.Template, opts => opts.Ignore());

		// Select values rename TemplateInputFieldId and FieldValue to their domain names. The
		// parent field navigation is ignored, and only its id is carried.
		CreateMap<Dal.TemplateInputFieldSelectValue, Tpl.DynamicFieldDefinitionValues>()
			.PreserveReferences()
			.ForMember(dest => dest.DynamicFieldDefinitionId, opts => opts.MapFrom(src => src.TemplateInputFieldId))
			.ForMember(dest => dest.DynamicFieldDefinition, opts => opts.Ignore())
			.ForMember(dest => dest.Value, opts => opts.MapFrom(src => src.FieldValue));

		// Reverse of the select-value map. It keeps the id link to the field but leaves the
		// TemplateInputField navigation unmapped.
		CreateMap<Tpl.DynamicFieldDefinitionValues, Dal.TemplateInputFieldSelectValue>()
			.PreserveReferences()
			.IncludeBase<IBaseEntity, IDataBaseEntity<Dal.IxraNix>>()
			.ForMember(dest => dest.TemplateInputFieldId, opts => opts.MapFrom(src => src.DynamicFieldDefinitionId))
			.ForMember(dest => dest.TemplateInputField, opts => opts.Ignore())
			.ForMember(dest => dest.FieldValue, opts => opts.MapFrom(src => src.Value));
	}

	/// <summary>
	/// A null stored code falls back to 0 and is then cast, so a missing intro transition reads as
	/// the TransitionType member with value 0. The reverse map writes that 0 back rather than null.
	/// </summary>
	private static void ConfigureIntroTransitionType(IMemberConfigurationExpression<Dal.Template, Tpl.TemplateDefinition, TransitionType> opts)
		=> opts.MapFrom(src => (TransitionType)(src.IntroTransitionType ?? 0));

	/// <summary>
	/// A null stored length becomes 0m; any other value is converted to decimal.
	/// </summary>
	private static void ConfigureIntroTransitionLength(IMemberConfigurationExpression<Dal.Template, Tpl.TemplateDefinition, decimal> opts)
		=> opts.MapFrom(src => (decimal)(src.IntroTransitionLength ?? 0));

	// Stored codes are cast to nullable enums so that a missing code stays null instead of
	// becoming the zero member.
	private static void ConfigureDataSourceDataType(IMemberConfigurationExpression<Dal.TemplateDatasource, Tpl.TemplateDataSource, Tpl.DataType?> opts)
		=> opts.MapFrom(src => (Tpl.DataType?)src.DataType);

	/// <summary>
	/// This uses the same nullable cast as the data type mapper, here for the source type code. The
	/// destination member itself is the non-nullable enum.
	/// </summary>
	private static void ConfigureDataSourceSourceType(IMemberConfigurationExpression<Dal.TemplateDatasource, Tpl.TemplateDataSource, Tpl.ExternalDataSourceEntryType> opts)
		=> opts.MapFrom(src => (Tpl.ExternalDataSourceEntryType?)src.SourceType);

	/// <summary>
	/// The stored external data code is cast to a nullable ExternalDataTypes from the EvtaVel.Data
	/// namespace, so the null check comes before the destination's non-nullable type.
	/// </summary>
	private static void ConfigureDataSourceExternalDataType(IMemberConfigurationExpression<Dal.TemplateDatasource, Tpl.TemplateDataSource, EvtaVel.Data.ExternalDataTypes> opts)
		=> opts.MapFrom(src => (EvtaVel.Data.ExternalDataTypes?)src.ExternalDataType);

	/// <summary>
	/// The stored provider code is cast to a nullable enum. The reverse map writes ProviderType
	/// back as a plain byte, never null.
	/// </summary>
	private static void ConfigureDataSourceProviderType(IMemberConfigurationExpression<Dal.TemplateDatasource, Tpl.TemplateDataSource, Tpl.DatasourceProviderType> opts)
		=> opts.MapFrom(src => (Tpl.DatasourceProviderType?)src.ProviderType);

	/// <summary>
	/// This writes the source type enum back as its numeric value in a nullable byte column.
	/// </summary>
	private static void ConfigureDatasourceEntitySourceType(IMemberConfigurationExpression<Tpl.TemplateDataSource, Dal.TemplateDatasource, byte?> opts)
		=> opts.MapFrom(src => (byte?)src.SourceType);

	/// <summary>
	/// This writes the external data type enum back as its numeric value in a nullable byte column,
	/// mirroring the forward helper above.
	/// </summary>
	private static void ConfigureDatasourceEntityExternalDataType(IMemberConfigurationExpression<Tpl.TemplateDataSource, Dal.TemplateDatasource, byte?> opts)
		=> opts.MapFrom(src => (byte?)src.ExternalDataType);
}
