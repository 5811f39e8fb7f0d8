/*
 * Converts file records, file groups and file group versions between database entity classes and
 * business-layer classes, in both directions, as an AutoMapper profile. The entity side stores
 * optional foreign keys as nullable longs and enum values as bytes, while the business side uses 0
 * for a missing id and typed enums, so each map translates between the two forms. Every map calls
 * PreserveReferences, so a source instance met twice in one mapping yields the same destination
 * instance.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;

namespace Calvora.EvtaVel.BusinessLayer.Fonts;

public class FilesProfile : Profile
{
  public FilesProfile()
  {
    // Null DataGroupId or FileGroupId becomes 0, and a present value passes through, so null gives
    // 0 and 42 gives 42. Status is cast from its stored byte to FileStatus. DataGroup and BitDepth
    // are left at the destination's defaults.
    CreateMap<DAL.Entities.File, EvtaVel.Files.File>()
      .PreserveReferences()
      //Ignore Data group
      .ForMember(dest => dest.DataGroup, opts => opts.Ignore())
      .ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId.HasValue ? src.DataGroupId.Value : 0))
      .ForMember(dest => dest.FileGroupId, opts => opts.MapFrom(src => src.FileGroupId.HasValue ? src.FileGroupId.Value : 0))
      .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (EvtaVel.Files.FileStatus)src.Status))
      .ForMember(dest => dest.BitDepth, opts => opts.Ignore());

    // Any id of 0 or below becomes null, so the 0 produced by the map above goes back to null.
    // IncludeBase pulls in the member settings of the maps between the named interfaces, which
    // must be registered in the same configuration. Every navigation collection is ignored, so
    // mapping a business file never builds or replaces related rows, and LastUserId and the Iuser
    // fields keep whatever the destination already holds.
    CreateMap<EvtaVel.Files.File, DAL.Entities.File>()
      .PreserveReferences()
      .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
      .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
      //Ignore Data group
      .ForMember(dest => dest.DataGroup, opts => opts.Ignore())
      .ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId > 0 ? src.DataGroupId : (long?)null))
      .ForMember(dest => dest.FileGroupId, opts => opts.MapFrom(src => src.FileGroupId > 0 ? src.FileGroupId : (long?)null))
      .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (byte)src.Status))
      .ForMember(dest => dest.LastUserId, opts => opts.Ignore())
      .ForMember(dest => dest.Iuser, opts => opts.Ignore())
      .ForMember(dest => dest.IuserId, opts => opts.Ignore())
      .ForMember(dest => dest.DataGroup, opts => opts.Ignore())
      .ForMember(dest => dest.ExternalDataClips, opts => opts.Ignore())
      .ForMember(dest => dest.ExternalDataClipsDataNa, opts => opts.Ignore())
      .ForMember(dest => dest.FileClips, opts => opts.Ignore())
      .ForMember(dest => dest.TemplateDatasources, opts => opts.Ignore())
      .ForMember(dest => dest.TemplateFiles, opts => opts.Ignore())
      .ForMember(dest => dest.WebComponentConfigs, opts => opts.Ignore())
      .ForMember(dest => dest.MessageInputValues, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryFloors, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryFloorsRotated90, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryFloorsRotated180, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryFloorsRotated270, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryRooms, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryDirections, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryOffers, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryPartnersLogoEnFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryPartnersLogoFrFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryPartnersContactEnFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryPartnersContactFrFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryTenantsLogoEnFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryTenantsLogoFrFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryPartnersImageEnFiles, opts => opts.Ignore())
      .ForMember(dest => dest.DirectoryPartnersImageFrFiles, opts => opts.Ignore())
      .ForMember(dest => dest.ParkingClips, opts => opts.Ignore())
      .ForMember(dest => dest.Office365Clips, opts => opts.Ignore())
      .ForMember(dest => dest.ExternalDataComponentConfigs, opts => opts.Ignore())
      .ForMember(dest => dest.TransportMessageItemContents, opts => opts.Ignore())
      .ForMember(dest => dest.TextToSpeechComponentConfigs, opts => opts.Ignore())
      .ForMember(dest => dest.ClipDynamicInputValues, opts => opts.Ignore())
      .ForMember(dest => dest.PlayerDisplayModelDynamicInputValues, opts => opts.Ignore())
      .ForMember(dest => dest.PlayerUrgentMessageConfigInputValues, opts => opts.Ignore());

    //Map FileGroup entities
    CreateMap<DAL.Entities.FileGroup, EvtaVel.Files.FileGroup>()
      .PreserveReferences()
      .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (EvtaVel.Files.FileStatus)src.Status))
      .ForMember(dest => dest.Versions, opts => opts.MapFrom(src => src.FileGroupsVersions));
    // Versions is mapped into FileGroupsVersions through the FileGroupVersion map below. Files is
    // ignored, so a group mapped to an entity carries no file rows.
    CreateMap<EvtaVel.Files.FileGroup, DAL.Entities.FileGroup>()
      .PreserveReferences()
      .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
      .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
      .ForMember(dest => dest.Status, opts => opts.MapFrom(src => (byte)src.Status))
      .ForMember(dest => dest.Files, opts => opts.Ignore())
      .ForMember(dest => dest.FileGroupsVersions, opts => opts.MapFrom(src => src.Versions));

    //FileGroupVersion
    CreateMap<DAL.Entities.FileGroupVersion, EvtaVel.Files.FileGroupVersion>()
      .PreserveReferences()
      .ForMember(dest => dest.FileType, opts => opts.MapFrom(src => (EvtaVel.Files.FileType)src.FileType))
      .ForMember(dest => dest.FileGroup, opts => opts.Ignore())
      .ForMember(dest => dest.VideoPreset, opts => opts.MapFrom(src => (MediaConversion.VideoPreset?)src.VideoPreset));
    // FileType and VideoPreset are cast to byte, and a null preset stays null. The FileGroup
    // back-reference is ignored in both directions, so a version mapped inside a group's list does
    // not point back to its group. Unlike the file and group maps, this one includes only the
    // IBaseEntity base and not the date base.
    CreateMap<EvtaVel.Files.FileGroupVersion, DAL.Entities.FileGroupVersion>()
      .PreserveReferences()
      .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
      .ForMember(dest => dest.FileType, opts => opts.MapFrom(src => (byte)src.FileType))
      .ForMember(dest => dest.FileGroup, opts => opts.Ignore())
      .ForMember(dest => dest.VideoPreset, opts => opts.MapFrom(src => (byte?)src.VideoPreset));
  }
}
