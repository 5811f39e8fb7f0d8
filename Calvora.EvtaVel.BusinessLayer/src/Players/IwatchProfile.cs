/*
 * Sets up two-way AutoMapper mappings between the data-layer player command, command result and
 * player config entities and their product-layer counterparts, with each reverse direction
 * declared through ReverseMap. The command map fills its Results collection through the result
 * map, so both must be registered in the same configuration. Back-references to the player and
 * command are ignored, and PreserveReferences lets object graphs that still refer back to the same
 * instance map without endless recursion.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Products.Player;
using PlayerCommand = Calvora.EvtaVel.Products.Player.PlayerCommand;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    /// <summary>
    /// Registered as an AutoMapper Profile, so its maps take effect only when the profile is added
    /// to a mapper configuration.
    /// </summary>
    public class IwatchProfile : Profile
    {
        public IwatchProfile()
        {
            // Result fields carry different names on each side, Date against DateTime and
            // CommandId against PlayerCommandId, so each direction renames them explicitly and
            // leaves the command navigation unset.
            CreateMap<PlayerCommandsResult, PlayerCommandResult>()
                .ForMember(dest => dest.DateTime, opts => opts.MapFrom(r => r.Date))
                .ForMember(dest => dest.PlayerCommand, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerCommandId, opts => opts.MapFrom(src => src.CommandId))
                .PreserveReferences()
                .ReverseMap()
               .ForMember(dest => dest.Date, opts => opts.MapFrom(src => src.DateTime))
               .ForMember(dest => dest.Command, opts => opts.Ignore())
               .ForMember(dest => dest.CommandId, opts => opts.MapFrom(src => src.PlayerCommandId))
               .PreserveReferences();


            // State is stored as an int and cast to PlayerCommandState, and back to int on the
            // reverse map. LastExecuted is the Date of the newest result: for results dated
            // earlier and later, ordering by Date descending puts the later one first.
            CreateMap<Calvora.DAL.Entities.PlayerCommand, PlayerCommand>()
                .ForMember(dest => dest.Player, opts => opts.Ignore())
                .ForMember(dest => dest.CommandType, opts => opts.MapFrom(src => src.CommandData))
                .ForMember(dest => dest.Results, opts => opts.MapFrom(s => s.PlayerCommandsResults))
                .ForMember(dest => dest.CommandState, opts => opts.MapFrom(src => (PlayerCommandState)src.State))
                .ForMember(dest => dest.LastExecuted, opts => opts.MapFrom(c => c.PlayerCommandsResults.OrderByDescending(c => c.Date).FirstOrDefault().Date))
                .PreserveReferences()
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.CommandData, opts => opts.MapFrom(src => src.CommandType))
                .ForMember(dest => dest.State, opts => opts.MapFrom(src => src.CommandState))
                .ForMember(dest => dest.PlayerCommandsResults, opts => opts.MapFrom(s => s.Results))
                .ForMember(dest => dest.State, opts => opts.MapFrom(s => (int)s.CommandState))
                .PreserveReferences();

            // The config shares its id with the player; the player itself is not mapped.
            CreateMap<Calvora.DAL.Entities.IwatchPlayerConfig, Calvora.EvtaVel.Products.Player.IwatchPlayerConfig>()
                .ForMember(dest => dest.Player, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>();
        }

    }
}
