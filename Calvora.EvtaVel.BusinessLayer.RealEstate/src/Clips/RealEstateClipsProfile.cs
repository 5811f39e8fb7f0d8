/*
 * Converts in both directions between a stored playlist element, whose ImmoClip holds the real
 * estate settings and filter links, and the RealEstateClip model. When reading, each ImmoClip
 * field is lifted onto the clip, and its filter links go through the link-to-filter map, which
 * takes the filter's own id rather than the link's. When writing, the scalar ImmoClip fields are
 * set by path. The links are then rebuilt after mapping by matching each model filter, by filter
 * id, to a link the destination already holds, so matched links keep their ids and unmatched
 * filters get new links.
 */
using System.Linq;
using AutoMapper;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using ImmoDataFilter = Calvora.EvtaVel.Data.RealEstate.ImmoDataFilter;
using ImmoDataFilterEntity = Calvora.DAL.Entities.ImmoDataFilter;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Clips
{
    public class RealEstateClipsProfile : Profile
    {
        public RealEstateClipsProfile()
        {
            // The sub type is passed to the RealEstateClip constructor, cast from the element's
            // stored SubType value to PlaylistClipSubType.
            CreateMap<PlaylistElement, RealEstateClip>()
                .ForCtorParam("subType", opts => opts.MapFrom(src => (PlaylistClipSubType) src.SubType))
                .ForMember(dest => dest.TemplateId, opts => opts.MapFrom(src => src.ImmoClip.TemplateId))
                .ForMember(dest => dest.Template, opts => opts.MapFrom(src => src.ImmoClip.Template))
                .ForMember(dest => dest.UseTemplateFilters, opts => opts.MapFrom(src => src.ImmoClip.UseTemplateFilters))
                .ForMember(dest => dest.Filters, opts => opts.MapFrom(src => src.ImmoClip.LinkImmoClipDataFilters))
                .ForMember(dest => dest.ClipDataOrderBy, opts => opts.MapFrom(src => (ImmoOrderBy) (src.ImmoClip.ClipDataOrderBy ?? 0)))
                .AfterMap((src, dest, context) =>
                {
                    // The link-to-filter map ignores RealEstateClipId, so each mapped filter gets
                    // the clip's id here, once Id has been mapped onto the clip.
                    foreach (var filter in dest.Filters)
                    {
                        filter.RealEstateClipId = dest.Id;
                    }
                });

            // The ImmoClip shares the element's id. The flag is stored as 1 or 0, and the enums
            // are stored as bytes. An unchanged clip's ImmoClip is saved as Modified, so its
            // BeforeTrackAsync sorts the links built below from the stored ones.
            CreateMap<RealEstateClip, PlaylistElement>()
                .ForPath(dest => dest.ImmoClip.Id, opts => opts.MapFrom(src => src.Id))
                .ForPath(dest => dest.ImmoClip.EntityState, opts => opts.MapFrom(src => src.EntityState == EntityState.Unchanged ? EntityState.Modified : src.EntityState))
                .ForPath(dest => dest.ImmoClip.TemplateId, opts => opts.MapFrom(src => src.TemplateId))
                .ForPath(dest => dest.ImmoClip.Template, opts => opts.MapFrom(src => src.Template))
                .ForPath(dest => dest.ImmoClip.PlaylistElementId, opts => opts.MapFrom(src => src.Id))
                .ForPath(dest => dest.ImmoClip.ClipDataOrderBy, opts => opts.MapFrom(src => (byte) src.ClipDataOrderBy))
                .ForPath(dest => dest.ImmoClip.ImmoSubType, opts => opts.MapFrom(src => (byte) src.ClipSubType))
                .ForPath(dest => dest.ImmoClip.UseTemplateFilters, opts => opts.MapFrom(src => src.UseTemplateFilters ? 1 : 0))
                .ForPath(dest => dest.ImmoClip.LinkImmoClipDataFilters, opts => opts.Ignore())
                .AfterMap((src, dest, context) =>
                {
                    // Each model filter becomes exactly one link. A filter that is no longer in
                    // the model gets no link in the new list.
                    dest.ImmoClip.LinkImmoClipDataFilters = src.Filters.Select(sf => {
                        // Example: model filter 7, with a held link whose filter id is 7 and whose
                        // link id is 12, yields link 12 reusing that filter entity, marked
                        // Modified. Model filter 9, with no match, yields link 0 with a new filter
                        // entity 9, marked Added.
                        var match = dest.ImmoClip.LinkImmoClipDataFilters.FirstOrDefault(f => f.ImmoDataFilter.Id == sf.Id);
                        var link = new LinkImmoClipDataFilter
                        {
                            Id = match?.Id ?? 0,
                            ImmoClipId = src.Id,
                            ImmoDataFilter = match?.ImmoDataFilter ?? new ImmoDataFilterEntity
                            {
                                Id = sf.Id,
                                FilterCondition = (byte)sf.FilterCondition,
                                FilterValue = sf.FilterValue,
                                ObjectType = (byte)sf.ObjectType
                            },
                            ImmoDataFilterId = sf.Id
                        };
                        // A link that already has a stored id is Changed. A filter with no stored
                        // link is New, unless the clip itself is Deleted.
                        link.EntityState = link.Id > 0 ? EntityState.Modified : (src.EntityState == EntityState.Deleted ? EntityState.Deleted : EntityState.Added);
                        // The filter entity takes the link's state. A reused filter is therefore
                        // saved as Modified, and a new one is inserted along with its link.
                        link.ImmoDataFilter.EntityState = link.EntityState;
                        return link;
                    }).ToList();
                });

            // Id comes from the linked filter rather than from the link, which is the value the
            // match in the reverse map compares against.
            CreateMap<LinkImmoClipDataFilter, ImmoDataFilter>()
                .ForMember(dest => dest.ObjectType, opts => opts.MapFrom(src => (ImmoFilterObjectType)src.ImmoDataFilter.ObjectType))
                .ForMember(dest => dest.FilterValue, opts => opts.MapFrom(src => src.ImmoDataFilter.FilterValue))
                .ForMember(dest => dest.RealEstateClipId, opts => opts.Ignore())
                .ForMember(dest => dest.RealEstateClip, opts => opts.Ignore())
                .ForMember(dest => dest.RealEstateComponent, opts => opts.Ignore())
                .ForMember(dest => dest.RealEstateComponentId, opts => opts.Ignore())
                .ForMember(dest => dest.FilterCondition, opts => opts.MapFrom(src => (ImmoFilterCondition)src.ImmoDataFilter.FilterCondition))
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.ImmoDataFilter.Id));

            // Filter entities and model filters map both ways, with the enums read from and
            // written back as bytes. The model's clip and component references are left untouched
            // by this map.
            CreateMap<ImmoDataFilterEntity, ImmoDataFilter>()
                .ForMember(dest => dest.ObjectType, opts => opts.MapFrom(src => (ImmoFilterObjectType)src.ObjectType))
                .ForMember(dest => dest.FilterCondition, opts => opts.MapFrom(src => (ImmoFilterCondition)src.FilterCondition))
                .ForMember(dest => dest.RealEstateClipId, opts => opts.Ignore())
                .ForMember(dest => dest.RealEstateClip, opts => opts.Ignore())
                .ForMember(dest => dest.RealEstateComponent, opts => opts.Ignore())
                .ForMember(dest => dest.RealEstateComponentId, opts => opts.Ignore())
                .ReverseMap()
                .ForMember(dest => dest.ObjectType, opts => opts.MapFrom(src => (byte) src.ObjectType))
                .ForMember(dest => dest.FilterCondition, opts => opts.MapFrom(src => (byte) src.FilterCondition));
        }
    }
}
