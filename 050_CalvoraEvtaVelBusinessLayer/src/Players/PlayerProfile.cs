using AutoMapper;
using Calvora.Common.Hardware.Display;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.CzLed;
using Calvora.EvtaVel.Display.LedNet;
using Calvora.EvtaVel.Display.Watchdog;
using Calvora.EvtaVel.Products.Player;
using Calvora.ServerFileStore;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    using Player = Calvora.DAL.Entities.Player;
    public class PlayerProfile : Profile
    {
        public PlayerProfile()
        {
            // A record with monitoring switched off (MonitoringEnabled is 0) always reads as
            // Inactive, whatever status is stored. A null stored status reads as New.
            CreateMap<Player, PlayerDefinition>()
            .ForMember(opts => opts.PlayerStatus, opt => opt.MapFrom(src => src.MonitoringEnabled == 0 ? PlayerStatus.Inactive : src.PlayerStatus != null ? (PlayerStatus)src.PlayerStatus : PlayerStatus.New));

            // A null ConfigurationType maps to EDisplayModel.None.
            CreateMap<PlayerDisplay, DisplayDefinition>()
                .ForMember(opts => opts.ComConfig,
                           opts => opts.MapFrom(src => src.ConfigurationType != null ? (EDisplayModel)src.ConfigurationType : EDisplayModel.None));

            // Each "as" cast yields null unless the configuration is of that type, so usually only
            // one of the three config members gets a value.
            CreateMap<DisplayDefinition, PlayerDisplay>()
                .ForMember(opts => opts.DisplayConfigCzled,
                           opt => opt.MapFrom(src => src.DisplayMonitoringConfiguration as DisplayConfigCzLed))
                .ForMember(opts => opts.DisplayConfigLedNet,
                           opts => opts.MapFrom(src => src.DisplayMonitoringConfiguration as Calvora.EvtaVel.Display.LedNet.DisplayConfigLedNet))
                .ForMember(opts => opts.DisplayConfigWatchdog,
                           opts => opts.MapFrom(src => src.DisplayMonitoringConfiguration as Calvora.EvtaVel.Display.Watchdog.DisplayConfigWatchdog));

            // Schedules are taken from the linked recurrence-option rows.
            CreateMap<PlayerDisplayTemplate, DisplayTemplateLink>()
               .ForMember(opts => opts.Schedules, src => src.MapFrom(src => src.LinkDisplayModelRecurrenceOptions.Select(r => r.RecurrenceOption)));

            // Components are sorted into six lists by ComponentType. A component whose type is
            // not listed here lands in none of them.
            CreateMap<DisplayTemplateLink, PlayerDisplayTemplate>()
               .ForMember(opts => opts.ExternalDataComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.ExternalData)))
               .ForMember(opts => opts.WebComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.WebComponent)))
               .ForMember(opts => opts.DirectoryComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.Directory)))
               .ForMember(opts => opts.MotionDetectionComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.MotionDetection)))
               .ForMember(opts => opts.TextToSpeechComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.TextToSpeech)))
               .ForMember(opts => opts.TransportComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.Transport)));

            // TimeDifference is in milliseconds, so 250 becomes a TimeDifference of 0.25 seconds, and
            // null stays null. A missing FreeRamNum becomes 0.
            CreateMap<Playerhealth, PlayerHealth>()
                .ForMember(opts => opts.TimeDifference, src => src.MapFrom(src => src.TimeDifference.HasValue ? TimeSpan.FromMilliseconds(src.TimeDifference.Value) : (TimeSpan?)null))
                .ForMember(opts => opts.FreeRam, opts => opts.MapFrom(src => src.FreeRamNum ?? 0))
                .ForMember(opts => opts.WirelessConnectionType, opts => opts.MapFrom(src => src.WirelessConnectionType != null ? (WirelessConnectionType?)src.WirelessConnectionType : null))
                .ForMember(opts => opts.WirelessConnectionStatus, opts => opts.MapFrom(src => src.WirelessConnectionStatus != null ? (WirelessConnectionStatus?)src.WirelessConnectionStatus : null));
        }
    }
}
