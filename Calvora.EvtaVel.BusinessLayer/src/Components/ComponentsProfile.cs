/*
 * Converts stored configuration rows for six kinds of display component (external data, web frame,
 * directory, motion detection, text-to-speech and transport) into business objects and back, using
 * AutoMapper maps registered in the profile's constructor. On read, an external data row is mapped
 * twice: once as the component and once, whole, as its nested settings object, whose back-link is
 * filled in after the main map. On write, those settings fields are flattened back into the same
 * row's columns. Across the pairs, enumerations are stored as bytes, several flags as 1 or 0
 * integers, and non-positive ids and intervals as nulls. Transport writes rebuild child filter
 * rows and give each one an entity state.
 */
using AutoMapper;
using Calvora.Common.Extensions;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Transport;
using System.Text.Json;

namespace Calvora.EvtaVel.BusinessLayer.Components
{

    /// <summary>
    /// AutoMapper profile pairing each display component's config entity with its business object.
    /// Each pair has one map for each direction. PreserveReferences reuses one destination object
    /// per source object within a single mapping call. TemplateLink and DisplayTemplate are always
    /// ignored, so only the template id is carried. Toward the store the template component is
    /// ignored too: its row is the template's, so only its id is carried.
    /// </summary>
    public partial class ComponentsProfile : Profile
    {
        /// <summary>
        /// Every map is registered here and takes effect only once this profile is added to a
        /// mapper configuration. Each Ignore marks a destination member with no source, which keeps
        /// AutoMapper's unmapped-member check from flagging it. Ignored members keep the value the
        /// destination already holds, whether from its initializer or from an existing object being
        /// mapped onto.
        /// </summary>
        public ComponentsProfile()
        {
            #region External Data

            // Store-to-business map for external data. ExternalDataSettings is built from the
            // entire row (src => src) through the row-to-settings map further down, so the
            // component and its settings read the same columns. ComponentType, DataProviderId,
            // DataProvider and TemplateDataSourceLink get nothing from the row.
            CreateMap<DAL.Entities.ExternalDataComponentConfig, Calvora.EvtaVel.Components.ExternalDataComponent>()
                .PreserveReferences()
                .ForMember(dest => dest.TemplateLink, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
                .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
                .ForMember(dest => dest.ExternalDataSettings, opts => opts.MapFrom(src => src))
                .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))
                .ForMember(dest => dest.ComponentType, opts => opts.Ignore())
                .ForMember(dest => dest.DataProviderId, opts => opts.Ignore())
                .ForMember(dest => dest.DataProvider, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateDataSourceLink, opts => opts.Ignore())
                .AfterMap((src, dest, context) =>
                {
                    // The settings map ignores ExternalDataComponentId, so the back-link is set
                    // here, after the component's own Id has been copied. The null check covers a
                    // settings object that was not produced.
                    if (dest.ExternalDataSettings != null)
                    {
                        // For example, a row with Id 40 yields a component with Id 40 whose
                        // settings get ExternalDataComponentId 40.
                        dest.ExternalDataSettings.ExternalDataComponentId = dest.Id;
                    }
                });
            #endregion
            #region External Data Config

