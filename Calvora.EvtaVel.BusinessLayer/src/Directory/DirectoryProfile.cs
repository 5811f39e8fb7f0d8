using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.Directory.Wayfinding;
using System.Linq;
#if OTHER_VARIANT // imports of the other variant's maps below: most of these namespaces are in no file of this tree, and Calvora.EvtaVel.Data.Directory would make DirectoryEntry ambiguous here
using Calvora.EvtaVel.BusinessLayer.Directory.Common;
using Calvora.EvtaVel.BusinessLayer.MediaConversion.Common;
using Calvora.EvtaVel.BusinessLayer.VisitorCount.modal;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.MediaConversion;
using Calvora.EvtaVel.Data.TrackingCodes.vue;
using Calvora.EvtaVel.Data.VisitorCount.vue;
using System.Text.Json;
using DirectoryFileMetaData = Calvora.EvtaVel.BusinessLayer.Council.Common.DirectoryFileMetaData;
#endif
using DirectoryLocation = Calvora.DAL.Entities.DirectoryLocation;
namespace Calvora.EvtaVel.BusinessLayer.Directory
{
    /// <summary>
    /// Maps without ForMember rely on AutoMapper's member-name matching.
    /// </summary>
    public class DirectoryProfile : Profile
    {
        public DirectoryProfile()
        {
#if OTHER_VARIANT // another variant of these maps, built on types this tree lacks; not compiled
            CreateMap<DirectoryCategory, DirectoryCategoryDto>();
            CreateMap<DirectoryCategory, DirectoryCategoryCheckDto>();
            CreateMap<DirectoryCategory, SettingsDirectoryCategory>();
            CreateMap<DirectoryCategory, SettingsDirectoryCategoryApp>();
            CreateMap<DirectoryEntry, DirectoryEntryCheckDto>();
            CreateMap<DirectoryEntry, SettingsDirectoryEntry>();
            CreateMap<DirectoryEntry, SettingsDirectoryEntryApp>();
            CreateMap<CreateSettingsDirectoryCategoryDto, DirectoryCategory>();
            CreateMap<DirectoryLocation, DirectoryLocationCheckDto>();
            CreateMap<DirectoryLocation, SettingsDirectoryLocation>();
            CreateMap<DirectoryLocation, SettingsDirectoryLocationApp>();
            CreateMap<CreateSettingsDirectoryLocationDto, DirectoryLocation>();
            CreateMap<DirectoryRoom, DirectoryRoomDto>();
            CreateMap<CreateSettingsDirectoryRoomDto, DirectoryRoom>();
            CreateMap<DirectoryRoom, SettingsDirectoryRoom>();
            CreateMap<DirectoryRoom, SettingsDirectoryRoomApp>();
            CreateMap<DirectoryEntry, DirectoryEntrySpeedDatingDto>();
            CreateMap<DirectoryEntry, DirectoryEntryAgendaLiveDto>();
            CreateMap<DirectoryEntry, DirectoryEntryDto>();
            CreateMap<DirectoryEntry, DirectoryEntrySkyDataDto>();
            CreateMap<DirectoryEntry, DirectoryEntryApiDto>();
            CreateMap<DirectoryEntry, DirectoryEntryLookupDto>();
            // Both descriptions come from the entry's related category and location records.
            CreateMap<DirectoryEntry, VisitorSearchResultDto>()
                .ForMember(dest => dest.categoryDescription, 
                    opt => opt.MapFrom(src => src.DirectoryCategory.Description.ToString()))
                .ForMember(dest => dest.locationDescription, 
                    opt => opt.MapFrom(src => src.DirectoryLocation.Description.ToString()));
            
            CreateMap<DirectoryEntry, DirectoryEntryVisitorCountDto>()
                .ForMember(dest => dest.categoryId, opt => opt.MapFrom(src => src.CategoryId))
                .ForMember(dest => dest.locationId, opt => opt.MapFrom(src => src.LocationId))
                .ForMember(dest => dest.name, opt => opt.MapFrom(src => src.Name));
            CreateMap<CreateSettingsDirectoryEntryDto, DirectoryEntry>();
            CreateMap<EditSettingsDirectoryEntryDto, DirectoryEntry>();
            // List names are cut to their first 25 characters plus "...", while nameLength keeps
            // the full length. For example, a 30-character name shows as 28 characters with
            // nameLength 30. Null or empty names pass through unchanged with nameLength 0.
            CreateMap<DirectoryEntry, DirectoryEntryListDto>()
                .ForMember(dest => dest.nameLength, opt => opt.MapFrom(src => !string.IsNullOrEmpty(src.Name) ? src.Name.Length : 0))
                .ForMember(dest => dest.name, opt => opt.MapFrom(src => !string.IsNullOrEmpty(src.Name) && src.Name.Length > 25 ? src.Name.Substring(0, 25) + "..." : src.Name));
#endif
            // Room ids are flattened from the join rows. A null join collection gives a null list,
            // not an empty one.
            CreateMap<DirectoryFloorPoint, PathPoint>()
                .ForMember(dest => dest.RoomsLink, opt => opt.MapFrom(src =>
                    src.DirectoryRoomFloorPoints != null
                        ? src.DirectoryRoomFloorPoints.Select(d => new PathPointRoomLink { DirectoryRoomId = d.DirectoryRoomId }).ToList()
                        : null))
                .ReverseMap();
            // A missing orientation angle on the linked location becomes 0.
            CreateMap<DirectoryEntry, Calvora.EvtaVel.Data.Directory.DirectoryLocation>().IncludeMembers(src => src.DirectoryLocation)
                .ForMember(dest => dest.MapPointId, opt => opt.MapFrom(src => src.DirectoryLocation.FloorPointId))
                .ForMember(dest => dest.OrientationAngle,
                    opt => opt.MapFrom(src => src.DirectoryLocation.OrientationAngle ?? 0.0m));
            // A directory's entries are read through ParseEntry, which asks for the map of the entry's type;
            // saving maps them back with the directory. The group is stored under the database's own name.
            CreateMap<Calvora.DAL.Entities.Directory, Calvora.EvtaVel.Data.Directory.Directory>()
                .ForMember(dest => dest.AccountGroupId, opt => opt.MapFrom(src => src.GroupAccountId))
                .ForMember(dest => dest.Entries, opt => opt.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.GroupAccountId, opt => opt.MapFrom(src => src.AccountGroupId > 0 ? src.AccountGroupId : null))
                .ForMember(dest => dest.GroupAccount, opt => opt.Ignore())
                .ForMember(dest => dest.DirectoryEntries, opt => opt.MapFrom(src => src.Entries));
            // The entry's type is stored as a byte; each entry type has its own map with these rules.
            CreateMap<DirectoryEntry, Calvora.EvtaVel.Data.Directory.DirectoryEntry>()
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => (Calvora.EvtaVel.Data.Directory.DirectoryElementType)src.Type))
                .ForMember(dest => dest.StartDate, opt => opt.MapFrom(src => src.StartDate ?? System.DateTime.MinValue))
                .ForMember(dest => dest.Directory, opt => opt.Ignore())
                .IncludeAllDerived()
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => (byte)src.Type))
                .ForMember(dest => dest.Directory, opt => opt.Ignore())
                .IncludeAllDerived();
            foreach (var type in new[] { typeof(Calvora.EvtaVel.Data.Directory.DirectoryMap), typeof(Calvora.EvtaVel.Data.Directory.DirectoryStatus) })
            {
                CreateMap(typeof(DirectoryEntry), type);
                CreateMap(type, typeof(DirectoryEntry));
            }
            // The other kinds each keep their members in a row of their own table, which shares the entry's id.
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryBuilding, DirectoryBuilding>(e => e.DirectoryBuilding).ReverseMap();
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryCategory, DirectoryCategory>(e => e.DirectoryCategory).ReverseMap();
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryDock, DirectoryDock>(e => e.DirectoryDock)
                .ForMember(d => d.DirectoryStatusId, opt => opt.MapFrom(src => src.StatusId))
                .ReverseMap()
                .ForMember(d => d.StatusId, opt => opt.MapFrom(src => src.DirectoryStatusId));
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryOffer, DirectoryOffer>(e => e.DirectoryOffer)
                .ForMember(d => d.DirectoryPartnerId, opt => opt.MapFrom(src => src.PartnerId))
                .ForMember(d => d.ImageFile, opt => opt.Ignore())
                .ReverseMap()
                .ForMember(d => d.PartnerId, opt => opt.MapFrom(src => src.DirectoryPartnerId));
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryPartner, DirectoryPartner>(e => e.DirectoryPartner).ReverseMap();
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryRoom, DirectoryRoom>(e => e.DirectoryRoom)
                .ForMember(d => d.DirectoryBuildingId, opt => opt.MapFrom(src => src.BuildingId))
                .ReverseMap()
                .ForMember(d => d.BuildingId, opt => opt.MapFrom(src => src.DirectoryBuildingId));
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryTenant, DirectoryTenant>(e => e.DirectoryTenant)
                .ForMember(d => d.DirectoryTenantRooms, opt => opt.MapFrom(src => src.Rooms))
                .ReverseMap()
                .ForMember(d => d.Rooms, opt => opt.MapFrom(src => src.DirectoryTenantRooms));
            CreateMap<DirectoryTenantRoom, Calvora.EvtaVel.Data.Directory.DirectoryTenantRoom>().ReverseMap();
            Kind<Calvora.EvtaVel.Data.Directory.DirectoryLocation, DirectoryLocation>(e => e.DirectoryLocation, read: false)
                .ForMember(d => d.FloorPointId, opt => opt.MapFrom(src => src.MapPointId))
                .ForMember(d => d.Type, opt => opt.Ignore())
                .ReverseMap();
            CreateMap<DirectoryEntryCategory, Calvora.EvtaVel.Data.Directory.DirectoryEntryCategory>()
                .ForMember(dest => dest.DirectoryEntry, opt => opt.Ignore())
                .ForMember(dest => dest.DirectoryCategory, opt => opt.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.DirectoryEntry, opt => opt.Ignore())
                .ForMember(dest => dest.DirectoryCategory, opt => opt.Ignore());
