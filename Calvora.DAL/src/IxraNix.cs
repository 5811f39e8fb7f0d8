using System;
using Calvora.Common;
using Calvora.DAL.Views;
using Microsoft.AspNetCore.DataProtection.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// The entity data context.
    /// </summary>
    public partial class IxraNix : DbContext, IDataProtectionKeyContext
    {
        /// <summary>
        /// The entry being detached by Detach; null outside a detach, so other state changes made
        /// during a save are left alone.
        /// </summary>
        object exclusiveEntityStateChange = null;

        /// <summary>
        /// Gets or sets the entitystate for the clipdynamicinputvalues.
        /// </summary>
        public virtual DbSet<ClipDynamicInputValue> ClipDynamicInputValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Colorthemeentry.
        /// </summary>
        public virtual DbSet<ColorThemeEntry> ColorThemeEntries { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Colortheme.
        /// </summary>
        public virtual DbSet<ColorTheme> ColorThemes { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Datagroup.
        /// </summary>
        public virtual DbSet<DataGroup> Datagroups { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Directory.
        /// </summary>
        public virtual DbSet<Directory> Directories { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryBuilding.
        /// </summary>
        public virtual DbSet<DirectoryBuilding> DirectoryBuildings { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryCategory.
        /// </summary>
        public virtual DbSet<DirectoryCategory> DirectoryCategories { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryClip.
        /// </summary>
        public virtual DbSet<DirectoryClip> DirectoryClips { get; set; }
        /// <summary>
        /// Exposing DirectoryClipCategoryFilter through a DbSet adds it to the EF Core model.
        /// Unless the model configuration names the table, EF Core maps it to a table named after
        /// this property, DirectoryClipCategoryFilters, not after the class. Renaming the property
        /// can therefore move the mapping to another table and needs a matching schema change. The
        /// DbContext constructor fills the set through the public setter, so it is populated as
        /// soon as the context exists.
        /// </summary>
        public virtual DbSet<DirectoryClipCategoryFilter>DirectoryClipCategoryFilters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryDirection.
        /// </summary>
        public virtual DbSet<DirectoryDirection> DirectoryDirections { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryDock.
        /// </summary>
        public virtual DbSet<DirectoryDock> DirectoryDocks { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectorySupplier.
        /// </summary>
        public virtual DbSet<DirectorySupplier> DirectorySuppliers { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryEntry.
        /// </summary>
        public virtual DbSet<DirectoryEntry> DirectoryEntries { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryEntryCategory.
        /// </summary>
        public virtual DbSet<DirectoryEntryCategory> DirectoryEntryCategories { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryFloor.
        /// </summary>
        public virtual DbSet<DirectoryFloor> DirectoryFloors { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryFloorPoint.
        /// </summary>
        public virtual DbSet<DirectoryFloorPoint> DirectoryFloorPoints { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryFloorPointLink.
        /// </summary>
        public virtual DbSet<DirectoryFloorPointLink> DirectoryFloorPointLinks { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryLocation.
        /// </summary>
        public virtual DbSet<DirectoryLocation> DirectoryLocations { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryOffer.
        /// </summary>
        public virtual DbSet<DirectoryOffer> DirectoryOffers { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryPartner.
        /// </summary>
        public virtual DbSet<DirectoryPartner> DirectoryPartners { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryRoom.
        /// </summary>
        public virtual DbSet<DirectoryRoom> DirectoryRooms { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryRoomFloorPoint.
        /// </summary>
        public virtual DbSet<DirectoryRoomFloorPoint> DirectoryRoomFloorPoints { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryRoomLocationDirection.
        /// </summary>
        public virtual DbSet<DirectoryRoomLocationDirection> DirectoryRoomLocationDirections { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryTenant.
        /// </summary>
        public virtual DbSet<DirectoryTenant> DirectoryTenants { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryTenantRoom.
        /// </summary>
        public virtual DbSet<DirectoryTenantRoom> DirectoryTenantRooms { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for theDisplayConfigCzled.
        /// </summary>
        public virtual DbSet<DisplayConfigCzled> DisplayConfigCzled { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayConfigCzledcurrentValues.
        /// </summary>
        public virtual DbSet<DisplayConfigCzledcurrentValues> DisplayConfigCzledcurrentValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayConfigWatchdog.
        /// </summary>
        public virtual DbSet<DisplayConfigWatchdog> DisplayConfigWatchdog { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayConfigWatchdogCurrentValues.
        /// </summary>
        public virtual DbSet<DisplayConfigWatchdogCurrentValues> DisplayConfigWatchdogCurrentValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayConfigLedNet.
        /// </summary>
        public virtual DbSet<DisplayConfigLedNet> DisplayConfigLedNet { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayConfigLedNetcurrentValues.
        /// </summary>
        public virtual DbSet<DisplayConfigLedNetcurrentValues> DisplayConfigLedNetcurrentValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayConfigTelestecurrentValues.
        /// </summary>
        public virtual DbSet<DisplayConfigTelestecurrentValues> DisplayConfigTelestecurrentValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayPlaylistsZones.
        /// </summary>
        public virtual DbSet<DisplayPlaylistZone> DisplayPlaylistsZones { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayScenario.
        /// </summary>
        public virtual DbSet<DisplayScenario> DisplayScenarios { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the EntityUpdates.
        /// </summary>
        public virtual DbSet<EntityUpdate> EntityUpdates { get; set; }

        /// <summary>
        /// The table name follows PendingEntityUpdates by the same convention. Tracking queries
        /// through this set use the context's single change tracker. An entity loaded here and
        /// again through a navigation from another set resolves to one instance per key, so an edit
        /// made through either reference is the same edit when changes are saved.
        /// </summary>
        public virtual DbSet<PendingEntityUpdate> PendingEntityUpdates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ExternalDataClip.
        /// </summary>
        public virtual DbSet<ExternalDataClip> ExternalDataClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ExternalDataComponentConfig.
        /// </summary>
        public virtual DbSet<ExternalDataComponentConfig> ExternalDataComponentConfigs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ExternalDataClipParkingSettings.
        /// </summary>
        public virtual DbSet<ExternalDataClipParkingSettings> ExternalDataClipParkingSettings { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the FileClip.
        /// </summary>
        public virtual DbSet<FileClip> FileClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Files.
        /// </summary>
        public virtual DbSet<DAL.Entities.File> Files { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the FilesGroups.
        /// </summary>
        public virtual DbSet<FileGroup> FileGroups { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the FilesGroupsVersions.
        /// </summary>
        public virtual DbSet<FileGroupVersion> FilesGroupsVersions { get; set; }
        /// <summary>
        /// EF Core assigns this set through the setter when the context is built. The virtual
        /// modifier is not needed by EF Core; it lets a derived context or a test double override
        /// the property. The conventional table name is FontFamilies.
        /// </summary>
        public virtual DbSet<FontFamily> FontFamilies { get; set; }

        /// <summary>
        /// By convention the table name is FontFamilyMembers, taken from this property.
        /// </summary>
        public virtual DbSet<FontFamilyMember> FontFamilyMembers { get; set; }
        /// <summary>
        /// By convention the table name is FontFiles, taken from this property.
        /// </summary>
        public virtual DbSet<FontFile> FontFiles { get; set; }
        /// <summary>
        /// The conventional table name is exactly FontStretchs. Changing the spelling of this
        /// property changes the name EF Core expects unless the table is named in the model
        /// configuration.
        /// </summary>
        public virtual DbSet<FontStretch> FontStretchs { get; set; }
        /// <summary>
        /// By convention the table name is FontStyles, taken from this property.
        /// </summary>
        public virtual DbSet<FontStyle> FontStyles { get; set; }
        /// <summary>
        /// By convention the table name is FontWeights, taken from this property.
        /// </summary>
        public virtual DbSet<FontWeight> FontWeights { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the GroupAccount.
        /// </summary>
        public virtual DbSet<GroupAccount> GroupAccounts { get; set; }

        /// <summary>
        /// By convention the table name is GroupAccountLanguages, taken from this property and not
        /// from the GroupAccountLanguage class name.
        /// </summary>
        public virtual DbSet<GroupAccountLanguage> GroupAccountLanguages { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the GroupObjectSpecialPermissions.
        /// </summary>
        public virtual DbSet<GroupObjectSpecialPermission> GroupObjectSpecialPermissions { get; set; }
        /// <summary>
        /// This property has the same name as its entity type. C# resolves the bare name to the
        /// property where a value is expected and to the type where a type is expected, so typeof,
        /// casts and generic arguments inside this class still compile. Both names match the
        /// conventional table name here. Renaming the class alone keeps the table
        /// ImmoClipListingOptions, but renaming the property alone changes the table name.
        /// </summary>
        public virtual DbSet<ImmoClipListingOptions> ImmoClipListingOptions { get; set; }
        /// <summary>
        /// By convention the table name is ImmoClips, taken from this property.
        /// </summary>
        public virtual DbSet<ImmoClip> ImmoClips { get; set; }

        /// <summary>
        /// By convention the table name is ImmoDataFilters, taken from this property.
        /// </summary>
        public virtual DbSet<ImmoDataFilter> ImmoDataFilters { get; set; }
        /// <summary>
        /// Gets or sets the entitystate for the IUsers.
        /// </summary>
        public virtual DbSet<Iuser> Iusers { get; set; }
        /// <summary>
        /// The property name is singular and equals its type name, so the conventional table name
        /// is IwatchPlayerConfig. The same name resolution applies as for any property that shares
        /// its type's name.
        /// </summary>
        public virtual DbSet<IwatchPlayerConfig>IwatchPlayerConfig { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LicencesPermissions.
        /// </summary>
        public virtual DbSet<LicencesPermission> LicencesPermissions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate forLicencesTypes .
        /// </summary>
        public virtual DbSet<LicencesType> LicencesTypes { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LicencesTypesPermissions.
        /// </summary>
        public virtual DbSet<LicencesTypesPermission> LicencesTypesPermissions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for LinkClipRecurrenceOptions.
        /// </summary>
        public virtual DbSet<LinkClipRecurrenceOption> LinkClipRecurrenceOptions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkDisplayModelRecurrenceOptions.
        /// </summary>
        public virtual DbSet<LinkDisplayModelRecurrenceOption> LinkDisplayModelRecurrenceOptions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkedModels.
        /// </summary>
        public virtual DbSet<LinkedModel> LinkedModels { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkImmoClipDataFilter.
        /// </summary>
        public virtual DbSet<LinkImmoClipDataFilter> LinkImmoClipDataFilters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkRealEstateComponentDataFilter.
        /// </summary>
        public virtual DbSet<LinkRealEstateComponentImmoDataFilter> LinkRealEstateComponentImmoDataFilters { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the LinkIuserRoles.
        /// </summary>
        public virtual DbSet<LinkIuserRole> LinkIuserRoles { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkIuserWebPermission.
        /// </summary>
        public virtual DbSet<LinkIuserWebPermission> LinkIuserWebPermissions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinksUsersAccountgroup.
        /// </summary>
        public virtual DbSet<LinkIUserGroupAccount> LinkIUserGroupAccounts { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinksPartnersUsersPlayers.
        /// </summary>
        public virtual DbSet<LinkPartnerUserPlayer> LinkPartnerUserPlayers { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkRoleWebPermissions.
        /// </summary>
        public virtual DbSet<LinkRoleWebPermission> LinkRoleWebPermissions { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the MessageClipItems.
        /// </summary>
        public virtual DbSet<MessageClipItem> MessageClipItems { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the MessageClips.
        /// </summary>
        public virtual DbSet<MessageClip> MessageClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the MessageCollection.
        /// </summary>
        public virtual DbSet<MessageCollection> MessageCollection { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the MessageInputValues.
        /// </summary>
        public virtual DbSet<MessageItemInputValue> MessageInputValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the MessageItems.
        /// </summary>
        public virtual DbSet<MessageItem> MessageItem { get; set; }

        /// <summary>
        /// This set shares the WeatherCity name with its entity type and is singular, unlike
        /// WeatherCountries and WeatherProvinces next to it. The conventional table name is
        /// therefore WeatherCity, and pluralising the property would change that name.
        /// </summary>
        public virtual DbSet<WeatherCity> WeatherCity { get; set; }
        /// <summary>
        /// By convention the table name is WeatherClips, taken from this property.
        /// </summary>
        public virtual DbSet<WeatherClip> WeatherClips { get; set; }
        /// <summary>
        /// By convention the table name is WeatherCountries, taken from this property.
        /// </summary>
        public virtual DbSet<WeatherCountry> WeatherCountries { get; set; }
        /// <summary>
        /// By convention the table name is WeatherProvinces, taken from this property.
        /// </summary>
        public virtual DbSet<WeatherProvince> WeatherProvinces { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateColorThemes.
        /// </summary>
        public virtual DbSet<TemplateColorTheme> TemplateColorThemes { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateComponent.
        /// </summary>
        public virtual DbSet<TemplateComponent> TemplateComponents { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateDatasourceLink.
        /// </summary>
        public virtual DbSet<TemplateDatasourceLink> TemplateDatasourceLink { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateDatasources.
        /// </summary>
        public virtual DbSet<TemplateDatasource> TemplateDatasources { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateExcelDataSourceSpecs.
        /// </summary>
        public virtual DbSet<TemplateExcelDataSourceSpecs> TemplateExcelDataSourceSpecs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateCsvDataSourceSpecs.
        /// </summary>
        public virtual DbSet<TemplateCsvDataSourceSpecs> TemplateCsvDataSourceSpecs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateFiles.
        /// </summary>
        public virtual DbSet<TemplateFile> TemplateFiles { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateInputFields.
        /// </summary>
        public virtual DbSet<TemplateInputField> TemplateInputFields { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateInputFieldSelectValues.
        /// </summary>
        public virtual DbSet<TemplateInputFieldSelectValue> TemplateInputFieldSelectValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Templates.
        /// </summary>
        public virtual DbSet<Template> Templates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateLanguage.
        /// </summary>
        public virtual DbSet<TemplateLanguage> TemplateLanguages { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerActivationPins.
        /// </summary>
        public virtual DbSet<PlayerActivationPin> PlayerActivationPins { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerActivationSerials.
        /// </summary>
        public virtual DbSet<PlayerActivationSerial> PlayerActivationSerials { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerAdvanceDetails.
        /// </summary>
        public virtual DbSet<PlayerAdvanceDetails> PlayerAdvanceDetails { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerAlertUserPreferences.
        /// </summary>
        public virtual DbSet<PlayerAlertUserPreferences> PlayerAlertUserPreferences { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerCommands.
        /// </summary>
        public virtual DbSet<PlayerCommand> PlayerCommands { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerCommandsResults.
        /// </summary>
        public virtual DbSet<PlayerCommandsResult> PlayerCommandsResults { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerDisplay.
        /// </summary>
        public virtual DbSet<PlayerDisplay> PlayerDisplay { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerDisplayPreviewLinks.
        /// </summary>
        public virtual DbSet<PlayerDisplayPreviewLink> PlayerDisplayPreviewLinks { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerDisplayTemplateColorTheme.
        /// </summary>
        public virtual DbSet<PlayerDisplayTemplateColorTheme> PlayerDisplayTemplateColorThemes { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerDisplayTemplateDynamicInputValues.
        /// </summary>
        public virtual DbSet<PlayerDisplayTemplateDynamicInputValue> PlayerDisplayTemplateDynamicInputValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerDisplayTemplates.
        /// </summary>
        public virtual DbSet<PlayerDisplayTemplate> PlayerDisplayTemplates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerDisplayScreenshots.
        /// </summary>
        public virtual DbSet<PlayerDisplayScreenshot> PlayerDisplayScreenshots { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerEntityUpdate.
        /// </summary>
        public virtual DbSet<PlayerEntityUpdate> PlayerEntityUpdates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the GroupAccountEntityUpdate.
        /// </summary>
        public virtual DbSet<GroupAccountEntityUpdate> GroupAccountEntityUpdate { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the EntityUpdateRelated.
        /// </summary>
        public virtual DbSet<EntityUpdateRelated> EntityUpdateRelated { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerHealths.
        /// </summary>
        public virtual DbSet<Playerhealth> Playerhealth { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerLogFiles.
        /// </summary>
        public virtual DbSet<PlayerLogFile> PlayerLogFiles { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayersHeartbeats.
        /// </summary>
        public virtual DbSet<PlayerHeartbeat> PlayersHeartbeat { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerUrgentMessageConfigInputValues.
        /// </summary>
        public virtual DbSet<PlayerUrgentMessageConfigInputValue> PlayerUrgentMessageConfigInputValues { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerUrgentMessageConfig.
        /// </summary>
        public virtual DbSet<PlayerUrgentMessageConfig> PlayerUrgentMessageConfigs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerUsageHistory.
        /// </summary>
        public virtual DbSet<PlayerUsageHistory> PlayerUsageHistory { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlaylistElements.
        /// </summary>
        public virtual DbSet<PlaylistElement> PlaylistElements { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Playlists.
        /// </summary>
        public virtual DbSet<Playlist> Playlists { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlaylistSourceClips.
        /// </summary>
        public virtual DbSet<PlaylistSourceClip> PlaylistSourceClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Players.
        /// </summary>
        public virtual DbSet<Player> Players { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the RealEstateComponent.
        /// </summary>
        public virtual DbSet<RealEstateComponent> RealEstateComponents{ get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the RecurrenceOptions.
        /// </summary>
        public virtual DbSet<RecurrenceOptions> RecurrenceOptions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Reports.
        /// </summary>
        public virtual DbSet<Report> Reports { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ReportQueries.
        /// </summary>
        public virtual DbSet<ReportQuery> ReportQueries { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Roles.
        /// </summary>
        public virtual DbSet<Role> UserRoles { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ScheduleClips.
        /// </summary>
        public virtual DbSet<ScheduleClip>  ScheduleClips { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the OutlookCalendarClips.
        /// </summary>
        [Obsolete]
        public virtual DbSet<OutlookCalendarClip> OutlookCalendarClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ScheduleClipResourceFilters.
        /// </summary>
        public virtual DbSet<ScheduleClipResourceFilter> ScheduleClipResourceFilters { get; set;}


        /// <summary>
        /// Gets or sets the entitystate for the OutlookCalendarClipResourceFilters.
        /// </summary>
        [Obsolete]
        public virtual DbSet<OutlookCalendarClipResourceFilter> OutlookCalendarClipResourceFilters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Facebookclip.
        /// </summary>
        public virtual DbSet<FacebookClip> FacebookClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ReferenceClips.
        /// </summary>
        public virtual DbSet<ReferenceClip> ReferenceClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Sites.
        /// </summary>
        public virtual DbSet<Site> Sites { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TemplateClips.
        /// </summary>
        public virtual DbSet<TemplateClip> TemplateClips { get; set; }
        /// <summary>
        /// This property has the same name as its entity type, UserLandingSettings. The
        /// conventional table name is that shared name, and renaming only the property changes it.
        /// </summary>
        public virtual DbSet<UserLandingSettings> UserLandingSettings { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the UsersObjectSpecialPermissions.
        /// </summary>
        public virtual DbSet<UserObjectSpecialPermission> UserObjectSpecialPermissions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DirectoryComponentConfig.
        /// </summary>
        public virtual DbSet<DirectoryComponentConfig> DirectoryComponentConfig { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the WebComponentConfig.
        /// </summary>
        public virtual DbSet<WebComponentConfig> WebComponentConfigs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the WebPagesClip.
        /// </summary>
        public virtual DbSet<WebPageClip> WebPageClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the GoogleClip.
        /// </summary>
        public virtual DbSet<GoogleClip> GoogleClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Office365Clips.
        /// </summary>
        [Obsolete]
        public virtual DbSet<Office365Clip> Office365Clips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the WebPermission.
        /// </summary>
        public virtual DbSet<WebPermission> WebPermissions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerLogMessages.
        /// </summary>
        public virtual DbSet<PlayerLogMessage> PlayerLogMessages { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerLogs.
        /// </summary>
        public virtual DbSet<PlayerLog> PlayerLogs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerPasswords.
        /// </summary>
        public virtual DbSet<PlayerPassword> PlayerPasswords { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the SignalConnections.
        /// </summary>
        public virtual DbSet<SignalConnection> SignalConnections { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the EntityType.
        /// </summary>
        public virtual DbSet<EntityType> EntityTypes { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Log.
        /// </summary>
        public virtual DbSet<Log> Logs { get; set; }
        /// <summary>
        /// By convention the table name is ApplicationSessions, taken from this property. Like
        /// every set here, it is filled when the context is constructed.
        /// </summary>
        public virtual DbSet<ApplicationSession> ApplicationSessions { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LogsEntityName.
        /// </summary>
        public virtual DbSet<LogsEntityName> LogsEntityNames { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LandingPage.
        /// </summary>
        public virtual DbSet<LandingPage> LandingPages { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LandingPageParameter.
        /// </summary>
        public virtual DbSet<LandingPageParameter> LandingPageParameters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DataProvider.
        /// </summary>
        public virtual DbSet<DataProvider> DataProviders { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DataProviderConfiguration.
        /// </summary>
        public virtual DbSet<DataProviderConfiguration> DataProviderConfigurations { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LoginProvider.
        /// </summary>
        public virtual DbSet<LoginProvider> LoginProviders { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ThresholdsConfiguration.
        /// </summary>
        public virtual DbSet<ThresholdsConfiguration> ThresholdsConfigurations { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ThresholdsConfigurationThreshold.
        /// </summary>
        public virtual DbSet<ThresholdsConfigurationThreshold> ThresholdsConfigurationThresholds { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportClip.
        /// </summary>
        public virtual DbSet<TransportClip> TransportClips { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the TransportClipStopFilter.
        /// </summary>
        public virtual DbSet<TransportClipStopFilter> TransportClipStopFilters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ScheduleEntriesOccurrencesStatuses.
        /// </summary>
        public virtual DbSet<ScheduleEntriesOccurrencesStatus> ScheduleEntriesOccurrencesStatuses { get; set; }

        /// <summary>
        /// By convention the table name is PlayerStatusMaintenances, taken from this property.
        /// </summary>
        public virtual DbSet<PlayerStatusMaintenance> PlayerStatusMaintenances { get; set; }
        /// <summary>
        /// The compiler ignores the space before the type argument, so this is an ordinary DbSet of
        /// Tag. The conventional table name is Tags.
        /// </summary>
        public virtual DbSet <Tag> Tags { get; set; }
        /// <summary>
        /// The property name TagPlaylists differs from its entity type, PlaylistTag. The
        /// conventional table name follows the property, so it is TagPlaylists, not PlaylistTags. A
        /// search by entity type name will not turn up this property.
        /// </summary>
        public virtual DbSet <PlaylistTag> TagPlaylists { get; set; }



        /// <summary>
        /// Gets or sets the entitystate for the Parkings.
        /// </summary>
        public virtual DbSet<Parking> Parkings { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ParkingAlertEmail.
        /// </summary>
        public virtual DbSet<ParkingAlertEmail> ParkingAlertEmail { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the ParkingEntries.
        /// </summary>
        public virtual DbSet<ParkingEntry> ParkingEntries { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ParkingEntriesArchive.
        /// </summary>
        public virtual DbSet<ParkingEntryArchive> ParkingEntriesArchives { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ParkingUsers.
        /// </summary>
        public virtual DbSet<ParkingUser> ParkingUsers { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ParkingUsersParkings.
        /// </summary>
        public virtual DbSet<ParkingUserParking> ParkingUserParkings { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the ParkingClips.
        /// </summary>
        public virtual DbSet<ParkingClip> ParkingClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ParkingClipStatusFilters.
        /// </summary>
        public virtual DbSet<ParkingClipStatusFilter> ParkingClipStatusFilters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ParkingClipParkings.
        /// </summary>
        public virtual DbSet<ParkingClipParking> ParkingClipParkings { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ServerMaintenances.
        /// </summary>
        public virtual DbSet<ServerMaintenance> ServerMaintenances { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the UserRoles.
        /// </summary>
        public virtual DbSet<Role> Roles { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Users.
        /// </summary>
        public virtual DbSet<Iuser> Users { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Licesenses.
        /// </summary>
        public virtual DbSet<LicenseInfo> LicenseInfos { get; set; }

        /// <summary>
        /// Gets or sets the resultsets for the GetClipsTitles.
        /// </summary>
        public virtual DbSet<GetClipsTitles> GetClipsTitles { get; set; }


        /// <summary>
        /// Gets or sets the resultset for the GetGroupSitesWithPlayersResult.
        /// </summary>
        public virtual DbSet<GetGroupSitesWithPlayersResult> GetGroupSitesWithPlayersResults { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the GetTopLevelAccountGroups.
        /// </summary>
        public virtual DbSet<GetTopLevelAccountGroups> GetTopLevelAccountGroups { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the GetSitesUsingParking.
        /// </summary>
        public virtual DbSet<GetSitesUsingParking> GetSitesUsingParking { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the AccountGroupHierarchies.
        /// </summary>
        public virtual DbSet<AccountGroupHierarchy> AccountGroupHierarchies { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the ListOfLong.
        /// </summary>
        public virtual DbSet<ListOfLong> ListOfLong { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlayerHierarchy.
        /// </summary>
        public virtual DbSet<PlayerHierarchy> PlayerHierarchies { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DataGroupHierarchy.
        /// </summary>
        public virtual DbSet<DataGroupHierarchy> DataGroupHierarchies {get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the BandwidthUsageReports.
        /// </summary>
        public virtual DbSet<BandwidthUsageReport> BandwidthUsageReports { get; set; }



        /// <summary>
        /// Gets or sets the entitystate for the StatisticsDataPlayer.
        /// </summary>
        public virtual DbSet<StatisticsDataPlayer> StatisticsDataPlayer { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the BandwidthEstimate.
        /// </summary>
        public virtual DbSet<BandwidthEstimate> BandwidthEstimates { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the AccountGroupMapping.
        /// </summary>
        public virtual DbSet<AccountGroupMapping> AccountGroupMappings { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the AccountGroupCache.
        /// </summary>
        public virtual DbSet<AccountGroupCache> AccountGroupCache { get; set; }



        /// <summary>
        /// Gets or sets the entitystate for the PlaylistElementLanguage.
        /// </summary>
        public virtual DbSet<PlaylistElementLanguage> PlaylistElementsLanguages { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PartnerForms.
        /// </summary>
        public virtual DbSet<PartnerForm> PartnerForms { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkIUserLoginProvider.
        /// </summary>
        public virtual DbSet<LinkIUserLoginProvider> LinkIUserLoginProviders { get; set; }

        /// <summary>
        /// Get or sets the entitystate for the BrightSignConfigurations.
        /// </summary>
        public virtual DbSet<PlayerDisplayBrightSignConfigurations> PlayerDisplayBrightSignConfigurations { get; set; }

        /// <summary>
        /// Get or sets the entitystate for the DigitalViewEInkConfigurations.
        /// </summary>
        public virtual DbSet<PlayerDisplayDigitalViewEInkConfigurations> PlayerDisplayDigitalViewEInkConfigurations { get; set; }

        /// <summary>
        /// Get or sets the entitystate for the TwoFactorRememberMeToken.
        /// </summary>
        public virtual DbSet<TwoFactorRememberMeToken> TwoFactorRememberMeTokens { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DataGroupParentAccountGroups.
        /// </summary>
        public virtual DbSet<DataGroupParentAccountGroup> DataGroupParentAccountGroups { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the MotionDetectionComponentConfigs.
        /// </summary>
        public virtual DbSet<MotionDetectionComponentConfig> MotionDetectionComponentConfigs { get; set; }

        /// <summary>
        /// Get or sets the entitystate for the TextToSpeechComponentConfigs.
        /// </summary>
        public virtual DbSet<TextToSpeechComponentConfig> TextToSpeechComponentConfigs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportComponentConfigs.
        /// </summary>
        public virtual DbSet<TransportComponentConfig> TransportComponentConfigs { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportComponentStopFilter.
        /// </summary>
        public virtual DbSet<TransportComponentStopFilter> TransportComponentStopFilters { get; set; }


        /// <summary>
        /// Mapped to the TransportComponentRouteFilter table. It is separate from the
        /// TransportComponentStopFilters set, and each set queries and tracks only its own entity
        /// type.
        /// </summary>
        public virtual DbSet<TransportComponentRouteFilter> TransportComponentRouteFilters { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the PlaylistElementDates.
        /// </summary>
        public virtual DbSet<PlaylistElementDates> PlaylistElementDates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the DisplayTemplateDates.
        /// </summary>
        public virtual DbSet<PlayerDisplayTemplateDates> PlayerDisplayTemplateDates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the InputSourceClip.
        /// </summary>
        public virtual DbSet<InputSourceClip> InputSourceClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LiveStreamClip.
        /// </summary>
        public virtual DbSet<LiveStreamClip> LiveStreamClips { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LinkRoleGroup.
        /// </summary>
        public virtual DbSet<LinkRoleGroup> LinkRoleGroups { get; set; }



        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageCollection.
        /// </summary>
        public virtual DbSet<TransportMessageCollection> TransportMessageCollections { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageCollectionLanguage.
        /// </summary>
        public virtual DbSet<TransportMessageCollectionLanguage> TransportMessageCollectionLanguages { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageCollectionDataProvider.
        /// </summary>
        public virtual DbSet<TransportMessageCollectionDataProvider> TransportMessageCollectionDataProviders { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageCollectionDisplayGroupCollection.
        /// </summary>
        public virtual DbSet<TransportMessageCollectionDisplayGroupCollection> TransportMessageCollectionDisplayGroupCollections { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageCollectionLibrary.
        /// </summary>
        public virtual DbSet<TransportMessageCollectionLibrary> TransportMessageCollectionLibraries { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageCollectionPreviewTemplate.
        /// </summary>
        public virtual DbSet<TransportMessageCollectionPreviewTemplate> TransportMessageCollectionPreviewTemplates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageDisplayGroupCollectionDataProvider.
        /// </summary>
        public virtual DbSet<TransportMessageDisplayGroupCollectionDataProvider> TransportMessageDisplayGroupCollectionDataProviders { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageItem.
        /// </summary>
        public virtual DbSet<TransportMessageItem> TransportMessageItems { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageItemContent.
        /// </summary>
        public virtual DbSet<TransportMessageItemContent> TransportMessageItemContents { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageItemDate.
        /// </summary>
        public virtual DbSet<TransportMessageItemDate> TransportMessageItemDates { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageItemTarget.
        /// </summary>
        public virtual DbSet<TransportMessageItemTarget> TransportMessageItemTargets { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageDisplayGroup.
        /// </summary>
        public virtual DbSet<TransportMessageDisplayGroup> TransportMessageDisplayGroups { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageDisplayGroupTarget.
        /// </summary>
        public virtual DbSet<TransportMessageDisplayGroupTarget> TransportMessageDisplayGroupTargets { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the TransportMessageDisplayGroupCollection.
        /// </summary>
        public virtual DbSet<TransportMessageDisplayGroupCollection> TransportMessageDisplayGroupCollections { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the Alert.
        /// </summary>
        public virtual DbSet<Alert> Alerts { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LicencesGroup.
        /// </summary>
        public virtual DbSet<LicencesGroup> LicencesGroups { get; set; }

        /// <summary>
        /// Gets or sets the entitystate for the LicencesGroupPlayers.
        /// </summary>
        public virtual DbSet<LicencesGroupPlayer> LicencesGroupPlayers { get; set; }


        /// <summary>
        /// Gets or sets the entitystate for the AccountGroupBreadcrumb.
        /// </summary>
        public virtual DbSet<AccountGroupBreadcrumb> AccountGroupBreadcrumb { get; set; }

        
    }
}