            // Business-to-store map for external data. The IncludeBase calls pull in the shared
            // base-interface maps for identity and for dates. The settings object is flattened
            // into the row's columns. DataType is cast to its byte value, and HasHeaders is
            // written as 1 for true and 0 for false. DetailSeparator, Speed and Username receive
            // nothing from the business object.
            CreateMap<Calvora.EvtaVel.Components.ExternalDataComponent, DAL.Entities.ExternalDataComponentConfig>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.DisplayTemplate, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
                .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
                .ForMember(dest => dest.Component, opts => opts.Ignore())
                .ForMember(dest => dest.Type, opts => opts.MapFrom(src => (byte)src.ExternalDataSettings.DataType))
                .ForMember(dest => dest.RefreshRate, opts => opts.MapFrom(src => src.ExternalDataSettings.RefreshRate))
                .ForMember(dest => dest.RequestTimeout, opts => opts.MapFrom(src => src.ExternalDataSettings.RequestTimeout))
                .ForMember(dest => dest.Url, opts => opts.MapFrom(src => src.ExternalDataSettings.Url))
                .ForMember(dest => dest.RequestHeaders, opts => opts.MapFrom(src => src.ExternalDataSettings.RequestHeaders))
                .ForMember(dest => dest.RelatedUriMatcher, opts => opts.MapFrom(src => src.ExternalDataSettings.RelatedUriMatcher))
                .ForMember(dest => dest.RelatedUriMatcherParameter, opts => opts.MapFrom(src => src.ExternalDataSettings.RelatedUriMatcherParameter))
                .ForMember(dest => dest.DataProcessor, opts => opts.MapFrom(src => src.ExternalDataSettings.DataProcessor))
                .ForMember(dest => dest.DataProcessorParameter, opts => opts.MapFrom(src => src.ExternalDataSettings.DataProcessorParameter))
                .ForMember(dest => dest.Delimiter, opts => opts.MapFrom(src => src.ExternalDataSettings.Delimiter))
                .ForMember(dest => dest.HasHeaders, opts => opts.MapFrom(src => src.ExternalDataSettings.HasHeaders ? 1 : 0))
                .ForMember(dest => dest.CustomI1, opts => opts.MapFrom(src => src.ExternalDataSettings.CustomI1))
                .ForMember(dest => dest.LinkedFileId, opts => opts.MapFrom(src => src.ExternalDataSettings.LinkedFileId))
                .ForMember(dest => dest.LinkedFile, opts => opts.MapFrom(src => src.ExternalDataSettings.LinkedFile))
                .ForMember(dest => dest.DetailSeparator, opts => opts.Ignore())
                .ForMember(dest => dest.Speed, opts => opts.Ignore())
                .ForMember(dest => dest.Username, opts => opts.Ignore());
            #endregion
            #region External Data Settings

            // Row-to-settings map, used for the component's ExternalDataSettings member. Type is
            // cast from byte back to ExternalDataTypes. HasHeaders reads true only for the value
            // 1, so a stored 2 reads as false. ModelDsName is the linked component's name, or null
            // when that component is not loaded. NAOption is set to Hidden on every read, whatever
            // the row holds. The back-link members are ignored here and the id is filled in by the
            // component map's AfterMap.
            CreateMap<DAL.Entities.ExternalDataComponentConfig, Calvora.EvtaVel.Data.ExternalDataSettings>()
                .PreserveReferences()
                .ForMember(dest => dest.DataNafile, opts => opts.Ignore())
                .ForMember(dest => dest.CustomS1, opts => opts.Ignore())
                .ForMember(dest => dest.CustomS2, opts => opts.Ignore())
                .ForMember(dest => dest.EmptyListHandling, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalDataClipParkingSettings, opts => opts.Ignore())