#if OTHER_VARIANT // another variant of these maps, built on types this tree lacks; not compiled
            // Uses the same room-id flattening as PathPoint: a null join collection yields null.
            CreateMap<DirectoryFloorPoint, RoutePointDto>()
                .ForMember(dest => dest.directoryRoomIds, opt => opt.MapFrom(src =>
                    src.DirectoryRoomFloorPoints != null
                        ? src.DirectoryRoomFloorPoints.Select(d => d.DirectoryRoomId).ToList()
                        : null))
                .ReverseMap();

            // MetaData is parsed as JSON with default serializer options. JsonSerializer throws on
            // a null string or malformed JSON, so one bad record fails the whole mapping.
            CreateMap<DirectoryFile, SettingsDirectoryFile>()
                .ForMember(dest => dest.mediaContent, opt => opt.MapFrom(src => JsonSerializer.Deserialize<MediaContentDescriptor>(src.MetaData, (JsonSerializerOptions)null)));

            CreateMap<DirectoryEntry, CreateSettingsDirectoryEntryDto>();
            // metaData is parsed from the join record's own MetaData with default options, not
            // from the linked DirectoryFile's. It throws on null or malformed JSON.
            CreateMap<DirectoryEntryFile, AssetFile>()
                .ForMember(dest => dest.file, opt => opt.MapFrom(src => src.DirectoryFile))
                .ForMember(dest => dest.metaData, opt => opt.MapFrom(src => JsonSerializer.Deserialize<DirectoryFileMetaData>(src.MetaData, (JsonSerializerOptions)null)));
#endif
        }

        // A kind's own row: reading takes the kind's members from it, and saving fills it from the kind
        // (its id and state are the entry's). Returns the map of the kind to its row.
        private IMappingExpression<TKind, TRow> Kind<TKind, TRow>(System.Linq.Expressions.Expression<System.Func<DirectoryEntry, object>> row, bool read = true)
            where TKind : Calvora.EvtaVel.Data.Directory.DirectoryEntry
        {
            if (read)
                CreateMap<DirectoryEntry, TKind>().IncludeMembers(row);
            CreateMap<TKind, DirectoryEntry>().ForMember(row, opt => opt.MapFrom(src => src));
            return CreateMap<TKind, TRow>(MemberList.None);
        }
    }
}
