/*
 * Sets up AutoMapper mappings both ways between the data-layer Tag entity and TagDefinition,
 * copying the account group id under its other name and leaving the group objects unmapped.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Playlist.Tag;

namespace Calvora.EvtaVel.BusinessLayer.Playlists.Tag;

public class TagProfile : Profile
{
    public TagProfile()
    {
        // Settings after ReverseMap apply only to the definition-to-entity direction, so the id
        // rename is repeated there.
        CreateMap<DAL.Entities.Tag, TagDefinition>()
            .PreserveReferences()
            .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.GroupAccountId))
            .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
            .ReverseMap()
            .PreserveReferences()
            .IncludeBase<Calvora.Common.IBaseEntity,DAL.IDataBaseEntity<IxraNix>>()
            .ForMember(dest => dest.GroupAccountId, opts => opts.MapFrom(src => src.AccountGroupId))
            .ForMember(dest => dest.GroupAccount, opts => opts.Ignore());
    }
}
