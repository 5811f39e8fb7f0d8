/*
 * Registers two-way AutoMapper maps between four per-model current-values types and one shared
 * DisplayMonitoringValues shape, and between three display configuration types and their
 * same-named counterparts. Each forward map copies what its source carries, stamps Type with a
 * fixed EDisplayModel value and explicitly ignores every other member it leaves out. Each reverse
 * map casts the status enum back to a byte, never fills the Display member, and pulls shared
 * member configuration from base maps through IncludeBase. The profile holds no state; the maps
 * take effect once AutoMapper builds its configuration with it.
 */
using System;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.CzLed;
using Calvora.EvtaVel.Display.LedNet;
using Calvora.EvtaVel.Display.Watchdog;

namespace Calvora.EvtaVel.BusinessLayer.Player.Display
{

    /// <summary>
    /// AutoMapper profile whose whole behaviour is the map registration done in its constructor;
    /// adding it to a mapper configuration is what makes these conversions available.
    /// </summary>
    public class DisplayMonitoringProfile : Profile
    {
        /// <summary>
        /// All maps are declared here because AutoMapper profiles register their maps while being
        /// constructed. Members not named in a map are matched by name, so a member listed neither
        /// as MapFrom nor Ignore still gets copied when source and destination share that name.
        /// Brightness in the CZLED map is one example.
        /// </summary>
        public DisplayMonitoringProfile()
        {
            // CZLED readings. A null OperationStatus becomes enum value 0, and the reverse map
            // stores that as byte 0, so a missing status comes back as 0, not null. Temperatures
            // and humidity become decimals going forward. Going back, Convert.ToInt32 rounds them
            // to the nearest integer, with halves going to the even neighbour: 21.4 becomes 21,
            // 21.5 becomes 22 and 22.5 becomes 22. A null stays null in both directions because of
            // the HasValue checks. Dewpoint and the battery, charger, solar and load members are
            // ignored here.
            CreateMap<DisplayConfigCzledcurrentValues, DisplayMonitoringValues>()
                .PreserveReferences()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => src.OperationStatus.HasValue ? (DisplaySensorStatusResponse)(src.OperationStatus.Value) : (DisplaySensorStatusResponse)0))
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalTemperature, opts => opts.MapFrom(src => src.ExternalTemperature.HasValue ? Convert.ToDecimal(src.ExternalTemperature) : (decimal?)null))
                .ForMember(dest => dest.Humidity, opts => opts.MapFrom(src => src.Humidity.HasValue ? Convert.ToDecimal(src.Humidity) : (decimal?)null))
                .ForMember(dest => dest.InternalTemperature, opts => opts.MapFrom(src => src.InternalTemperature.HasValue ? Convert.ToDecimal(src.InternalTemperature) : (decimal?)null))
                .ForMember(dest => dest.PlayerDescription, opts => opts.Ignore())
                .ForMember(dest => dest.SiteName, opts => opts.Ignore())
                .ForMember(dest => dest.ResponseDetails, opts => opts.Ignore())
                .ForMember(dest => dest.CaptureDate, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerId, opts => opts.Ignore())
                .ForMember(dest => dest.Dewpoint, opts => opts.Ignore())
                .ForMember(dest => dest.LightSensorValue, opts => opts.Ignore())
                .ForMember(dest => dest.Uptime, opts => opts.Ignore())
                .ForMember(dest => dest.OperatingHours, opts => opts.Ignore())
                .ForMember(dest => dest.CpuTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.LightSensorStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargerTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryChargeLevel, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryCurrent, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryMinVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryMaxVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.LoadPower, opts => opts.Ignore())
                .ForMember(dest => dest.LoadStatus, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargerStatus, opts => opts.Ignore())
                .ForMember(dest => dest.SolarPanelStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargingStatus, opts => opts.Ignore())
                .ForMember(dest => dest.SolarPanelPower, opts => opts.Ignore())
                .ForMember(dest => dest.CommunicationMode, opts => opts.Ignore())
                .ForMember(dest => dest.IsWet, opts => opts.Ignore())
                .ForMember(dest => dest.IsDoorOpened, opts => opts.Ignore())
                .ForMember(dest => dest.OnDemand, opts => opts.Ignore())
                .ForMember(dest => dest.Exception, opts => opts.Ignore())
                .ForMember(dest => dest.Type, opts => opts.MapFrom(src => EDisplayModel.CZLED))
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => (byte)src.OperationStatus))
                .ForMember(dest => dest.Display, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalTemperature, opts => opts.MapFrom(src => src.ExternalTemperature.HasValue ? Convert.ToInt32(src.ExternalTemperature) : (int?)null))
                .ForMember(dest => dest.Humidity, opts => opts.MapFrom(src => src.Humidity.HasValue ? Convert.ToInt32(src.Humidity) : (int?)null))
                .ForMember(dest => dest.InternalTemperature, opts => opts.MapFrom(src => src.InternalTemperature.HasValue ? Convert.ToInt32(src.InternalTemperature) : (int?)null))
                ;

            // Watchdog readings use the same null-to-0 status rule as the CZLED map, but they have
            // no numeric conversions. External temperature, humidity and dewpoint are not listed,
            // so they are copied by name with no rounding in either direction. Brightness and
            // InternalTemperature are ignored, so they stay unset on the shared model. The reverse
            // map only recasts the status and skips Display.
            CreateMap<DisplayConfigWatchdogCurrentValues, DisplayMonitoringValues>()
                .PreserveReferences()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => src.OperationStatus.HasValue ? (DisplaySensorStatusResponse)(src.OperationStatus.Value) : (DisplaySensorStatusResponse)0))
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerDescription, opts => opts.Ignore())
                .ForMember(dest => dest.SiteName, opts => opts.Ignore())
                .ForMember(dest => dest.ResponseDetails, opts => opts.Ignore())
                .ForMember(dest => dest.CaptureDate, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerId, opts => opts.Ignore())
                .ForMember(dest => dest.Brightness, opts => opts.Ignore())
                .ForMember(dest => dest.InternalTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.LightSensorValue, opts => opts.Ignore())
                .ForMember(dest => dest.Uptime, opts => opts.Ignore())
                .ForMember(dest => dest.OperatingHours, opts => opts.Ignore())
                .ForMember(dest => dest.CpuTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.LightSensorStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargerTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryChargeLevel, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryCurrent, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryMinVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryMaxVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.LoadPower, opts => opts.Ignore())
                .ForMember(dest => dest.LoadStatus, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargerStatus, opts => opts.Ignore())
                .ForMember(dest => dest.SolarPanelStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargingStatus, opts => opts.Ignore())
                .ForMember(dest => dest.SolarPanelPower, opts => opts.Ignore())
                .ForMember(dest => dest.CommunicationMode, opts => opts.Ignore())
                .ForMember(dest => dest.IsWet, opts => opts.Ignore())
                .ForMember(dest => dest.IsDoorOpened, opts => opts.Ignore())
                .ForMember(dest => dest.OnDemand, opts => opts.Ignore())
                .ForMember(dest => dest.Exception, opts => opts.Ignore())
                .ForMember(dest => dest.Type, opts => opts.MapFrom(src => EDisplayModel.WatchdogAttached))
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => (byte)src.OperationStatus))
                .ForMember(dest => dest.Display, opts => opts.Ignore())
                ;

            // LedNet readings cast OperationStatus directly, with no null check, so the source
            // value is used as is. CaptureDate is taken from the row's CreationDate. Unlike the
            // other three maps, this one leaves the battery, charger, solar, load, CPU temperature
            // and communication members to name matching. Meanwhile it ignores the environmental
            // ones: temperatures, humidity, dewpoint, brightness and light sensor. The reverse map
            // sets CpuTemperature explicitly from the same-named member, recasts the status to a
            // byte and skips Display.
            CreateMap<DisplayConfigLedNetcurrentValues, DisplayMonitoringValues>()
                .PreserveReferences()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => (DisplaySensorStatusResponse)src.OperationStatus))
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ForMember(dest => dest.ResponseDetails, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerId, opts => opts.Ignore())
                .ForMember(dest => dest.Brightness, opts => opts.Ignore())
                .ForMember(dest => dest.InternalTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.ExternalTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.Humidity, opts => opts.Ignore())
                .ForMember(dest => dest.Dewpoint, opts => opts.Ignore())
                .ForMember(dest => dest.LightSensorValue, opts => opts.Ignore())
                .ForMember(dest => dest.Uptime, opts => opts.Ignore())
                .ForMember(dest => dest.OperatingHours, opts => opts.Ignore())
                .ForMember(dest => dest.IsWet, opts => opts.Ignore())
                .ForMember(dest => dest.IsDoorOpened, opts => opts.Ignore())
                .ForMember(dest => dest.OnDemand, opts => opts.Ignore())
                .ForMember(dest => dest.Type, opts => opts.MapFrom(src => EDisplayModel.LedNet))
                .ForMember(dest => dest.CaptureDate, opts => opts.MapFrom(src => src.CreationDate))
                .ForMember(dest => dest.PlayerDescription, opts => opts.Ignore())
                .ForMember(dest => dest.SiteName, opts => opts.Ignore())
                .ForMember(dest => dest.Exception, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => (byte)src.OperationStatus))
                .ForMember(dest => dest.CpuTemperature, opts => opts.MapFrom(src => src.CpuTemperature))
                .ForMember(dest => dest.Display, opts => opts.Ignore())
                ;

            // Teleste readings store uptime as a count of minutes, which becomes a TimeSpan going
            // forward. For example, 90 becomes 1 hour 30 minutes, and TotalMinutes turns it back
            // into 90. A null uptime on the shared model is written back as 0. LightSensor on the
            // row corresponds to LightSensorValue on the shared model, in both directions.
            // CaptureDate comes from CreationDate. IsDoorOpened is not ignored, so it is copied by
            // name, while every battery and solar member is ignored. Humidity and Brightness are
            // mapped explicitly both ways.
            CreateMap<DisplayConfigTelestecurrentValues, DisplayMonitoringValues>()
                .PreserveReferences()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => (DisplaySensorStatusResponse)src.OperationStatus))
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ForMember(dest => dest.Uptime, opts => opts.MapFrom(src => TimeSpan.FromMinutes(src.Uptime)))
                .ForMember(dest => dest.PlayerDescription, opts => opts.Ignore())
                .ForMember(dest => dest.SiteName, opts => opts.Ignore())
                .ForMember(dest => dest.ResponseDetails, opts => opts.Ignore())
                .ForMember(dest => dest.CaptureDate, opts => opts.MapFrom(src => src.CreationDate))
                .ForMember(dest => dest.PlayerId, opts => opts.Ignore())
                .ForMember(dest => dest.Dewpoint, opts => opts.Ignore())
                .ForMember(dest => dest.Humidity, opts => opts.MapFrom(src => src.Humidity))
                .ForMember(dest => dest.Brightness, opts => opts.MapFrom(src => src.Brightness))
                .ForMember(dest => dest.CpuTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.LightSensorValue, opts => opts.MapFrom(src => src.LightSensor))
                .ForMember(dest => dest.LightSensorStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargerTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryTemperature, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryChargeLevel, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryCurrent, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryMinVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryMaxVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryVoltage, opts => opts.Ignore())
                .ForMember(dest => dest.LoadPower, opts => opts.Ignore())
                .ForMember(dest => dest.LoadStatus, opts => opts.Ignore())
                .ForMember(dest => dest.BatteryStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargerStatus, opts => opts.Ignore())
                .ForMember(dest => dest.SolarPanelStatus, opts => opts.Ignore())
                .ForMember(dest => dest.ChargingStatus, opts => opts.Ignore())
                .ForMember(dest => dest.SolarPanelPower, opts => opts.Ignore())
                .ForMember(dest => dest.CommunicationMode, opts => opts.Ignore())
                .ForMember(dest => dest.IsWet, opts => opts.Ignore())
                .ForMember(dest => dest.OnDemand, opts => opts.Ignore())
                .ForMember(dest => dest.Type, opts => opts.MapFrom(src => EDisplayModel.Teleste))
                .ForMember(dest => dest.Exception, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.OperationStatus, opts => opts.MapFrom(src => (byte)src.OperationStatus))
                .ForMember(dest => dest.Uptime, opts => opts.MapFrom(src => src.Uptime.HasValue ? src.Uptime.Value.TotalMinutes : 0))
                .ForMember(dest => dest.Humidity, opts => opts.MapFrom(src => src.Humidity))
                .ForMember(dest => dest.Brightness, opts => opts.MapFrom(src => src.Brightness))
                .ForMember(dest => dest.LightSensor, opts => opts.MapFrom(src => src.LightSensorValue))
                .ForMember(dest => dest.Display, opts => opts.Ignore())
                ;

            // CZLED configuration. Going forward, DisplayDefinition is left unset, so anything
            // that needs it must fill it after mapping. Going back, the Display member is never
            // written. The identity members and the creation and change date members come from the
            // two included base maps. Those base maps have to exist in the same mapper
            // configuration for IncludeBase to resolve.
            CreateMap<DisplayConfigCzled, DisplayConfigCzLed>()
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.Display, opts => opts.Ignore());

            // Watchdog configuration uses the same shape as the CZLED one. Both types have the
            // same simple name, so the full namespaces tell the database-side type apart from the
            // display-side one. DisplayDefinition is ignored going forward, and Display is ignored
            // going back. Identity and date members come from the base maps through the two
            // IncludeBase calls.
            CreateMap<Calvora.DAL.Entities.DisplayConfigWatchdog, Calvora.EvtaVel.Display.Watchdog.DisplayConfigWatchdog>()
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.Display, opts => opts.Ignore());

            // LedNet configuration follows the same pattern, with full namespaces for the same
            // reason. DisplayDefinition stays unset after mapping forward, and Display stays unset
            // after mapping back. All other members are matched by name, or taken from the
            // included identity and date base maps.
            CreateMap<Calvora.DAL.Entities.DisplayConfigLedNet, Calvora.EvtaVel.Display.LedNet.DisplayConfigLedNet>()
                .ForMember(dest => dest.DisplayDefinition, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()
                .ForMember(dest => dest.Display, opts => opts.Ignore());
        }
    }
}
