/*
 * Converts real-estate components between the DAL entity and the EvtaVel component model in both
 * directions, and converts each filter link to and from the ImmoDataFilter data model. The
 * entity-to-model map turns the links into Filters and then stamps each filter with the
 * component's Id. The model-to-entity map rebuilds the link list after mapping. It reuses links
 * whose filter Id already sits on the destination and sets entity states so saving knows what to
 * insert, keep or delete. Enums are stored as bytes on the entity and cast back when read.
 */
using System.Linq;
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.RealEstate;
using ImmoDataFilter = Calvora.EvtaVel.Data.RealEstate.ImmoDataFilter;
using RealEstateComponent = Calvora.DAL.Entities.RealEstateComponent;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Components;

public class RealEstateComponentProfile : Profile
{
    public RealEstateComponentProfile()
    {
        CreateMap<RealEstateComponent, EvtaVel.Components.RealEstateComponent>()
            .ForMember(dest => dest.TemplateLinkId, opts => opts.MapFrom(src => src.DisplayTemplateId))
            .ForMember(dest => dest.TemplateComponentId, opts => opts.MapFrom(src => src.ComponentId))
            .ForMember(dest => dest.TemplateComponent, opts => opts.MapFrom(src => src.Component))
            .ForMember(dest => dest.Filters, opts => opts.MapFrom(src => src.LinkRealEstateComponentImmoDataFilters))
            .AfterMap((src, dest, context) =>
            {
                // The link-to-filter map ignores RealEstateComponentId, so this loop is what fills
                // it, after Filters has been mapped.
                foreach (var d in dest.Filters) d.RealEstateComponentId = dest.Id;
            });
        CreateMap<EvtaVel.Components.RealEstateComponent, RealEstateComponent>()
            .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
            .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
            .ForMember(dest => dest.DisplayTemplateId, opts => opts.MapFrom(src => src.TemplateLinkId))
            .ForMember(dest => dest.ComponentId, opts => opts.MapFrom(src => src.TemplateComponentId))
            .ForMember(dest => dest.Component, opts => opts.MapFrom(src => src.TemplateComponent))
            // An unchanged component is saved as Modified, so its BeforeTrackAsync sorts the links
            // built below from the stored ones.
            .ForMember(dest => dest.EntityState, opts => opts.MapFrom(src => src.EntityState == EntityState.Unchanged ? EntityState.Modified : src.EntityState))
            .ForPath(
                dest => dest.LinkRealEstateComponentImmoDataFilters,
                opts => opts.Ignore())
            .AfterMap((src, dest) =>
            {
                // The link collection is ignored in member mapping so it can be rebuilt here.
                // ToList runs the Select before the assignment completes, so every lookup below
                // still sees the destination's previous links. Stored links whose filter is absent
                // from src.Filters drop out of the new list.
                dest.LinkRealEstateComponentImmoDataFilters = src.Filters.Select(
                    sf =>
                    {
                        // Matching is by filter Id, so a filter with Id 0 matches only a stored
                        // link whose filter Id is also 0.
                        var match = dest.LinkRealEstateComponentImmoDataFilters.FirstOrDefault(
                            f => f.ImmoDataFilter.Id == sf.Id);
                        // Example: a filter matching stored link 12 keeps Id 12 and becomes
                        // Unchanged. With no match on a deleted component, it gets Id 0 and
                        // Deleted. Otherwise it gets Id 0 and Added.
                        var link = new LinkRealEstateComponentImmoDataFilter()
                        {
                            Id = match?.Id ?? 0,
                            RealEstateComponentId = src.Id,
                            ImmoDataFilter = match?.ImmoDataFilter ?? new DAL.Entities.ImmoDataFilter()
                            {
                                Id = sf.Id,
                                FilterCondition = (byte)sf.FilterCondition,
                                FilterValue = sf.FilterValue,
                                ObjectType = (byte)sf.ObjectType
                            },
                            ImmoDataFilterId = sf.Id,
                            EntityState = match?.Id > 0
                                ? EntityState.Unchanged
                                : src.EntityState == EntityState.Deleted
                                    ? EntityState.Deleted
                                    : EntityState.Added,
                        };
                        // The filter follows its link's state, so a new filter is inserted
                        // together with its link and a matched one is left as it is.
                        link.ImmoDataFilter.EntityState = link.EntityState;
                        return link;
                    })
                    .ToList();
            });

        // Casts the byte columns back to the enum types. Clip and component references are
        // ignored, so read-side filters carry only their own values until the AfterMap above sets
        // the component Id.
        CreateMap<LinkRealEstateComponentImmoDataFilter, ImmoDataFilter>()
            .ForMember(
                dest => dest.ObjectType,
                opts => opts.MapFrom(src => (ImmoFilterObjectType)src.ImmoDataFilter.ObjectType))
            .ForMember(
                dest => dest.FilterValue,
                opts => opts.MapFrom(src => src.ImmoDataFilter.FilterValue))
            .ForMember(
                dest => dest.FilterCondition,
                opts => opts.MapFrom(src => (ImmoFilterCondition)src.ImmoDataFilter.FilterCondition))
            .ForMember(
                dest=> dest.Id,
                opts => opts.MapFrom(src => src.ImmoDataFilter.Id))
            .ForMember(
                dest => dest.RealEstateClipId,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.RealEstateClip,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.RealEstateComponent,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.RealEstateComponentId,
                opts => opts.Ignore())
            ;
        // ForPath writes into the nested ImmoDataFilter, and ImmoDataFilterId mirrors the same Id.
        // The component reference and its Id are left for the caller or the component map to set.
        CreateMap<ImmoDataFilter, LinkRealEstateComponentImmoDataFilter>()
            .ForPath(
                dest => dest.ImmoDataFilter.FilterCondition,
                opts => opts.MapFrom(src => (byte)src.FilterCondition))
            .ForPath(
                dest => dest.ImmoDataFilter.FilterValue,
                opts => opts.MapFrom(src => src.FilterValue))
            .ForPath(
                dest => dest.ImmoDataFilter.ObjectType,
                opts => opts.MapFrom(src => (byte)src.ObjectType))
            .ForPath(
                dest => dest.ImmoDataFilter.Id,
                opts => opts.MapFrom(src => src.Id))
            .ForMember(
                dest => dest.RealEstateComponent,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.RealEstateComponentId,
                opts => opts.Ignore())
            .ForMember(
                dest => dest.ImmoDataFilterId,
                opts => opts.MapFrom(src => src.Id));
    }
}