                .ForMember(dest => dest.DataNafileId, opts => opts.Ignore())
                .ForMember(dest => dest.RequestHeaders, opts => opts.MapFrom(src => src.RequestHeaders))
                .ForMember(dest => dest.DataType, opts => opts.MapFrom(src => (ExternalDataTypes)src.Type))
                .ForMember(dest => dest.ModelDsName, opts => opts.MapFrom(src => src.Component != null ? src.Component.Name : null))
                .ForMember(dest => dest.NAOption, opts => opts.MapFrom(src => DataNotAvailableHandlingOption.Hidden))
                .ForMember(dest => dest.RelatedUriMatcher, opts => opts.MapFrom(src => src.RelatedUriMatcher))
                .ForMember(dest => dest.RelatedUriMatcherParameter, opts => opts.MapFrom(src => src.RelatedUriMatcherParameter))
                .ForMember(dest => dest.DataProcessor, opts => opts.MapFrom(src => src.DataProcessor))
                .ForMember(dest => dest.DataProcessorParameter, opts => opts.MapFrom(src => src.DataProcessorParameter))
                .ForMember(dest => dest.Delimiter, opts => opts.MapFrom(src => src.Delimiter))
                .ForMember(dest => dest.HasHeaders, opts => opts.MapFrom(src => src.HasHeaders == 1))
                .ForMember(dest => dest.CustomI1, opts => opts.MapFrom(src => src.CustomI1))
                .ForMember(dest => dest.LinkedFileId, opts => opts.MapFrom(src => src.LinkedFileId))
                .ForMember(dest => dest.LinkedFile, opts => opts.MapFrom(src => src.LinkedFile))
                .ForMember(dest => dest.ExternalDataComponent, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalDataComponentId, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalDataClip, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalDataClipId, opts => opts.Ignore());
            #endregion
            #region Web Component Config

            // Store-to-business map for web frame components. The nullable columns become plain
            // numbers: a null DefaultFileId gives LinkedFileId 0, and a null interval or timeout
            // gives 0. The two validation flags read true only when the stored value is 1. The
            // reverse map turns these zeros back into nulls, so a null interval round-trips as 0
            // and then null again.
            CreateMap<DAL.Entities.WebComponentConfig, Calvora.EvtaVel.Components.WebFrameComponent>()
                .PreserveReferences()
                .ForMember(dest => dest.TemplateLink, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
                .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
                .ForMember(dest => dest.ExtraUrls, opts => opts.MapFrom(src => src.ExtraUrls))
                .ForMember(dest => dest.LinkedFileId, opts => opts.MapFrom(src => src.DefaultFileId ?? 0))
                .ForMember(dest => dest.LinkedFile, opts => opts.MapFrom(src => src.DefaultFile))
                .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))

                .ForMember(dest => dest.ComponentType, opts => opts.Ignore())
                .ForMember(dest => dest.DataProviderId, opts => opts.Ignore())
                .ForMember(dest => dest.DataProvider, opts => opts.Ignore())
                .ForMember(dest => dest.MainAdressValidation, opts => opts.MapFrom(src => src.MainAddressValidation == 1))
                .ForMember(dest => dest.ValidateExtraURLs, opts => opts.MapFrom(src => src.ValidateExtraUrls == 1))
                .ForMember(dest => dest.ValidationInterval, opts => opts.MapFrom(src => src.MainValidationInterval ?? 0))
                .ForMember(dest => dest.ValidationTimeout, opts => opts.MapFrom(src => src.MainValidationTimeout ?? 0));
            #endregion
            #region Web Frame Component

            // Business-to-store map for web frame components. Only positive numbers are stored,
            // and anything else becomes null: LinkedFileId 5 stores 5, while 0 or -1 stores null.
            // ValidationInterval 30 stores 30, while 0 stores null. The allowed-address columns
            // are ignored, so saving never sets them from the business object.
            CreateMap<Calvora.EvtaVel.Components.WebFrameComponent, DAL.Entities.WebComponentConfig>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.DisplayTemplate, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
                .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
                .ForMember(dest => dest.Component, opts => opts.Ignore())
                .ForMember(dest => dest.AllowedAddresses, opts => opts.Ignore())
                .ForMember(dest => dest.AllowedDomainHosts, opts => opts.Ignore())
                .ForMember(dest => dest.AllAdressesAllowed, opts => opts.Ignore())
                .ForMember(dest => dest.ExtraUrls, opts => opts.MapFrom(src => src.ExtraUrls))
                .ForMember(dest => dest.DefaultFileId, opts => opts.MapFrom(src => src.LinkedFileId > 0 ? (long?)src.LinkedFileId : null))
                .ForMember(dest => dest.DefaultFile, opts => opts.MapFrom(src => src.LinkedFile))
                .ForMember(dest => dest.MainAddressValidation, opts => opts.MapFrom(src => src.MainAdressValidation ? 1 : 0))
                .ForMember(dest => dest.ValidateExtraUrls, opts => opts.MapFrom(src => src.ValidateExtraURLs ? 1 : 0))
                .ForMember(dest => dest.MainValidationInterval, opts => opts.MapFrom(src => src.ValidationInterval > 0 ? (int?)src.ValidationInterval : null))
                .ForMember(dest => dest.MainValidationTimeout, opts => opts.MapFrom(src => src.ValidationTimeout > 0 ? (int?)src.ValidationTimeout : null));
            #endregion
            #region Directory Component Config

