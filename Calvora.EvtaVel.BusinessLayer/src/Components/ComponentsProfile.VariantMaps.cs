/*
 * Registers AutoMapper maps between data-layer component entities, business component models and
 * their read and write interfaces. All of them are set up from this Profile's constructor through
 * eight helper methods. Many maps inherit member rules from another map through IncludeBase; the
 * text-to-speech map, for example, builds on the text overlay map. IncludeMembers flattens nested
 * objects such as ConfigTarget or Component into the mapped type. A few members are converted by
 * hand: voice lists go to and from JSON, and non-positive directory ids become null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Audio;
using Calvora.EvtaVel.Data.Clocks;
using Calvora.EvtaVel.Data.Common;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.ImageSlides;
using Calvora.EvtaVel.Data.Ondemand;
using Calvora.EvtaVel.Data.Playable;
using Calvora.EvtaVel.Data.TextOverlay;
using Calvora.EvtaVel.Data.TextScroll;
using Calvora.EvtaVel.Data.Video;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Data.Wrappers.Common;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Transport;

using VideoEntity = Calvora.DAL.Entities.VideoComponent;
using ImageSlidesEntity = Calvora.DAL.Entities.ImageSlidesComponent;
using AudioEntity = Calvora.DAL.Entities.AudioComponent;
using WeatherEntity = Calvora.DAL.Entities.WeatherComponent;
using TextOverlayEntity = Calvora.DAL.Entities.TextOverlayComponent;
using PlayableComponentConfigEntity = Calvora.DAL.Entities.PlayableComponentConfig;
using TextToSpeechComponentConfigEntity = Calvora.DAL.Entities.TextToSpeechComponentConfig;

namespace Calvora.EvtaVel.BusinessLayer.Components
{
	public partial class ComponentsProfile : Profile
	{
		/// <summary>
		/// Every helper runs here, so each map below exists once this profile is added to a mapper
		/// configuration.
		/// </summary>
		public ComponentsProfile()
		{
			ConfigureComponentMappings();
			ConfigurePlayableMappings();
			ConfigureMultimediaMappings();
			ConfigureTextMappings();
			ConfigureShortMappings();
			ConfigureDirectoryMappings();
			ConfigureListingMappings();
			ConfigureVirtualComponentMappings();
		}

		private void ConfigureComponentMappings()
		{
			CreateMap<IExtendedComponentWrite, DALComponent>().IncludeBase<IPostBaseEntity, IPostBasehEntity>();

			// IncludeBase copies the member rules of the IPostBasehEntity to IPostBaseEntity map
			// onto this one.
			CreateMap<DALComponent, IExtendedComponent>().IncludeBase<IPostBasehEntity, IPostBaseEntity>();
			CreateMap<DALComponent, IExtendedComponentRead>();
			// AccessReports is ignored, so it stays at the destination's value and is not checked
			// during configuration validation.
			CreateMap<DALComponent, IExtendedComponentFullRead>()
				.ForMember(m => m.AccessReports, o => o.Ignore());
		}

		private void ConfigurePlayableMappings()
		{
			// IncludeMembers lets members of the nested DALComponent fill IPlayableComponent
			// members that Component itself lacks.
			CreateMap<Component, IPlayableComponent>().IncludeMembers(p => p.DALComponent);
			CreateMap<IPlayableComponentWrite, Component>().IncludeBase<IExtendedComponentWrite, DALComponent>();

			// MemberList.Destination makes configuration validation require that every destination
			// member is mapped.
			CreateMap<ComponentPlaylist, IComponentPlaylist>(MemberList.Destination);
			CreateMap<IComponentPlaylist, ComponentPlaylist>(MemberList.Destination);
		}

		private void ConfigureMultimediaMappings()
		{
			// MemberList.Source validates that every source member is used, not every destination
			// member.
			CreateMap<MultimediaPlayableComponent, MultimediaPlayableComponentConfig>(MemberList.Source);
			CreateMap<IMultimediaPlayableComponentWrite, MultimediaPlayableComponentConfig>(MemberList.Source);
			// IncludeAllDerived applies this map's rules to maps whose source and destination
			// derive from these types.
			CreateMap<MultimediaPlayableComponentConfig, IMultimediaPlayableComponent>(MemberList.Destination).IncludeAllDerived();

			// Besides the inherited playable rules, values are pulled from the nested ConfigTarget
			// object.
			CreateMap<MultimediaPlayableComponent, Component>().IncludeBase<IPlayableComponent, Component>()
				.IncludeMembers(p => p.ConfigTarget);
		}

		private void ConfigureTextMappings()
		{
			CreateMap<TextOverlayComponent, TextOverlay>().IncludeBase<MultimediaPlayableComponent, Component>();
			CreateMap<ITextOverlayWrite, TextOverlayComponent>().IncludeBase<IMultimediaPlayableComponentWrite, MultimediaPlayableComponentConfig>();

			// A missing LexiconFile becomes 0, and Voices is stored as a JSON string. For example,
			// a null LexiconFile with two voices gives LexiconFileId 0 and VoicesJson holding a
			// two-element array.
			CreateMap<TextToSpeechComponent, TextToSpeechComponentConfig>().IncludeBase<TextOverlayComponent, Calvora.EvtaVel.Data.TextOverlay.TextOverlay>()
				.ForMember(dest => dest.LexiconFileId, opts => opts.MapFrom(src => src.LexiconFile.HasValue ? src.LexiconFile.Value : 0))
				.ForMember(dest => dest.VoicesJson, opts => opts.MapFrom(src => JsonSerializer.Serialize(src.Voices, JsonSerializerOptions.Default)));
			CreateMap<ITextToSpeechWrite, TextToSpeechComponent>().IncludeBase<ITextOverlayWrite, TextOverlayComponent>();
			// The reverse of the map above. A null LexiconFileId becomes 0. A null or empty
			// VoicesJson gives an empty list instead of calling the deserializer, and other text
			// is parsed with default serializer options.
			CreateMap<TextToSpeechComponentConfig, TextToSpeechComponent>(MemberList.Destination)
				.ForMember(dest => dest.LexiconFile, opts =>
					opts.MapFrom(src => src.LexiconFileId.HasValue ? src.LexiconFileId : 0)
				)
				.ForMember(dest => dest.Voices, opts =>
					opts.MapFrom(src => string.IsNullOrEmpty(src.VoicesJson) ? new List<VoiceProfile>() : JsonSerializer.Deserialize<List<VoiceProfile>>(src.VoicesJson, (JsonSerializerOptions)null))
				);

			CreateMap<TextToSpeechComponent, PublicTextToSpeech>();
		}

		private void ConfigureShortMappings()
		{
			// Members come from the entity's ConfigTarget plus the inherited multimedia config map
			// rules.
			CreateMap<AudioEntity, AudioComponent>()
				.IncludeMembers(m => m.ConfigTarget)
				.IncludeBase<MultimediaPlayableComponentConfig, MultimediaPlayableComponent>();

			CreateMap<AudioComponent, AudioEntity>()
				.IncludeBase<MultimediaPlayableComponent, MultimediaPlayableComponentConfig>();


			CreateMap<AudioEntity, IAudioComponent>(MemberList.Destination)
				.IncludeMembers(m => m.Component);
			CreateMap<AudioEntity, IAudioSummaryComponent>(MemberList.Destination).IncludeBase<IAudioComponent, IPlayableComponent>();

			// Both the Component and the ConfigTarget of the entity feed the write interface.
			CreateMap<AudioEntity, IAudioComponentWrite>()
				.IncludeMembers(m => m.Component)
				.IncludeMembers(m => m.ConfigTarget);

			// Maps each playable interface onto itself, and through IncludeAllDerived onto its
			// derived types, so values can be copied between instances.
			CreateMap<IPlayableComponent, IPlayableComponent>().IncludeAllDerived();
			CreateMap<IMultimediaPlayableComponent, IMultimediaPlayableComponent>().IncludeAllDerived();
		}

		private void ConfigureDirectoryMappings()
		{
			// Ids of zero or less become null. For example, DirectoryId 42 stays 42, while
			// DirectoryId 0 is written as null.
			CreateMap<DirectoryComponent, DirectoryComponentConfig>()
				.ForMember(dest => dest.DirectoryId, opts => opts.MapFrom(src => src.DirectoryId > 0 ? src.DirectoryId : default(long?)))
				.ForMember(dest => dest.ScheduleId, opts => opts.MapFrom(src => src.ScheduleId > 0 ? src.ScheduleId : default(long?)))
				.ForMember(dest => dest.DirectoryLocationId, opts => opts.MapFrom(src => src.DirectoryLocationId > 0 ? src.DirectoryLocationId : default(long?)))
				.ForMember(dest => dest.DirectoryBuildingId, opts => opts.MapFrom(src => src.DirectoryBuildingId > 0 ? src.DirectoryBuildingId : default(long?)));

			// MemberList.None turns off validation. DoNotUseDestinationValue makes the mapper
			// build these members anew instead of mapping into objects already on the destination.
			CreateMap<DirectoryComponentConfig, IDirectoryComponent>(MemberList.None)
				.ForMember(dest => dest.Schedule, opts => opts.DoNotUseDestinationValue())
				.ForMember(dest => dest.DirectoryBuilding, opts => opts.DoNotUseDestinationValue())
				.ForMember(dest => dest.DirectoryLocation, opts => opts.DoNotUseDestinationValue())
				.ForMember(dest => dest.Warnings, opts => opts.DoNotUseDestinationValue());

			// Values from the component and its nested ConfigTarget both reach the interface.
			CreateMap<DirectoryComponent, IDirectoryComponent>()
				.IncludeMembers(p => p.ConfigTarget);
			CreateMap<IDirectoryComponentWrite, IDirectoryComponent>()
				.IncludeMembers(src => src.ConfigTarget);

			CreateMap<IDirectoryComponent, IDirectoryComponent>().IncludeAllDerived();

			CreateMap<IDirectoryComponentWrite, DirectoryComponent>()
				.IncludeBase<IMultimediaPlayableComponentWrite, MultimediaPlayableComponent>();

			CreateMap<DirectoryComponent, DirectoryComponentView>()
				.IncludeBase<MultimediaPlayableComponent, MultimediaPlayableComponentView>();

			// The location, building and schedule ids and objects are ignored, so mapping from
			// values leaves them as they are on the config.
			CreateMap<DirectoryComponentValues, DirectoryComponentConfig>(MemberList.None)
				.IncludeBase<IMultimediaPlayableComponent, MultimediaPlayableComponentConfig>()
				.ForMember(dest => dest.DirectoryLocationId, opts => opts.Ignore())
				.ForMember(dest => dest.DirectoryBuildingId, opts => opts.Ignore())
				.ForMember(dest => dest.DirectoryBuilding, opts => opts.Ignore())
				.ForMember(dest => dest.DirectoryLocation, opts => opts.Ignore())
				.ForMember(dest => dest.DirectoryBuildingId, opts => opts.Ignore())
				.ForMember(dest => dest.ScheduleId, opts => opts.Ignore());
			// Combines the multimedia component rules with members taken from the nested
			// ConfigTarget.
			CreateMap<DirectoryComponentValues, DirectoryComponent>().IncludeBase<MultimediaPlayableComponent, Component>().IncludeMembers(m => m.ConfigTarget);
		}

		private void ConfigureListingMappings()
		{
			CreateMap<ListingView, ListingComponent>();
			// Each design value is passed on only when it has a value and becomes null otherwise.
			// Schedule is not mapped.
			CreateMap<IListingComponent, ListingComponent>()
				.ForMember(m => m.WidgetDesign, o => o.MapFrom(m => m.WidgetDesign.HasValue ? m.WidgetDesign : (ListingDesign?) null))
				.ForMember(m => m.BackgroundDesign, o => o.MapFrom(m => m.BackgroundDesign.HasValue ? m.BackgroundDesign : (ListingDesign?)null))
				.ForMember(m => m.CreditDesign, o => o.MapFrom(m => m.CreditDesign.HasValue ? m.CreditDesign : (ListingDesign?)null))
				.ForMember(m => m.Schedule, o => o.Ignore());
			CreateMap<IListingComponentWrite, ListingComponent>()
				.IncludeBase<IMultimediaPlayableComponentWrite, MultimediaPlayableComponent>();
		}

		private void ConfigureVirtualComponentMappings()
		{
			CreateMap<TransportComponent, TransportComponentConfig>(MemberList.Destination);
			// Stops is built from the Stopkey of each stop filter. For example, two filters with
			// keys A and B give the list [A, B].
			CreateMap<TransportComponentConfig, TransportComponent>(MemberList.Destination)
				.ForMember(dest => dest.Stops, opts => opts.MapFrom(src => src.TransportComponentStopsFilters.Select(r => r.Stopkey).ToList()));
		}
	}
}
