/*
 * Converts between database entity classes and business-layer player types in both directions:
 * players, sites, displays, template links with their schedules, dates, dynamic fields, color
 * themes and playlist zones, health snapshots, advance details and screenshots. Every map is
 * registered in the constructor. AutoMapper applies the nested maps when a parent object is
 * mapped, so a display carries its template links and each link carries its child rows. Byte
 * columns become enums on the business side and go back as bytes. On the way to entities, ids of 0
 * become null foreign keys, and most maps include the shared base maps for ids and dates.
 */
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
    /// <summary>
    /// An AutoMapper Profile that holds only map definitions and no state of its own. The maps take
    /// effect once the profile is added to a mapper configuration, and the private helper below is
    /// used by the health map.
    /// </summary>
    public class PlayerProfile : Profile
    {
        /// <summary>
        /// All type pairs are configured here in one pass. AutoMapper finds nested maps by their
        /// source and destination types, so a child map such as PlayerDisplayTemplateDates to
        /// DisplayDates is reused for every collection of that type. It does not need to sit next
        /// to its parent map.
        /// </summary>
        public PlayerProfile()
        {
            // The status is worked out in order. A MonitoringEnabled of 0 gives Inactive whatever
            // status is stored. Otherwise a stored byte is cast to PlayerStatus, and a null status
            // gives New. For example, MonitoringEnabled 1 with a null status maps to New, and
            // MonitoringEnabled 0 with a stored status maps to Inactive. Power source and log
            // level bytes are cast directly, so a byte with no named enum member still comes
            // through as that number.
            CreateMap<Player, PlayerDefinition>()
            .ForMember(opts => opts.PlayerStatus, opt => opt.MapFrom(src => src.MonitoringEnabled == 0 ? PlayerStatus.Inactive : src.PlayerStatus != null ? (PlayerStatus)src.PlayerStatus : PlayerStatus.New))
            .ForMember(opts => opts.MainPowerSource, opt => opt.MapFrom(src => (Calvora.Common.PowerSource)src.MainPowerSource))
            .ForMember(opts => opts.LogLevel, opt => opt.MapFrom(src => (PlayerLogLevel)src.LogLevel));

            // Enums are written back as plain bytes. A SiteId of 0 or below is stored as null, so
            // a player with no site gets a null foreign key instead of a reference to a row with
            // id 0. For example, SiteId 0 is stored as null, and SiteId 12 is stored as 12.
            CreateMap<PlayerDefinition, Player>()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(opts => opts.PlayerStatus, opt => opt.MapFrom(src => (byte)src.PlayerStatus))
                .ForMember(opts => opts.MainPowerSource, opt => opt.MapFrom(src => (byte)src.MainPowerSource))
                .ForMember(opts => opts.LogLevel, opt => opt.MapFrom(src => (byte)src.LogLevel))
                .ForMember(opts => opts.SiteId, opt => opt.MapFrom(src => src.SiteId > 0L ? src.SiteId : (long?)null));

            // The site's fields are stored under the database's own names; the account group object is not mapped.
            CreateMap<Site, Calvora.EvtaVel.Products.Site>()
                .ForMember(dest => dest.AccountGroupId, opts => opts.MapFrom(src => src.GroupAccountId))
                .ForMember(dest => dest.Address, opts => opts.MapFrom(src => src.Street))
                .ForMember(dest => dest.ZipOrPostalCode, opts => opts.MapFrom(src => src.ZipCode))
                .ForMember(dest => dest.GPSLatitude, opts => opts.MapFrom(src => src.GpscoordLat))
                .ForMember(dest => dest.GPSLongitude, opts => opts.MapFrom(src => src.GpscoordLong))
                .ForMember(dest => dest.AccountGroup, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.GroupAccount, opts => opts.Ignore());

            // A null ConfigurationType maps to EDisplayModel.None.
            CreateMap<PlayerDisplay, DisplayDefinition>()
                .ForMember(opts => opts.ComConfig,
                           opts => opts.MapFrom(src => src.ConfigurationType != null ? (EDisplayModel)src.ConfigurationType : EDisplayModel.None))
                .ForMember(opts => opts.DisplayMode, opts => opts.MapFrom(src => (DisplayMode)src.DisplayMode))
                .ForMember(opts => opts.FocusMode, opts => opts.MapFrom(src => (FocusMode)src.FocusMode))
                .ForMember(opts => opts.PositionX, opts => opts.MapFrom(src => src.X))
                .ForMember(opts => opts.PositionY, opts => opts.MapFrom(src => src.Y));

            // Each "as" cast yields null unless the configuration is of that type, so usually only
            // one of the three config members gets a value. A ScenarioId of 0 means no scenario.
            CreateMap<DisplayDefinition, PlayerDisplay>()
                .ForMember(opts => opts.DisplayConfigCzled,
                           opt => opt.MapFrom(src => src.DisplayMonitoringConfiguration as DisplayConfigCzLed))
                .ForMember(opts => opts.DisplayConfigLedNet,
                           opts => opts.MapFrom(src => src.DisplayMonitoringConfiguration as Calvora.EvtaVel.Display.LedNet.DisplayConfigLedNet))
                .ForMember(opts => opts.DisplayConfigWatchdog,
                           opts => opts.MapFrom(src => src.DisplayMonitoringConfiguration as Calvora.EvtaVel.Display.Watchdog.DisplayConfigWatchdog))
                .ForMember(opts => opts.DisplayMode, opts => opts.MapFrom(src => (byte)src.DisplayMode))
                .ForMember(opts => opts.FocusMode, opts => opts.MapFrom(src => (byte)src.FocusMode))
                .ForMember(opts => opts.X, opts => opts.MapFrom(src => src.PositionX))
                .ForMember(opts => opts.Y, opts => opts.MapFrom(src => src.PositionY))
                .ForMember(opts => opts.ScenarioId, opts => opts.MapFrom(src => src.ScenarioId > 0L ? src.ScenarioId : (long?)null))
                .ForMember(opts => opts.PlayerDisplayTemplates, opts => opts.MapFrom(src => src.TemplateLinks))
                .ForMember(opts => opts.PlayerUrgentMessageConfigs, opts => opts.MapFrom(src => src.UrgentMessage));

            // Schedules are taken from the linked recurrence-option rows.
            CreateMap<PlayerDisplayTemplate, DisplayTemplateLink>()
               .ForMember(opts => opts.Schedules, src => src.MapFrom(src => src.LinkDisplayModelRecurrenceOptions.Select(r => r.RecurrenceOption)))
               .ForMember(opts => opts.ValidityDates, src => src.MapFrom(src => src.PlayerDisplayTemplateDates))
               .ForMember(opts => opts.DynamicFieldList, src => src.MapFrom(src => src.PlayerDisplayModelDynamicInputValues))
               .ForMember(opts => opts.ColorThemes, src => src.MapFrom(src => src.PlayerDisplayTemplateColorThemes))
               .ForMember(opts => opts.TransitionType, src => src.MapFrom(src => (Calvora.EvtaVel.Playlist.Transitions.TransitionType)(src.TransitionType ?? 0)));

            // The single Components list is split by ComponentType into one collection per kind:
            // external data, web, directory, motion detection, text to speech, transport and real
            // estate. A component whose type is none of these seven ends up in no collection and
            // is not stored. The TransitionType enum becomes a nullable byte. Each schedule goes
            // through the RecurrenceSettings map below and becomes a link row.
            CreateMap<DisplayTemplateLink, PlayerDisplayTemplate>()
               .ForMember(opts => opts.ExternalDataComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.ExternalData)))
               .ForMember(opts => opts.WebComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.WebComponent)))
               .ForMember(opts => opts.DirectoryComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.Directory)))
               .ForMember(opts => opts.MotionDetectionComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.MotionDetection)))
               .ForMember(opts => opts.TextToSpeechComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.TextToSpeech)))
               .ForMember(opts => opts.TransportComponentConfigs, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.Transport)))
               .ForMember(opts => opts.RealEstateComponents, src => src.MapFrom(src => src.Components.Where(c => c.ComponentType == TemplateComponentTypes.RealEstate)))
               .ForMember(opts => opts.TransitionType, src => src.MapFrom(src => (byte?)src.TransitionType))
               .ForMember(opts => opts.DisplayPlaylistsZones, src => src.MapFrom(src => src.Playlists))
               .ForMember(opts => opts.LinkDisplayModelRecurrenceOptions, src => src.MapFrom(src => src.Schedules))
               .ForMember(opts => opts.PlayerDisplayTemplateDates, src => src.MapFrom(src => src.ValidityDates))
               .ForMember(opts => opts.PlayerDisplayModelDynamicInputValues, src => src.MapFrom(src => src.DynamicFieldList))
               .ForMember(opts => opts.PlayerDisplayTemplateColorThemes, src => src.MapFrom(src => src.ColorThemes))
               .AfterMap((src, dest) =>
               {
                   // The RecurrenceSettings map fills the option id and state but never the owning
                   // template link. This loop, run after all members are mapped, stamps every
                   // schedule row with this link's Id. It has to run after mapping because the
                   // rows exist only once the Schedules collection has been converted.
                   foreach (var link in dest.LinkDisplayModelRecurrenceOptions)
                       link.PlayerDisplayTemplateId = src.Id;
               });

            // A link's schedule is stored as its own row, linked to the link, new with a new schedule.
            CreateMap<Calvora.EvtaVel.Playlist.RecurrenceSettings, LinkDisplayModelRecurrenceOption>(MemberList.None)
               .ForMember(opts => opts.RecurrenceOptionId, opts => opts.MapFrom(src => src.Id))
               .ForMember(opts => opts.RecurrenceOption, opts => opts.MapFrom(src => src))
               .ForMember(opts => opts.EntityState, opts => opts.MapFrom(src => src.Id > 0 ? src.EntityState : Calvora.Common.EntityState.Added));

            // Date rows are joined to their template link only through the id, which is renamed
            // between the two sides: PlayerDisplayTemplateId on the entity and
            // DisplayTemplateLinkId on the business type. The navigation objects are ignored in
            // both directions, so mapping a date never pulls in or creates a template link.
            CreateMap<PlayerDisplayTemplateDates, DisplayDates>()
               .ForMember(opts => opts.DisplayTemplateLinkId, opts => opts.MapFrom(src => src.PlayerDisplayTemplateId))
               .ForMember(opts => opts.DisplayTemplateLink, opts => opts.Ignore())
               .ReverseMap()
               .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
               .ForMember(opts => opts.PlayerDisplayTemplateId, opts => opts.MapFrom(src => src.DisplayTemplateLinkId))
               .ForMember(opts => opts.PlayerDisplayTemplate, opts => opts.Ignore());

            // InputValue maps to Value and InputFieldId maps to DefinitionId. On the way back,
            // every state other than Deleted is sent as Modified. File is only assigned when the
            // source File is not null, so a value without a file leaves the entity's File
            // untouched, which is null on a newly created row. The field definition and the link
            // object are ignored on both sides.
            CreateMap<PlayerDisplayTemplateDynamicInputValue, DisplayTemplateDynamicField>()
               .ForMember(opts => opts.DisplayTemplateLinkId, opts => opts.MapFrom(src => src.PlayerDisplayTemplateId))
               .ForMember(opts => opts.Value, opts => opts.MapFrom(src => src.InputValue))
               .ForMember(opts => opts.DefinitionId, opts => opts.MapFrom(src => src.InputFieldId))
               .ForMember(opts => opts.Definition, opts => opts.Ignore())
               .ForMember(opts => opts.DisplayTemplateLink, opts => opts.Ignore())
               .ReverseMap()
               .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
               // The row finds out itself whether it is new (its BeforeTrackAsync), so a value is always tracked,
               // also one the player fetched with its link, which comes marked detached.
               .ForMember(opts => opts.EntityState, opts => opts.MapFrom(src => src.EntityState == Calvora.Common.EntityState.Deleted ? src.EntityState : Calvora.Common.EntityState.Modified))
               .ForMember(opts => opts.File, opts => opts.Condition(src => src.File != null))
               .ForMember(opts => opts.InputField, opts => opts.Ignore())
               .ForMember(opts => opts.PlayerDisplayTemplate, opts => opts.Ignore());

            // The theme itself goes with its link, so a player stores the theme it fetched with the link.
            CreateMap<PlayerDisplayTemplateColorTheme, DisplayTemplateLinkColorTheme>()
               .ForMember(opts => opts.DisplayTemplateLinkId, opts => opts.MapFrom(src => src.PlayerDisplayTemplateId))
               .ForMember(opts => opts.DisplayTemplateLink, opts => opts.Ignore())
               .ReverseMap()
               .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
               .ForMember(opts => opts.PlayerDisplayTemplateId, opts => opts.MapFrom(src => src.DisplayTemplateLinkId))
               .ForMember(opts => opts.PlayerDisplayTemplate, opts => opts.Ignore());

            // A zone stores its display link under DisplayId, and only the id of its template component.
            CreateMap<DisplayPlaylistZone, DisplayTemplateLinkPlaylist>()
               .ForMember(opts => opts.DisplayLinkId, opts => opts.MapFrom(src => src.DisplayId))
               .ForMember(opts => opts.DisplayLink, opts => opts.MapFrom(src => src.Display))
               .ReverseMap()
               .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
               .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
               .ForMember(opts => opts.TemplateComponent, opts => opts.Ignore());

            // TimeDifference is in milliseconds, so 250 becomes a TimeDifference of 0.25 seconds, and
            // null stays null. A missing FreeRamNum becomes 0. UpTime is in minutes.
            CreateMap<Playerhealth, PlayerHealth>()
                .ForMember(opts => opts.TimeDifference, src => src.MapFrom(src => src.TimeDifference.HasValue ? TimeSpan.FromMilliseconds(src.TimeDifference.Value) : (TimeSpan?)null))
                .ForMember(opts => opts.FreeRam, opts => opts.MapFrom(src => src.FreeRamNum ?? 0))
                .ForMember(opts => opts.WirelessConnectionType, opts => opts.MapFrom(src => src.WirelessConnectionType != null ? (WirelessConnectionType?)src.WirelessConnectionType : null))
                .ForMember(opts => opts.WirelessConnectionStatus, opts => opts.MapFrom(src => src.WirelessConnectionStatus != null ? (WirelessConnectionStatus?)src.WirelessConnectionStatus : null))
                .ForMember(opts => opts.DisplaySensorStatus, opts => opts.MapFrom(src => (DisplaySensorStatusResponse?)src.DisplaySensorStatus))
                .ForMember(opts => opts.Uptime, opts => opts.MapFrom(src => TimeSpan.FromMinutes((double)(src.UpTime ?? 0))))
                .ForMember(opts => opts.SnapshotTime, opts => opts.MapFrom(src => new DateTimeOffset(DateTime.SpecifyKind(src.SnapshotDate, DateTimeKind.Utc))))
                .ForMember(opts => opts.DisplaySoftwareVersion, opts => opts.MapFrom(src => src.SoftwareVersion))
                .ForMember(opts => opts.OsVersion, opts => opts.MapFrom(src => src.WindowsVersion))
                .ForMember(opts => opts.CPUTemperature, opts => opts.MapFrom(src => (double?)src.TemperatureCpu))
                .ForMember(opts => opts.DisplaySoftwareUptime, opts => opts.MapFrom(src => TimeSpan.FromMinutes((double)(src.IclientUptime ?? 0))));

            // The same conversions back: TimeDifference is stored in milliseconds, UpTime in minutes.
            CreateMap<PlayerHealth, Playerhealth>()
                .ForMember(opts => opts.TimeDifference, src => src.MapFrom(src => src.TimeDifference.HasValue ? (long)src.TimeDifference.Value.TotalMilliseconds : (long?)null))
                .ForMember(opts => opts.FreeRamNum, opts => opts.MapFrom(src => (decimal)src.FreeRam))
                .ForMember(opts => opts.WirelessConnectionType, opts => opts.MapFrom(src => (byte?)src.WirelessConnectionType))
                .ForMember(opts => opts.WirelessConnectionStatus, opts => opts.MapFrom(src => (byte?)src.WirelessConnectionStatus))
                .ForMember(opts => opts.DisplaySensorStatus, opts => opts.MapFrom(src => (byte?)src.DisplaySensorStatus))
                .ForMember(opts => opts.UpTime, opts => opts.MapFrom(src => (decimal)src.Uptime.TotalMinutes))
                .ForMember(opts => opts.SnapshotDate, opts => opts.MapFrom(src => src.SnapshotTime.UtcDateTime))
                .ForMember(opts => opts.CaptureDate, opts => opts.MapFrom(src => src.SnapshotTime))
                .ForMember(opts => opts.SoftwareVersion, opts => opts.MapFrom(src => src.DisplaySoftwareVersion))
                .ForMember(opts => opts.WindowsVersion, opts => opts.MapFrom(src => src.OsVersion))
                .ForMember(opts => opts.TemperatureCpu, opts => opts.MapFrom(src => (decimal?)src.CPUTemperature))
                .ForMember(opts => opts.IclientUptime, opts => opts.MapFrom(src => (decimal)src.DisplaySoftwareUptime.TotalMinutes))
                .ForMember(opts => opts.Hdd1FreeSpace, opts => opts.MapFrom((src, _) => DriveMegabytes(src, 0, d => d.AvailableFreeSpace)))
                .ForMember(opts => opts.Hdd1Size, opts => opts.MapFrom((src, _) => DriveMegabytes(src, 0, d => d.TotalSize)))
                .ForMember(opts => opts.Hdd1HealthUsed, opts => opts.MapFrom((src, _) => src.DrivesInfo?.Count > 0 ? src.DrivesInfo[0].DriveHealthUsed : null))
                .ForMember(opts => opts.Hdd2FreeSpace, opts => opts.MapFrom((src, _) => DriveMegabytes(src, 1, d => d.AvailableFreeSpace)))
                .ForMember(opts => opts.Hdd2Size, opts => opts.MapFrom((src, _) => DriveMegabytes(src, 1, d => d.TotalSize)))
                .ForMember(opts => opts.Hdd2HealthUsed, opts => opts.MapFrom((src, _) => src.DrivesInfo?.Count > 1 ? src.DrivesInfo[1].DriveHealthUsed : null));

            // The details share the player's Id; the player itself is not mapped.
            CreateMap<Calvora.DAL.Entities.PlayerAdvanceDetails, Calvora.EvtaVel.Products.Player.PlayerAdvanceDetails>()
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .IncludeBase<Calvora.Common.IBaseEntityWithDates, Calvora.DAL.INorleTroEntityWithDates>()
                .ForMember(dest => dest.Player, opts => opts.Ignore());

            // A screenshot row only names its player and display; the PNG itself is in the file store.
            CreateMap<Calvora.DAL.Entities.PlayerDisplayScreenshot, Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot>()
                .ForMember(dest => dest.Player, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerDisplay, opts => opts.Ignore())
                .ReverseMap()
                .IncludeBase<Calvora.Common.IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.Player, opts => opts.Ignore())
                .ForMember(dest => dest.PlayerDisplay, opts => opts.Ignore());
        }

        /// <summary>
        /// The player reports its first two drives in bytes; the row keeps them in MB.
        /// </summary>
        private static int? DriveMegabytes(PlayerHealth health, int index, Func<Calvora.EvtaVel.Products.Player.DriveInfo, long> size)
        {
            // The null-conditional Count is compared with the index, so a null DrivesInfo or a
            // list too short for the index gives null. Index 1 with a single drive gives Count 1 >
            // 1, which is false, so the result is null. Otherwise the selected byte count is
            // divided as a long by 1,048,576 and truncated before the cast to int. For example,
            // 5,368,709,120 bytes becomes 5120 MB, and 1,500,000 bytes becomes 1 MB.
            return health.DrivesInfo?.Count > index ? (int)(size(health.DrivesInfo[index]) / (1024 * 1024)) : null;
        }
    }
}