            // Store-to-business map for directory components. ScheduleLengthType is cast from a
            // nullable byte to the nullable enum, so a null column stays null rather than becoming
            // the enum's zero member. CreationDate and LastUpdate are ignored, and the reverse map
            // includes no dates base map, so directory components carry no dates in either
            // direction. Only the location id is copied, not the DirectoryLocation object.
            CreateMap<DAL.Entities.DirectoryComponentConfig, Calvora.EvtaVel.Data.Directory.DirectoryComponent>()
                .PreserveReferences()
                .ForMember(dest => dest.TemplateLink, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
                .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
                .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))
                .ForMember(dest => dest.ComponentType, opts => opts.Ignore())
                .ForMember(dest => dest.DataProviderId, opts => opts.Ignore())
                .ForMember(dest => dest.DataProvider, opts => opts.Ignore())
                .ForMember(dest => dest.CreationDate, opts => opts.Ignore())
                .ForMember(dest => dest.LastUpdate, opts => opts.Ignore())
                .ForMember(dest => dest.ScheduleLengthType, opts => opts.MapFrom(src => (ScheduleLengthType?)src.ScheduleLengthType))
                .ForMember(dest => dest.DirectoryLocation, opts => opts.Ignore())
                .ForMember(dest => dest.DirectoryLocationId, opts => opts.MapFrom(src => src.DirectoryLocationId));
            #endregion
            #region Directory Component Config

            // Business-to-store map for directory components. Only the identity base map is
            // included. ScheduleLengthType goes back to a nullable byte, with null kept as null.
            // The building, location, schedule and directory ids are copied one to one.
            CreateMap<Calvora.EvtaVel.Data.Directory.DirectoryComponent, DAL.Entities.DirectoryComponentConfig>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .ForMember(dest => dest.DisplayTemplate, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
                .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
                .ForMember(dest => dest.Component, opts => opts.Ignore())
                .ForMember(dest => dest.ScheduleLengthType, opts => opts.MapFrom(src => (byte?)src.ScheduleLengthType))
                .ForMember(dest => dest.DirectoryBuildingId, opts => opts.MapFrom(src => src.DirectoryBuildingId))
                .ForMember(dest => dest.DirectoryLocationId, opts => opts.MapFrom(src => src.DirectoryLocationId))
                .ForMember(dest => dest.ScheduleId, opts => opts.MapFrom(src => src.ScheduleId))
                .ForMember(dest => dest.DirectoryId, opts => opts.MapFrom(src => src.DirectoryId));
            #endregion
            #region Motion Detection component config

            // Store-to-business map for motion detection. DeviceType and Sensitivity are plain
            // casts from byte, so a stored byte with no named enum member still maps, as an
            // unnamed enum value, without an error.
            CreateMap<DAL.Entities.MotionDetectionComponentConfig, Calvora.EvtaVel.MotionDetection.MotionDetectionComponent>()
                .PreserveReferences()
                .ForMember(dest => dest.TemplateLink, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
                .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
                .ForMember(dest => dest.DeviceType, opts => opts.MapFrom(src => (MotionDetectionDeviceType)src.DeviceType))
                .ForMember(dest => dest.Sensitivity, opts => opts.MapFrom(src => (MotionDetectionSensitivity)src.Sensitivity))
                .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))
                .ForMember(dest => dest.ComponentType, opts => opts.Ignore())
                .ForMember(dest => dest.DataProviderId, opts => opts.Ignore())
                .ForMember(dest => dest.DataProvider, opts => opts.Ignore());
            #endregion
            #region Motion detection component to DAL
            // Business-to-store map for motion detection. Both enums are cast back to their byte
            // values, the exact inverse of the read casts.
            CreateMap<Calvora.EvtaVel.MotionDetection.MotionDetectionComponent, DAL.Entities.MotionDetectionComponentConfig>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .ForMember(dest => dest.DisplayTemplate, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
                .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
                .ForMember(dest => dest.Component, opts => opts.Ignore())
                .ForMember(dest => dest.DeviceType, opts => opts.MapFrom(src => (byte)src.DeviceType))
                .ForMember(dest => dest.Sensitivity, opts => opts.MapFrom(src => (byte)src.Sensitivity));
            #endregion
            #region TextToSpeech componet config
            // LexiconFile is ignored, so only LexiconFileId is carried. Voices is read from the
            // stored JSON text with the options it was written with; none reads as an empty list.
            CreateMap<DAL.Entities.TextToSpeechComponentConfig, Calvora.EvtaVel.TextToSpeech.TextToSpeechComponent>()
                .PreserveReferences()
                .ForMember(dest => dest.TemplateLink, opts => opts.Ignore())
                .ForMember(dest => dest.ProviderType, opts => opts.MapFrom(src => (TextToSpeechProvider)src.ProviderType))
                .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
                .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
                .ForMember(dest => dest.Language, opts => opts.MapFrom(src => src.LanguageCode))
                .ForMember(dest => dest.LexiconFileId, opts => opts.MapFrom(src => src.LexiconFileId))
                .ForMember(dest => dest.LexiconFile, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))
                .ForMember(dest => dest.Voices, opts => opts.MapFrom(src => string.IsNullOrEmpty(src.VoicesJson) ? new List<VoiceProfile>() : JsonSerializer.Deserialize<List<VoiceProfile>>(src.VoicesJson, (JsonSerializerOptions)null)))
                .ForMember(dest => dest.ComponentType, opts => opts.Ignore());
            #endregion
            #region TextToSpeech Config
            // Business-to-store map for text-to-speech. A LexiconFileId of 0 or less is stored as
            // null. Voices are written as JSON only when the list has at least one entry. For
            // example, a list of two profiles becomes a two-element JSON array, while an empty or
            // null list stores null, which reads back as an empty list. ProviderType is cast to
            // its byte value.
            CreateMap<TextToSpeechComponent, DAL.Entities.TextToSpeechComponentConfig>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .ForMember(dest => dest.DisplayTemplate, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
                .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
                .ForMember(dest => dest.Component, opts => opts.Ignore())
                .ForMember(dest => dest.LanguageCode, opts => opts.MapFrom(src => src.Language))
                .ForMember(dest => dest.LexiconFileId, opts => opts.MapFrom(src => src.LexiconFileId > 0 ? (long?)src.LexiconFileId : null))
                .ForMember(dest => dest.VoicesJson, opts => opts.MapFrom(src => src.Voices != null && src.Voices.Count > 0
                    ? JsonSerializer.Serialize(src.Voices, (JsonSerializerOptions)null)
                    : null))
                .ForMember(dest => dest.ProviderType, opts => opts.MapFrom(src => (byte)src.ProviderType));
            #endregion
            #region Transport
            // Store-to-business map for transport components. Stop filter rows are reduced to
            // their stop keys, so the business object sees only a list of strings. Route filter
            // rows are converted one by one through the route filter map at the end. Data is
            // ignored and receives nothing from the row.
            CreateMap<DAL.Entities.TransportComponentConfig, Calvora.EvtaVel.Transport.TransportComponent>()
                .PreserveReferences()
                .ForMember(dest => dest.TemplateLink, opts => opts.Ignore())
                .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
                .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
                .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))
                .ForMember(dest => dest.ComponentType, opts => opts.Ignore())
                .ForMember(dest => dest.CloseDisplayWhenNoTrips, opts => opts.MapFrom(src => src.CloseDisplayWhenNoTrips))
                .ForMember(dest => dest.BeforeNextTrips, opts => opts.MapFrom(src => src.BeforeNextTrips))
                .ForMember(dest => dest.AfterLastTrips, opts => opts.MapFrom(src => src.AfterLastTrips))
                .ForMember(dest => dest.StopsFilters, opts => opts.MapFrom(src => src.TransportComponentStopsFilters.Select(r => r.Stopkey).ToList()))
                .ForMember(dest => dest.RoutesFilters, opts => opts.MapFrom(src => src.TransportComponentRouteFilters))
                .ForMember(dest => dest.EndAllowedClosingTime, opts => opts.MapFrom(src => src.EndAllowedClosingTime))
                .ForMember(dest => dest.StartAllowedClosingTime, opts => opts.MapFrom(src => src.StartAllowedClosingTime))
                .ForMember(dest => dest.UseServiceDay, opts => opts.MapFrom(src => src.UseServiceDay))
                .ForMember(dest => dest.Data, opts => opts.Ignore());
            #endregion
            #region TransportComponent to config
            // Business-to-store map for transport components. Stop filters are ignored in the
            // member mapping and rebuilt in the AfterMap. Route filters are converted through the
            // reverse route filter map and then given their parent id and state in the AfterMap.
            // The AfterMap runs after all member maps, so dest.EntityState there already holds its
            // mapped value.
            CreateMap<Calvora.EvtaVel.Transport.TransportComponent, DAL.Entities.TransportComponentConfig>()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .ForMember(dest => dest.DisplayTemplate, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
                .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
                .ForMember(dest => dest.Component, opts => opts.Ignore())
                .ForMember(dest => dest.CloseDisplayWhenNoTrips, opts => opts.MapFrom(src => src.CloseDisplayWhenNoTrips))
                .ForMember(dest => dest.BeforeNextTrips, opts => opts.MapFrom(src => src.BeforeNextTrips))
                .ForMember(dest => dest.AfterLastTrips, opts => opts.MapFrom(src => src.AfterLastTrips))
                // An unchanged component is saved as Modified, so its BeforeTrackAsync sorts the
                // filters built below from the stored ones.
                .ForMember(dest => dest.EntityState, opts => opts.MapFrom(src => src.EntityState == Calvora.Common.EntityState.Unchanged ? Calvora.Common.EntityState.Modified : src.EntityState))
                .ForMember(dest => dest.TransportComponentStopsFilters, opts => opts.Ignore())
                .ForMember(dest => dest.TransportComponentRouteFilters, opts => opts.MapFrom(src => src.RoutesFilters))
                .ForMember(dest => dest.EndAllowedClosingTime, opts => opts.MapFrom(src => src.EndAllowedClosingTime))
                .ForMember(dest => dest.StartAllowedClosingTime, opts => opts.MapFrom(src => src.StartAllowedClosingTime))
                .ForMember(dest => dest.UseServiceDay, opts => opts.MapFrom(src => src.UseServiceDay))
                .AfterMap((src, dest, context) =>
                {
                    // Because the member is ignored above, dest.TransportComponentStopsFilters
                    // here still holds the destination's existing filters. Its argument is read
                    // before the assignment replaces it, so every lookup in the Select sees that
                    // existing list. ToList runs the lookups before CommonUtils.MergeList receives
                    // both lists, and MergeList's result becomes the new list. Each key in
                    // src.StopsFilters yields one new filter object, in source order.
                    dest.TransportComponentStopsFilters = CommonUtils.MergeList<DAL.Entities.TransportComponentStopFilter>(dest.TransportComponentStopsFilters, src.StopsFilters.Select(sf =>
                    {
                        // FirstOrDefault returns null when no existing filter has the key, and the
                        // null-conditional reads then give Id 0. Duplicate stop keys each produce
                        // their own filter, and all of them take the Id of the first match. The
                        // check on dest.EntityState relies on the member map having already turned
                        // Unchanged into Modified.
                        var stopsFilter = dest.TransportComponentStopsFilters.FirstOrDefault(f => f.Stopkey == sf);
                        // State rule. A stop key matched to a stored filter (for example, Id 12)
                        // becomes Modified with Id 12. A new key on a component saved as
                        // Modified becomes Detached with Id 0. Any other new key becomes Added
                        // with Id 0.
                        return new DAL.Entities.TransportComponentStopFilter() { Id = stopsFilter?.Id ?? 0, TransportComponentId = src.Id, Stopkey = sf, EntityState = stopsFilter?.Id > 0 ? Calvora.Common.EntityState.Modified : dest.EntityState == Calvora.Common.EntityState.Modified ? Calvora.Common.EntityState.Detached : Calvora.Common.EntityState.Added };
                    })
                        .ToList());
                    // These route filters were just produced from src.RoutesFilters by the reverse
                    // route filter map, which copies each filter's own TransportComponentId. This
                    // loop overrides that value.
                    foreach (var routeFilter in dest.TransportComponentRouteFilters)
                    {
                        // Points each filter at its parent component. For example, a component
                        // with Id 7 gives every route filter TransportComponentId 7, and new
                        // filters are linked the same way.
                        routeFilter.TransportComponentId = src.Id;
                        // This reads src.EntityState, not the mapped dest value, so route filters
                        // follow the component's original state, with Unknown turned into Added.
                        // For example, an Unchanged component is saved as Modified, its matched
                        // stop filters become Modified, and its route filters stay Unchanged.
                        routeFilter.EntityState = src.EntityState == Calvora.Common.EntityState.Unknown ? Calvora.Common.EntityState.Added : src.EntityState;
                    }
                });
            #endregion
            #region Map route filter between DAL and Transport
            // Maps route filters both ways. FilterType is cast between byte and RouteFilterType.
            // The navigation properties are ignored in both directions, so only
            // TransportComponentId links a filter to its component. After ReverseMap, the
            // store-side members are declared again explicitly, with PreserveReferences applied to
            // the reverse map as well.
            CreateMap<DAL.Entities.TransportComponentRouteFilter, TransportComponentRouteFilter>()
                .PreserveReferences()
                .ForMember(dest => dest.TransportComponentId, opts => opts.MapFrom(src => src.TransportComponentId))
                .ForMember(dest => dest.TransportComponent, opts => opts.Ignore())
                .ForMember(dest => dest.RouteId, opts => opts.MapFrom(src => src.RouteId))
                .ForMember(dest => dest.DirectionId, opts => opts.MapFrom(src => src.DirectionId))
                .ForMember(dest => dest.DirectionName, opts => opts.MapFrom(src => src.DirectionName))
                .ForMember(dest => dest.FilterType, opts => opts.MapFrom(src => (RouteFilterType)src.FilterType))
                .ReverseMap()
                .PreserveReferences()
                .ForMember(dest => dest.RouteId, opts => opts.MapFrom(src => src.RouteId))
                .ForMember(dest => dest.DirectionId, opts => opts.MapFrom(src => src.DirectionId))
                .ForMember(dest => dest.DirectionName, opts => opts.MapFrom(src => src.DirectionName))
                .ForMember(dest => dest.FilterType, opts => opts.MapFrom(src => (byte)src.FilterType))
                .ForMember(dest => dest.TransportComponentId, opts => opts.MapFrom(src => src.TransportComponentId))
                .ForMember(dest => dest.TransportComponentConfig, opts => opts.Ignore());
            #endregion
        }
    }
}
