/*
 * Maps playlists and playlist tags, both ways, between the data-layer entities and the playlist
 * definition model. Nullable database fields become defaults on the way out (transition type None,
 * data group id 0) and turn back into null on the way in. The data group navigation is never
 * copied in either direction. Elements and tags map as collections, and PreserveReferences keeps
 * shared or cyclic objects mapped once.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Playlist;

namespace Calvora.EvtaVel.BusinessLayer.Playlists
{
    public class PlaylistProfile : AutoMapper.Profile
    {
        public PlaylistProfile()
        {
            // Example: an entity with a null DataGroupId and a TransitionType byte of 2 gives
            // DataGroupId 0 and the enum value whose number is 2.
            CreateMap<Calvora.DAL.Entities.Playlist, Calvora.EvtaVel.Playlist.PlaylistDefinition>()
                .PreserveReferences()
                .ForMember(dest => dest.TransitionType, opts => opts.MapFrom(src => src.TransitionType.HasValue ? (Calvora.EvtaVel.Playlist.Transitions.TransitionType)src.TransitionType : Calvora.EvtaVel.Playlist.Transitions.TransitionType.None))
                .ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId.HasValue ? src.DataGroupId.Value : 0))
                .ForMember(dest => dest.DataGroup, opts => opts.Ignore())
                .ForMember(dest => dest.Clips, opts => opts.MapFrom(src => src.PlaylistElements))
                .ForMember(dest => dest.Tags, opts => opts.MapFrom(src => src.PlaylistTags));

            // The DataGroupId rule reverses the defaulting above: 0 or any negative id is stored
            // as null. Members that are ignored are left untouched when mapping onto an existing
            // entity.
            CreateMap<Calvora.EvtaVel.Playlist.PlaylistDefinition, Calvora.DAL.Entities.Playlist>()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.TransitionType, opts => opts.MapFrom(src => (byte)src.TransitionType))
                .ForMember(dest => dest.DataGroup, opts => opts.Ignore())
                .ForMember(dest => dest.DisplayPlaylistsZones, opts => opts.Ignore())
                .ForMember(dest => dest.PlaylistSourceClips, opts => opts.Ignore())
                .ForMember(dest => dest.PlaylistElements, opts => opts.MapFrom(src => src.Clips))
                .ForMember(dest => dest.PlaylistTags, opts => opts.MapFrom(src => src.Tags))
                .ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId > 0 ? src.DataGroupId : (long?)null));

            // The Playlist back-reference is ignored in both directions, so mapping a tag never
            // maps its owning playlist again.
            CreateMap<Calvora.DAL.Entities.PlaylistTag, Calvora.EvtaVel.Playlist.Tag.PlaylistDefinitionTag>().
                PreserveReferences().
                ForMember(dest => dest.Playlist, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Playlist, opts => opts.Ignore());
        }
    }
}
