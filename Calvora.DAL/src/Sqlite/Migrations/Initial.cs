/*
 * Reverts the Initial migration on SQLite with 226 DropTable calls, one per table, and recreates
 * nothing, so every row in those tables is lost. Each call queues a drop operation on the
 * MigrationBuilder. EF Core turns that queue into DROP TABLE statements and runs them in the order
 * written here, so the order of the calls is the order of the drops. The list has two runs. The
 * first is sorted by name, ignoring case. In the second, a table such as Directories or
 * GroupAccounts comes only after the tables whose names build on it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.Sqlite.Migrations;

public partial class Initial : Migration
{
    /// <summary>
    /// EF Core calls Down when the database is migrated back to a point before Initial, for example
    /// by targeting migration 0. The drops do not check whether a table exists, so a table that is
    /// already gone makes its DROP TABLE statement fail, and the calls after it never run.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Start of the run ordered by name, ignoring case, which goes from Alerts to WebPageClips.
        // Link, filter and value tables here go before the shorter-named tables they refer to by
        // name; LinkIUserRoles, for instance, goes here, while roles and iusers wait for the
        // second run.
        migrationBuilder.DropTable(name: "Alerts");

        migrationBuilder.DropTable(name: "ClipDynamicInputValues");

        migrationBuilder.DropTable(name: "ColorThemeEntries");

        migrationBuilder.DropTable(name: "DataProtectionKeys");

        // DataProviderConfigurations is dropped here, well before DataProviders, which comes near
        // the end after TransportMessageCollectionDataProviders is gone too.
        migrationBuilder.DropTable(name: "DataProviderConfigurations");

        migrationBuilder.DropTable(name: "DirectoryClipCategoryFilters");

        migrationBuilder.DropTable(name: "DirectoryComponentConfigs");

        migrationBuilder.DropTable(name: "DirectoryDocks");

        migrationBuilder.DropTable(name: "DirectoryEntriesFontFamilies");

        migrationBuilder.DropTable(name: "DirectoryEntryCategories");

        migrationBuilder.DropTable(name: "DirectoryFloorPointLinks");

        migrationBuilder.DropTable(name: "DirectoryOffers");

        migrationBuilder.DropTable(name: "DirectoryRoomFloorPoints");

        migrationBuilder.DropTable(name: "DirectoryRoomLocationDirection");

        migrationBuilder.DropTable(name: "DirectoryScheduleEntries");

        migrationBuilder.DropTable(name: "DirectoryScheduleEntryCategories");

        migrationBuilder.DropTable(name: "DirectoryScheduleEntrySubjects");

        migrationBuilder.DropTable(name: "DirectoryScheduleResourceTypes");

        migrationBuilder.DropTable(name: "DirectoryScheduleSubjectTypes");

        migrationBuilder.DropTable(name: "DirectorySuppliers");

        migrationBuilder.DropTable(name: "DirectoryTenantRooms");

        migrationBuilder.DropTable(name: "DisplayConfig_CZLED");

        migrationBuilder.DropTable(name: "DisplayConfig_CZLEDCurrentValues");

        migrationBuilder.DropTable(name: "DisplayConfig_LedNet");

        migrationBuilder.DropTable(name: "DisplayConfig_LedNetCurrentValues");

        migrationBuilder.DropTable(name: "DisplayConfig_TelesteCurrentValues");

        migrationBuilder.DropTable(name: "DisplayConfig_Watchdog");

        migrationBuilder.DropTable(name: "DisplayConfig_WatchdogCurrentValues");

        migrationBuilder.DropTable(name: "DisplayPlaylistsZones");

        migrationBuilder.DropTable(name: "EntityUpdatesRelated");

        migrationBuilder.DropTable(name: "ExternalDataClipParkingSettingsStatusFilters");

        migrationBuilder.DropTable(name: "ExternalDataComponentConfigs");

        migrationBuilder.DropTable(name: "FacebookClips");

        migrationBuilder.DropTable(name: "FileClips");

        migrationBuilder.DropTable(name: "FileGroupsVersions");

        migrationBuilder.DropTable(name: "FontFamilyMembers");

        migrationBuilder.DropTable(name: "GoogleClips");

        migrationBuilder.DropTable(name: "GroupAccountEntityUpdates");

        migrationBuilder.DropTable(name: "GroupAccountLanguages");

        migrationBuilder.DropTable(name: "GroupObjectSpecialPermissions");

        migrationBuilder.DropTable(name: "ImmoClipListingOptions");

        migrationBuilder.DropTable(name: "InputSourceClips");

        migrationBuilder.DropTable(name: "ItemHierarchies");

        // Because sorting ignores case, lower-case names such as iwatch_player_config and
        // player_advance_details sit among the capitalised ones. The underscore sorts before
        // letters, which puts player_log_files ahead of PlayerActivationPins.
        migrationBuilder.DropTable(name: "iwatch_player_config");

        migrationBuilder.DropTable(name: "LandingPageParameters");

        migrationBuilder.DropTable(name: "LicencesGroupsPlayers");

        migrationBuilder.DropTable(name: "LicencesTypesPermissions");

        // Both recurrence link tables go here, and RecurrenceOptions follows in the second run,
        // after neither of them is left.
        migrationBuilder.DropTable(name: "LinkClipRecurrenceOptions");

        migrationBuilder.DropTable(name: "LinkDisplayModelRecurrenceOptions");

        migrationBuilder.DropTable(name: "LinkedModels");

        migrationBuilder.DropTable(name: "LinkGroupAccountLoginPartners");

        migrationBuilder.DropTable(name: "LinkImmoClipDataFilters");

        migrationBuilder.DropTable(name: "LinkIUserGroupAccounts");

        migrationBuilder.DropTable(name: "LinkIUserLoginProviders");

        // The LinkIUser tables go in this run. The tables they pair, such as roles,
        // LoginProviders, WebPermissions, GroupAccounts and iusers, are all dropped in the second
        // run.
        migrationBuilder.DropTable(name: "LinkIUserRoles");

        migrationBuilder.DropTable(name: "LinkIUserWebPermissions");

        migrationBuilder.DropTable(name: "LinkPartnerUserProducts");

        migrationBuilder.DropTable(name: "LinkRealEstateComponentImmoDataFilters");

        migrationBuilder.DropTable(name: "LinkRoleGroups");

        migrationBuilder.DropTable(name: "LinkRoleWebPermissions");

        migrationBuilder.DropTable(name: "LiveStreamClips");

        migrationBuilder.DropTable(name: "Logs");

        migrationBuilder.DropTable(name: "LogsEntityNames");

        migrationBuilder.DropTable(name: "MessageClipItems");

        migrationBuilder.DropTable(name: "MessageItemFontFamilies");

        migrationBuilder.DropTable(name: "MessageItemInputValues");

        migrationBuilder.DropTable(name: "MeteoClips");

        migrationBuilder.DropTable(name: "ModelColorThemes");

        migrationBuilder.DropTable(name: "ModelCsvDataSourceSpecs");

        migrationBuilder.DropTable(name: "ModelDatasourceLink");

        migrationBuilder.DropTable(name: "ModelExcelDataSourceSpecs");

        migrationBuilder.DropTable(name: "ModelFiles");

        migrationBuilder.DropTable(name: "ModelInputFieldSelectValues");

        migrationBuilder.DropTable(name: "ModelLanguages");

        migrationBuilder.DropTable(name: "ModelsFontFamilies");

        migrationBuilder.DropTable(name: "MotionDetectionComponentConfigs");

        migrationBuilder.DropTable(name: "Office365Clips");

        migrationBuilder.DropTable(name: "OutlookCalendarClipResourceFilters");

        migrationBuilder.DropTable(name: "ParkingAlertsEmails");

        migrationBuilder.DropTable(name: "ParkingClipsParkings");

        migrationBuilder.DropTable(name: "ParkingClipsStatusFilters");

        migrationBuilder.DropTable(name: "ParkingEntries");

        migrationBuilder.DropTable(name: "ParkingEntriesArchives");

        migrationBuilder.DropTable(name: "ParkingUsersParkings");

        migrationBuilder.DropTable(name: "PartnerForms");

        // PendingEntityUpdates and PlayerEntityUpdates go here with the other
        // EntityUpdates-suffixed tables, so EntityUpdates can be dropped later with none of them
        // left.
        migrationBuilder.DropTable(name: "PendingEntityUpdates");

        migrationBuilder.DropTable(name: "player_advance_details");

        migrationBuilder.DropTable(name: "player_log_files");

        migrationBuilder.DropTable(name: "PlayerActivationPins");

        migrationBuilder.DropTable(name: "PlayerActivationSerials");

        migrationBuilder.DropTable(name: "PlayerAlertUserPreferences");

        migrationBuilder.DropTable(name: "PlayerCommandsResults");

        migrationBuilder.DropTable(name: "PlayerDisplayBrightSignConfigurations");

        migrationBuilder.DropTable(name: "PlayerDisplayDigitalViewEInkConfigurations");

        migrationBuilder.DropTable(name: "PlayerDisplayModelColorThemes");

        migrationBuilder.DropTable(name: "PlayerDisplayModelDates");

        migrationBuilder.DropTable(name: "PlayerDisplayModelDynamicInputValues");

        migrationBuilder.DropTable(name: "PlayerDisplayModelsFontFamilies");

        migrationBuilder.DropTable(name: "PlayerDisplayOnOffSchedules");

        migrationBuilder.DropTable(name: "PlayerDisplayPreviewLinks");

        migrationBuilder.DropTable(name: "PlayerDisplayScreenshots");

        migrationBuilder.DropTable(name: "PlayerEntityUpdates");

        migrationBuilder.DropTable(name: "playerhealth");

        migrationBuilder.DropTable(name: "PlayerLogs");

        migrationBuilder.DropTable(name: "PlayerPasswords");

        migrationBuilder.DropTable(name: "players_heartbeat");

        migrationBuilder.DropTable(name: "PlayersStatusMaintenances");

        migrationBuilder.DropTable(name: "PlayerUpgradeSchedules");

        migrationBuilder.DropTable(name: "PlayerUrgentMessageConfigInputValues");

        migrationBuilder.DropTable(name: "PlayerUrgentMessageConfigsFontFamilies");

        migrationBuilder.DropTable(name: "PlayerUsageHistory");

        migrationBuilder.DropTable(name: "PlaylistElementDates");

        migrationBuilder.DropTable(name: "PlaylistElementLanguages");

        migrationBuilder.DropTable(name: "PlaylistElementsFontFamilies");

        migrationBuilder.DropTable(name: "PlaylistSourceClips");

        migrationBuilder.DropTable(name: "PlaylistTags");

        migrationBuilder.DropTable(name: "ReferenceClips");

        migrationBuilder.DropTable(name: "ReportQueries");

        migrationBuilder.DropTable(name: "ScheduleClipResourceFilters");

        migrationBuilder.DropTable(name: "ScheduleEntriesOccurrencesStatus");

        migrationBuilder.DropTable(name: "ServerMaintenances");

        migrationBuilder.DropTable(name: "SignalConnections");

        // The TBL_STATISTICS data tables and the last-ids table go in this run. The
        // normalized-values and periodicities tables with the same prefix are held back until the
        // second run.
        migrationBuilder.DropTable(name: "TBL_STATISTICS_DATA_Player");

        migrationBuilder.DropTable(name: "TBL_STATISTICS_DATA_Playlist_Clip_Player");

        migrationBuilder.DropTable(name: "TBL_STATISTICS_Statistics_Generation_Last_Ids_By_Tables");

        migrationBuilder.DropTable(name: "TemplateClips");

        migrationBuilder.DropTable(name: "TextToSpeechComponentConfigs");

        // ThresholdsConfigurationThresholds goes here, and ThresholdsConfigurations waits until
        // almost the end.
        migrationBuilder.DropTable(name: "ThresholdsConfigurationThresholds");

        migrationBuilder.DropTable(name: "TransportClipRouteFilters");

        migrationBuilder.DropTable(name: "TransportClipStopFilters");

        migrationBuilder.DropTable(name: "TransportComponentRouteFilter");

        migrationBuilder.DropTable(name: "TransportComponentStopFilter");

        migrationBuilder.DropTable(name: "TransportMessageCollectionDataProviders");

        migrationBuilder.DropTable(name: "TransportMessageCollectionDisplayGroupCollections");

        migrationBuilder.DropTable(name: "TransportMessageCollectionLanguages");

        migrationBuilder.DropTable(name: "TransportMessageCollectionLibraries");

        migrationBuilder.DropTable(name: "TransportMessageCollectionPreviewModels");

        migrationBuilder.DropTable(name: "TransportMessageDisplayGroupCollectionDataProviders");

        migrationBuilder.DropTable(name: "TransportMessageDisplayGroupTargets");

        migrationBuilder.DropTable(name: "TransportMessageItemContents");

        migrationBuilder.DropTable(name: "TransportMessageItemDates");

        migrationBuilder.DropTable(name: "TransportMessageItemTargets");

        migrationBuilder.DropTable(name: "TwoFactorRememberMeTokens");

        migrationBuilder.DropTable(name: "UserLandingSettings");

        migrationBuilder.DropTable(name: "UserObjectSpecialPermissions");

        migrationBuilder.DropTable(name: "WebComponentConfigs");

        migrationBuilder.DropTable(name: "WebPageClips");

        // Start of the second run, whose order no longer follows names. Each table below comes
        // after the first-run tables whose names build on it; DirectoryClips follows
        // DirectoryClipCategoryFilters, for instance. Where SQLite enforces a foreign key,
        // dropping a referenced table while rows still point to it fails, so keep each table below
        // every table that refers to it when reordering.
        migrationBuilder.DropTable(name: "DirectoryClips");

        migrationBuilder.DropTable(name: "DirectoryCategories");

        migrationBuilder.DropTable(name: "DirectoryPartners");

        migrationBuilder.DropTable(name: "DirectoryDirections");

        migrationBuilder.DropTable(name: "DirectorySchedules");

        migrationBuilder.DropTable(name: "DirectoryRooms");

        migrationBuilder.DropTable(name: "DirectoryTenants");

        migrationBuilder.DropTable(name: "ExternalDataClipParkingSettings");

        // The font attribute tables go before FontFamilies. FontFamilies itself waits until
        // FontFamilyMembers and every FontFamilies-suffixed link table from the first run is gone.
        migrationBuilder.DropTable(name: "FontFiles");

        migrationBuilder.DropTable(name: "FontStretchs");

        migrationBuilder.DropTable(name: "FontStyles");

        migrationBuilder.DropTable(name: "FontWeights");

        migrationBuilder.DropTable(name: "LandingPages");

        migrationBuilder.DropTable(name: "LicencesGroups");

        migrationBuilder.DropTable(name: "LicencesPermissions");

        migrationBuilder.DropTable(name: "LicencesTypes");

        migrationBuilder.DropTable(name: "RecurrenceOptions");

        // ImmoClips goes after ImmoClipListingOptions and LinkImmoClipDataFilters. ImmoDataFilters
        // follows once LinkRealEstateComponentImmoDataFilters has also gone, and
        // RealEstateComponents comes right after it.
        migrationBuilder.DropTable(name: "ImmoClips");

        migrationBuilder.DropTable(name: "LoginProviders");

        migrationBuilder.DropTable(name: "ImmoDataFilters");

        migrationBuilder.DropTable(name: "RealEstateComponents");

        // roles goes only after LinkIUserRoles, LinkRoleGroups and LinkRoleWebPermissions.
        // WebPermissions comes later still, after LinkIUserWebPermissions is gone as well.
        migrationBuilder.DropTable(name: "roles");

        migrationBuilder.DropTable(name: "ApplicationSessions");

        // Message tables unwind from the outside in: MessageClipItems and the MessageItem value
        // tables went in the first run, then MessageClips, then MessageItem.
        migrationBuilder.DropTable(name: "MessageClips");

        migrationBuilder.DropTable(name: "MessageItem");

        migrationBuilder.DropTable(name: "ModelDatasources");

        migrationBuilder.DropTable(name: "OutlookCalendarClips");

        migrationBuilder.DropTable(name: "ParkingClips");

        migrationBuilder.DropTable(name: "ParkingUsers");

        migrationBuilder.DropTable(name: "playercommands");

        migrationBuilder.DropTable(name: "ColorThemes");

        // EntityUpdates follows EntityUpdatesRelated, PendingEntityUpdates, PlayerEntityUpdates
        // and GroupAccountEntityUpdates. EntityTypes is dropped a few calls later.
        migrationBuilder.DropTable(name: "EntityUpdates");

        migrationBuilder.DropTable(name: "PlayerLogMessages");

        migrationBuilder.DropTable(name: "ModelInputFields");

        migrationBuilder.DropTable(name: "PlayerUrgentMessageConfigs");

        migrationBuilder.DropTable(name: "FontFamilies");

        migrationBuilder.DropTable(name: "Tags");

        migrationBuilder.DropTable(name: "Reports");

        // ScheduleClips and ScheduleEntries go after their first-run filter and occurrence-status
        // tables, and Schedules comes later in this run.
        migrationBuilder.DropTable(name: "ScheduleClips");

        migrationBuilder.DropTable(name: "ScheduleEntries");

        migrationBuilder.DropTable(name: "TBL_STATISTICS_Normalized_Values_nvarchar_256");

        migrationBuilder.DropTable(name: "TBL_STATISTICS_Periodicities");

        migrationBuilder.DropTable(name: "TransportClips");

        migrationBuilder.DropTable(name: "TransportComponentConfigs");

        // The transport message tables unwind inward: first the items and display groups, then the
        // display-group collections, and TransportMessageCollections last, after every
        // TransportMessageCollection link table from the first run.
        migrationBuilder.DropTable(name: "TransportMessageDisplayGroups");

        migrationBuilder.DropTable(name: "TransportMessageItems");

        migrationBuilder.DropTable(name: "ExternalDataClips");

        migrationBuilder.DropTable(name: "EntityTypes");

        migrationBuilder.DropTable(name: "MessageCollection");

        // Parkings goes after ParkingClipsParkings and ParkingUsersParkings have gone in the first
        // run and ParkingClips and ParkingUsers earlier in this run.
        migrationBuilder.DropTable(name: "Parkings");

        migrationBuilder.DropTable(name: "WebPermissions");

        migrationBuilder.DropTable(name: "DirectoryLocations");

        migrationBuilder.DropTable(name: "Schedules");

        migrationBuilder.DropTable(name: "ModelComponents");

        // PlayerDisplayModels and then PlayerDisplay close out the PlayerDisplay family, after the
        // screenshots, schedules, preview links and model value tables.
        migrationBuilder.DropTable(name: "PlayerDisplayModels");

        migrationBuilder.DropTable(name: "TransportMessageDisplayGroupCollections");

        migrationBuilder.DropTable(name: "TransportMessageCollections");

        // PlaylistElements goes after its dates, languages and font-family tables, and playlists
        // follows a few calls later, after PlaylistTags and PlaylistSourceClips.
        migrationBuilder.DropTable(name: "PlaylistElements");

        migrationBuilder.DropTable(name: "DirectoryFloorPoints");

        migrationBuilder.DropTable(name: "PlayerDisplay");

        migrationBuilder.DropTable(name: "DataProviders");

        migrationBuilder.DropTable(name: "playlists");

        migrationBuilder.DropTable(name: "DirectoryFloors");

        migrationBuilder.DropTable(name: "DisplayScenarios");

        migrationBuilder.DropTable(name: "products");

        migrationBuilder.DropTable(name: "DirectoryBuildings");

        // The file tables go in three steps: FileGroupsVersions in the first run, files here, and
        // FileGroups after it.
        migrationBuilder.DropTable(name: "files");

        // Models goes after ModelComponents, ModelDatasources, LinkedModels and every
        // Model-prefixed link table dropped above.
        migrationBuilder.DropTable(name: "Models");

        migrationBuilder.DropTable(name: "ThresholdsConfigurations");

        migrationBuilder.DropTable(name: "sites");

        migrationBuilder.DropTable(name: "DirectoryEntries");

        // The meteo tables go from meteo_city to meteo_province to meteo_country, with other drops
        // in between.
        migrationBuilder.DropTable(name: "meteo_city");

        migrationBuilder.DropTable(name: "FileGroups");

        // iusers goes only after every LinkIUser table has been dropped.
        migrationBuilder.DropTable(name: "iusers");

        migrationBuilder.DropTable(name: "datagroups");

        // Directories goes after every other Directory-prefixed table, the last of which is
        // DirectoryEntries.
        migrationBuilder.DropTable(name: "Directories");

        migrationBuilder.DropTable(name: "meteo_province");

        // GroupAccounts goes after GroupAccountLanguages, GroupAccountEntityUpdates,
        // LinkIUserGroupAccounts and LinkGroupAccountLoginPartners.
        migrationBuilder.DropTable(name: "GroupAccounts");

        // meteo_country is the last drop; once it runs, none of the 226 tables named in Down are
        // left in the database.
        migrationBuilder.DropTable(name: "meteo_country");
    }
}
