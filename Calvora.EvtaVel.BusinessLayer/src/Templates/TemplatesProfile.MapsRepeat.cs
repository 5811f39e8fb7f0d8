/*
 * Registers AutoMapper maps between TemplateDefinition and Template, and in both directions
 * between TemplateDatasource and TemplateDataSource, converting numeric codes to enums and back.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.BusinessLayer.Templates;

/// <summary>
/// Map TemplateDefinition to Template and back
/// </summary>
public partial class TemplatesProfile : Profile
{

	/// <summary>
	/// Profile
	/// </summary>
	public TemplatesProfile()
	{
		// No member settings, so properties are matched by name only; the opposite direction is a
		// separate map below.
		CreateMap<TemplateDefinition, Template>();

		// Nullable casts keep a null code as null rather than zero. The reverse map casts only
		// SourceType and ExternalDataType back to byte?.
		CreateMap<TemplateDatasource, TemplateDataSource>()
			.ForMember(dest => dest.DataType, opts => opts.MapFrom(src => (DataType?)src.DataType))
			.ForMember(dest => dest.SourceType, opts => opts.MapFrom(src => (ExternalDataSourceEntryType?)src.SourceType))
			.ForMember(dest => dest.ExternalDataType,
				opts => opts.MapFrom(src => (Data.ExternalDataTypes?)src.ExternalDataType))
			.ForMember(dest => dest.ProviderType, opts => opts.MapFrom(src => (DatasourceProviderType?)src.ProviderType))
			.ReverseMap()
			.ForMember(dest => dest.SourceType, opts => opts.MapFrom(src => (byte?)src.SourceType))
			.ForMember(dest => dest.ExternalDataType, opts => opts.MapFrom(src => (byte?)src.ExternalDataType))
			;

		// Null intro values become zero, e.g. a null IntroTransitionLength maps to 0m and a null
		// IntroTransitionType to (TransitionType)0.
		CreateMap<Template, TemplateDefinition>()
			.ForMember(dest => dest.IntroTransitionType,
				opts => opts.MapFrom(src => (TransitionType)(src.IntroTransitionType ?? 0)))
			.ForMember(dest => dest.IntroTransitionLength,
				opts => opts.MapFrom(src => (decimal)(src.IntroTransitionLength ?? 0)));
	}
}
