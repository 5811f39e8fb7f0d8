/*
 * Configures AutoMapper to convert a stored DisplayScenario entity into the display-layer
 * DisplayScenario and back. The forward map and the ReverseMap each carry their own ForMember
 * rules, so a rule applies only to the direction it follows. The reverse direction also inherits
 * member settings from the maps between the listed base interfaces through IncludeBase, and
 * AutoMapper requires those base maps to be registered in the same configuration.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using System.Text.Json;
using TimeZoneConverter;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public class ScenarioProfile : Profile
    {
        /// <summary>
        /// Name, Template and TemplateId are mapped explicitly in both directions. Removing a
        /// reverse ForMember drops that explicit rule for writing entities, while the forward one
        /// still applies when reading them.
        /// </summary>
        public ScenarioProfile()
        {
            // DataGroup is read unmapped and stored when the scenario carries it, and Displays
            // corresponds to PlayerDisplay. PreserveReferences reuses the mapped object for a repeated source, so
            // cyclic graphs don't recurse endlessly.
            CreateMap<DAL.Entities.DisplayScenario, Calvora.EvtaVel.Display.DisplayScenario>()
                .PreserveReferences()
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.Template, opts => opts.MapFrom(src => src.Template))
                .ForMember(dest => dest.TemplateId, opts => opts.MapFrom(src => src.TemplateId))
                .ForMember(dest => dest.Displays, opts => opts.MapFrom(src => src.PlayerDisplay))
                .ForMember(dest => dest.DataGroup, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<Calvora.Common.IBaseEntity, DAL.IDataBaseEntity<DAL.Entities.IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.DataGroup, opts => opts.MapFrom(src => src.DataGroup))
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.Template, opts => opts.MapFrom(src => src.Template))
                .ForMember(dest => dest.TemplateId, opts => opts.MapFrom(src => src.TemplateId))
                .ForMember(dest => dest.PlayerDisplay, opts => opts.MapFrom(src => src.Displays));
        }
    }
}
