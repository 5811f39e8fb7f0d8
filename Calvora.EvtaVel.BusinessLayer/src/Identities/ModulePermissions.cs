/*
 * Central table of permission strings held as compile-time constants. Module names come first;
 * most other values have the form Module.Action, where Module is the value of one of those module
 * constants, such as "Playlists.UploadFiles" under PLAYLIST_MODULE. Modules combined with
 * ACCESS_PERMISSION_KW builds an access permission from a module name. Because these are const
 * fields, C# copies their values into every assembly that uses them when it compiles, so a changed
 * value reaches other assemblies only after they are rebuilt.
 */
using System.Collections.Generic;
namespace Calvora.EvtaVel.BusinessLayer.Identities;

/// <summary>
/// Static and holds no instance state; every member is a string constant except the Modules list.
/// </summary>
public static class ModulePermissions
{
    //MODULE ################################"
    public const string PLAYLIST_MODULE = "Playlists";
    /// <summary>
    /// Presence has only an Access permission in this class, which equals PRESENCE_MODULE plus
    /// ACCESS_PERMISSION_KW.
    /// </summary>
    public const string PRESENCE_MODULE = "Presence";
    public const string STATISTICS_MODULE = "Statistics";
    /// <summary>
    /// Also the prefix of the SecurityAdmin permissions, including the three whose constant names
    /// mention a login provider but whose values do not.
    /// </summary>
    public const string SECURITYADMIN_MODULE = "SecurityAdmin";
    /// <summary>
    /// The value is "EVVAVIOAdmin" whatever the constant's name. It is the prefix of every
    /// ITESADMIN_ permission, including the two built by interpolation below.
    /// </summary>
    public const string ITESADMIN_MODULE = "EVVAVIOAdmin";
    public const string IMMOSEARCH_MODULE = "ImmoSearch";
    public const string MESSAGE_MODULE = "Message";
    public const string MEDIA_MODULE = "Media";
    public const string PLAYER_MODULE = "Player";
    /// <summary>
    /// Plural "Templates", and every TEMPLATE_ permission below starts with "Templates." to match.
    /// </summary>
    public const string TEMPLATE_MODULE = "Templates";
    /// <summary>
    /// Directory permissions exist below, but no "Directory.Access" constant is declared here.
    /// </summary>
    public const string DIRECTORY_MODULE = "Directory";
    /// <summary>
    /// Only EXTERNAL_EXCEL_CLIPS uses this prefix; PLAYLIST_CLIPTYPE_EXTERNAL refers to external
    /// data but starts with "Playlists.".
    /// </summary>
    public const string EXTERNALDATA_MODULE = "ExternalData";
    public const string REPORTING_MODULE = "Reporting";
    public const string DATAPROVIDER_MODULE = "DataProvider";
    public const string TRANSPORT_MODULE = "Transport";
    public const string ALERTS_MODULE = "Alerts";
    public const string JDM_MODULE = "JDM";
    /// <summary>
    /// No permission constant in this class starts with "CustomInterface.".
    /// </summary>
    public const string CUSTOM_UI_MODULE = "CustomInterface";
    /// <summary>
    /// British spelling "Licence", shared by every LICENCE_ permission value.
    /// </summary>
    public const string LICENCE_MODULE = "Licence";


    /// <summary>
    /// Holds only three of the module names, so code that walks this list covers Playlists,
    /// Presence and Statistics and no other module. It is a mutable static list, so anything added
    /// to it is seen by every caller in the process.
    /// </summary>
    public static List<string> Modules = new List<string>() { PLAYLIST_MODULE, PRESENCE_MODULE, STATISTICS_MODULE};
    /// <summary>
    /// Appended to a module name to form its access permission: PLAYLIST_MODULE + ".Access" gives
    /// "Playlists.Access", the same string as PLAYLIST_ACCESS, and the same holds for
    /// PRESENCE_ACCESS and STATISTICS_ACCESS.
    /// </summary>
    public const string ACCESS_PERMISSION_KW = ".Access";

    //OTHER KW PERMISSION
    //TEMPLATE ################################"
    public const string TEMPLATE_EDIT_TEMPLATE = "Templates.EditTemplate";
    /// <summary>
    /// Constant names and values do not always share wording ("MODEL_MULTIZONES" holds
    /// "EditMultiZones"), so a permission must be matched by its value, not its name.
    /// </summary>
    public const string TEMPLATE_MODEL_MULTIZONES = "Templates.EditMultiZones";
    public const string TEMPLATE_MODEL_ALTERDESPITEUSAGERESTRICTION = "Templates.AlterDespiteUsageRestriction";
    public const string TEMPLATE_MODEL_CREATECOPYONRESTRICTION = "Templates.CreateCopyOnRestriction";
    public const string TEMPLATE_COLOR_THEME_SWITCH = "Templates.SwitchColorTheme";
    public const string TEMPLATE_COLOR_THEME_ADMIN = "Templates.ColorThemeAdmin";
    public const string TEMPLATE_ADD_HTML_MODEL = "Templates.AddHtmlModel";
    public const string TEMPLATE_EXPORT_TEMPLATES = "Templates.ExportTemplates";



    //PLAYLIST ################################"
    public const string PLAYLIST_ACCESS = "Playlists.Access";
    /// <summary>
    /// File operations are separate permissions from PLAYLIST_ACCESS; holding access alone grants
    /// none of them.
    /// </summary>
    public const string PLAYLIST_UPLOAD_FILES = "Playlists.UploadFiles";
    public const string PLAYLIST_DELETE_FILES = "Playlists.DeleteFiles";
    public const string PLAYLIST_RENAME_FILES = "Playlists.RenameFiles";
    public const string PLAYLIST_CREATE_FOLDERS = "Playlists.CreateFolders";
    public const string PLAYLIST_SHARE_FOLDERS = "Playlists.ShareFolders";
    public const string PLAYLIST_EDITMASTERCLIPS = "Playlists.EditMasterClips";
    /// <summary>
    /// Lives under the Playlists prefix even though ImmoSearch has its own clip-type permissions
    /// further down.
    /// </summary>
    public const string PLAYLIST_CLIPTYPE_IMMO = "Playlists.ClipTypes_Immo";
    public const string PLAYLIST_MODIFY_DISPLAY_TEMPLATES = "Playlists.ModifyDisplayTemplates";
    public const string PLAYLIST_MANAGE_PLAYLIST_ACCESS = "Playlists.ManagePlaylistAccess";
    public const string PLAYLIST_RESTRICT_CLIP_ACCESS = "Playlists.RestrictClipAccess";
    public const string PLAYLIST_DISTRIBUTION_MODULE_ACCESS = "Playlists.DistributionModuleAccess";
    public const string PLAYLIST_TIMELINE_ACCESS = "Playlists.TimelineAccess";
    public const string PLAYLIST_MANAGE_DISPLAY_SCENARIO = "Playlists.DisplayScenarioManagement";


    //CLIP TYPES
    public const string PLAYLIST_CLIPTYPE_WEBPAGE = "Playlists.ClipTypes_WebPage";
    /// <summary>
    /// Every clip type here shares the "Playlists.ClipTypes_" prefix, as does
    /// PLAYLIST_CLIPTYPE_IMMO above. A prefix test on that string would not match the ImmoSearch or
    /// ExternalData clip types, which use other module prefixes.
    /// </summary>
    public const string PLAYLIST_CLIPTYPE_GOOGLE = "Playlists.ClipTypes_Google";
    public const string PLAYLIST_CLIPTYPE_PLAYLIST = "Playlists.ClipTypes_Playlist";
    public const string PLAYLIST_CLIPTYPE_STATICTEMPLATE = "Playlists.ClipTypes_StaticTemplate";
    public const string PLAYLIST_CLIPTYPE_EXTERNAL = "Playlists.ClipTypes_ExternalData";
    public const string PLAYLIST_CLIPTYPE_WEATHER = "Playlists.ClipTypes_WeatherForecast";
    public const string PLAYLIST_CLIPTYPE_INPUTSOURCE = "Playlists.ClipTypes_InputSource";
    public const string PLAYLIST_CLIPTYPE_LIVESTREAM = "Playlists.ClipTypes_LiveStream";
    public const string PLAYLIST_CLIPTYPE_FACEBOOK = "Playlists.ClipTypes_Facebook";
    public const string PLAYLIST_CLIPTYPE_REFERENCE = "Playlists.ClipTypes_Reference";
    
    //PLAYER Dashboard ################################"
    public const string ACCESS_PLAYER_DASHBOARD = "PlayerDashboard";
    /// <summary>
    /// Differs from ACCESS_PLAYER_DASHBOARD just above, whose value "PlayerDashboard" has no module
    /// prefix and no dot; the two are distinct permissions.
    /// </summary>
    public const string PLAYLIST_ACCESS_PLAYER_DASHBOARD = "Playlists.PlayerDashboard";
    public const string PLAYLIST_SEND_COMMAND = "Playlists.SendPlayerCommand";
    public const string PLAYLIST_DELETE_SITES = "Playlists.DeleteSites";
    /// <summary>
    /// Site and player management values start with "Playlists." rather than PLAYER_MODULE's
    /// "Player.".
    /// </summary>
    public const string PLAYLIST_DELETE_PLAYERS = "Playlists.DeletePlayers";
    public const string PLAYLIST_EDIT_SITES = "Playlists.EditPlayerSites";
    public const string PLAYLIST_EDIT_PLAYERS = "Playlists.EditPlayer";
    public const string PLAYLIST_CREATE_PLAYERS = "Playlists.CreatePlayer";
    public const string PLAYLIST_EDIT_MOVESITES = "Playlists.MoveSites";
    public const string PLAYLIST_EDIT_MOVEPLAYERS = "Playlists.MovePlayers";

    //PLAYERS ################################"

    public const string PLAYER_DETAILS_LOGS = "Player.PlayerDetailsSeePlayerLogs";
    /// <summary>
    /// From here values use the "Player." prefix, matching PLAYER_MODULE.
    /// </summary>
    public const string PLAYER_MODIFY_PASSWORDS = "Player.PlayerModifyPasswords";
    public const string PLAYER_VIEW_PASSWORDS = "Player.PlayerViewPasswords";
    public const string PLAYER_GENERATE_PIN = "Player.PlayerGeneratePin";
    public const string PLAYER_SEE_SCREENSHOTS = "Player.PlayerSeeScreenshots";
    public const string PLAYER_ACCESS_ADVANCED_DETAILS = "Player.PlayerAccessAdvancedDetails";
    /// <summary>
    /// Estimate and report are separate values, "Player.BandwidthEstimate" and
    /// "Player.BandwidthReport".
    /// </summary>
    public const string PLAYER_CALCULATE_BANDWIDTH_ESTIMATE = "Player.BandwidthEstimate";
    public const string PLAYER_USE_BANDWIDTH_REPORT = "Player.BandwidthReport";
    public const string PLAYER_EDIT_ONOFF_SCHEDULE = "Player.PlayerEditOnOffSchedule";
    public const string PLAYER_EDIT_UPGRADE_SCHEDULE = "Player.PlayerEditUpgradeSchedule";
    public const string PLAYER_ADD_DISPLAY = "Player.AddDisplay";
    public const string PLAYER_MODIFY_DISPLAY = "Player.ModifyDisplay";
    /// <summary>
    /// One threshold permission per screen kind; each is separate from PLAYER_MODIFY_DISPLAY, so
    /// editing a display does not include its thresholds.
    /// </summary>
    public const string PLAYER_MODIFY_DISPLAY_CZLEDSCREEN_THRESHOLDS = "Player.ModifyDisplayCZLEDScreenThresholds";
    public const string PLAYER_MODIFY_DISPLAY_WATCHDOGSCREEN_THRESHOLDS = "Player.ModifyDisplayWatchdogScreenThresholds";
    public const string PLAYER_MODIFY_DISPLAY_LEDNETCREEN_THRESHOLDS = "Player.ModifyDisplayLedNetScreenThresholds";


    //PRESENCE ################################"
    public const string PRESENCE_ACCESS = "Presence.Access";

    //STATISTICS ################################"
    public const string STATISTICS_ACCESS = "Statistics.Access";

    //SECURITY ADMIN ################################"
    public const string SECURITYADMIN_ACCESS = "SecurityAdmin.Access";
    /// <summary>
    /// Each SecurityAdmin action is its own string, separate from "SecurityAdmin.Access".
    /// </summary>
    public const string SECURITYADMIN_MANAGEUSERS = "SecurityAdmin.ManageUsers";
    public const string SECURITYADMIN_MANAGEROLES = "SecurityAdmin.ManageRoles";
    public const string SECURITYADMIN_MANAGEACCOUNTGROUPS = "SecurityAdmin.ManageAccountGroups";
    public const string SECURITYADMIN_MODIFICATIONSHISTORY = "SecurityAdmin.ModificationsHistory";
    public const string SECURITYADMIN_PWDPOLICY = "SecurityAdmin.PwdPolicy";
    /// <summary>
    /// Values are "SecurityAdmin.Read", "SecurityAdmin.Update" and "SecurityAdmin.Management",
    /// without the login-provider wording of the names.
    /// </summary>
    public const string SECURITYADMIN_LOGINPROVIDER_READ = "SecurityAdmin.Read";
    public const string SECURITYADMIN_LOGINPROVIDER_UPDATE = "SecurityAdmin.Update";
    public const string SECURITYADMIN_LOGINPROVIDER_MANAGEMENT = "SecurityAdmin.Management";

    //EVVAVIO ADMIN ################################"
    public const string ITESADMIN_ACCESS = "EVVAVIOAdmin.Access";
    /// <summary>
    /// Uses the "EVVAVIOAdmin." prefix, the value of ITESADMIN_MODULE.
    /// </summary>
    public const string ITESADMIN_PROVIDERDB = "EVVAVIOAdmin.ProviderStatusDashboardAccess";
    //IMMOSEARCH ################################"
    public const string IMMOSEARCH_ACCESS = "ImmoSearch.Access";
    /// <summary>
    /// ImmoSearch clip types use "ImmoSearch.ClipTypes_", not the Playlists clip-type prefix.
    /// </summary>
    public const string IMMOSEARCH_CLIPTYPE_TRANSACTIONBOARD = "ImmoSearch.ClipTypes_TransactionBoard";
    public const string IMMOSEARCH_CLIPTYPE_TOPAGENTS = "ImmoSearch.ClipTypes_TopAgents";
    public const string IMMOSEARCH_ADD_AGENTS = "ImmoSearch.AddAgents";

    //MESSAGE ################################"
    public const string MESSAGE_ACCESS = "Message.Access";
    public const string MESSAGE_USE_GROUPS = "Message.UseGroups";
    public const string MESSAGE_MANAGE_GROUPS = "Message.ManageGroups";
    public const string MESSAGE_MANAGE_MESSAGES = "Message.ManageMessages";
    public const string MESSAGE_GROUPS_CREATE = "Message.CreateGroups";
    public const string MESSAGE_GROUPS_DELETE = "Message.DeleteGroups";
    /// <summary>
    /// The value reads "CopyMessageGroups" while the name reads GROUPS_COPY.
    /// </summary>
    public const string MESSAGE_GROUPS_COPY = "Message.CopyMessageGroups";
    public const string MESSAGE_SAVE_WITHOUT_PREVIEW = "Message.SaveWithoutPreview";
    public const string MESSAGE_SENDURGENT_MESSAGES = "Message.SendUrgentMessages";
    public const string MESSAGE_GROUP_SHARING = "Message.GroupSharing";
    /// <summary>
    /// Sits in the message section but carries the "Media." prefix; it equals MEDIA_MODULE plus
    /// ACCESS_PERMISSION_KW, although Media is not in Modules.
    /// </summary>
    public const string MEDIA_ACCESS = "Media.Access";

    //DIRECTORY ################################"
    public const string DIRECTORY_BUILDINGMANAGEMENT = "Directory.BuildingManagement";
    /// <summary>
    /// Directory values end in "Access" without being Module.Access strings, for example
    /// "Directory.BuildingScheduleAccess".
    /// </summary>
    public const string DIRECTORY_BUILDINGSCHEDULE = "Directory.BuildingScheduleAccess";
    public const string DIRECTORY_BUILDINGFLOORS = "Directory.BuildingFloorsAccess";

    //EXTERNAL AREA ################################"
    public const string EXTERNAL_EXCEL_CLIPS = "ExternalData.ClipTypes_Excel";

    //PARKINGS DYNAMIQUES################################"
    public const string JDM_CREATE_PARKING_CLIPS = "JDM.CreateParkingClips";
    /// <summary>
    /// Uses the "JDM." prefix, the value of JDM_MODULE.
    /// </summary>
    public const string JDM_PARKING_MANAGEMENT = "JDM.ParkingManagement";
    /// <summary>
    /// The value is "JDM.ManagerParkingAlerts", wording the name does not show.
    /// </summary>
    public const string JDM_PARKING_Alerts= "JDM.ManagerParkingAlerts";

    //REPORTING ################################"
    public const string REPORTING_READ = "Reporting.Read";
    /// <summary>
    /// Reporting has only Read and Write here, and no "Reporting.Access" constant.
    /// </summary>
    public const string REPORTING_WRITE = "Reporting.Write";

    //DATAPROVIDER ################################"
    public const string DATA_DATAPROVIDER_READ = "DataProvider.Read";
    /// <summary>
    /// Same Read/Update/Management trio as the SecurityAdmin login-provider values, but under the
    /// "DataProvider." prefix, so the strings do not collide.
    /// </summary>
    public const string DATA_DATAPROVIDER_UPDATE = "DataProvider.Update";
    public const string DATA_DATAPROVIDER_MANAGEMENT = "DataProvider.Management";

    //TRANSPORT ################################"
    public const string TRANSPORT_CREATE_TRANSPORT_CLIPS = "Transport.CreateTransportClips";
    /// <summary>
    /// Transport message permissions are separate from the Message module's ones because their
    /// values start with "Transport.".
    /// </summary>
    public const string TRANSPORT_MESSAGE_MANAGE_GROUPS = "Transport.ManageMessageGroups";
    public const string TRANSPORT_MESSAGE_MANAGE_MESSAGES = "Transport.ManageMessages";
    public const string TRANSPORT_MESSAGE_GROUPS_DELETE = "Transport.DeleteMessageGroups";
    public const string TRANSPORT_MESSAGE_MESSAGES_DELETE = "Transport.DeleteMessages";
    /// <summary>
    /// Collections and display groups each have their own manage and delete permissions.
    /// </summary>
    public const string TRANSPORT_MESSAGE_MANAGE_DISPLAYGROUPS_COLLECTIONS = "Transport.ManageMessageDisplayGroupCollections";
    public const string TRANSPORT_MESSAGE_MANAGE_DISPLAYGROUPS = "Transport.ManageMessageDisplayGroups";
    public const string TRANSPORT_MESSAGE_DISPLAYGROUPS_COLLECTIONS_DELETE = "Transport.DeleteMessageDisplayGroupCollections";
    public const string TRANSPORT_MESSAGE_DISPLAYGROUPS_DELETE = "Transport.DeleteMessageDisplayGroups";
    public const string TRANSPORT_MESSAGE_MANAGE_LIBRARIES = "Transport.ManageMessageLibraries";
    public const string TRANSPORT_MESSAGE_MANAGE_LIBRARIES_MESSAGES = "Transport.ManageMessageLibraryMessages";
    public const string TRANSPORT_MESSAGE_LIBRARIES_DELETE = "Transport.DeleteMessageLibraries";
    /// <summary>
    /// Deleting library messages is separate from deleting libraries and from managing library
    /// messages.
    /// </summary>
    public const string TRANSPORT_MESSAGE_LIBRARIES_MESSAGES_DELETE = "Transport.DeleteMessageLibraryMessages";


    //ALERTS ################################"
    public const string ALERTS_THRESHOLDS_READ = "Alerts.ThresholdsRead";
    /// <summary>
    /// Read, management and update are three separate strings, so holding one implies none of the
    /// others.
    /// </summary>
    public const string ALERTS_THRESHOLDS_MANAGEMENT = "Alerts.ThresholdsManagement";
    public const string ALERTS_THRESHOLDS_UPDATE = "Alerts.ThresholdsUpdate";


    //LICENCE ################################"

    public const string LICENCE_STARTER_LEGACY = "Licence.Starter_Legacy";
    /// <summary>
    /// The legacy tiers are distinct strings from LICENCE_STARTER and LICENCE_PRO below.
    /// </summary>
    public const string LICENCE_PRO_LEGACY = "Licence.Pro_Legacy";
    public const string LICENCE_STARTER = "Licence.Starter";
    public const string LICENCE_PRO = "Licence.Pro";
    /// <summary>
    /// Five licence tier values in all, each under the "Licence." prefix.
    /// </summary>
    public const string LICENCE_PREMIUM = "Licence.Premium";


    //ITESADMIN ################################"

    public const string ITESADMIN_CANASSIGN_SUPERPERMISSIONS = $"{ITESADMIN_MODULE}.CanAssignSuperPermissions";

    //PLAYER ################################"
    public const string PLAYER_EDIT_ACTIVATIONDATE = "Player.PlayerEditActivationDate";
    /// <summary>
    /// Later sections repeat module headings used above, so a module's permissions are split
    /// between two places in the class.
    /// </summary>
    public const string PLAYER_EDIT_SETPLAYERASDEMO = "Player.SetPlayerAsDemo";
    public const string PLAYER_ADVANCEDDETAILS_CLIENTLOG_ACCESS = "Player.AccessClientLogs";
    /// <summary>
    /// The value is "Player.AccessReleaseChannel".
    /// </summary>
    public const string PLAYER_RELEASECHANEL_MANAGEMENT = "Player.AccessReleaseChannel";

    //SECURITY ADMIN ################################"
    public const string SECURITYADMIN_MANAGE_DELETED_ACCOUNTGROUPS = "SecurityAdmin.ManageDeletedAccountGroups";
    /// <summary>
    /// Another SecurityAdmin permission, under the same prefix as the block above.
    /// </summary>
    public const string SECURITYADMIN_EDITUSERS_EXCLUDESESSIONUSER = "SecurityAdmin.EditUsersExcludeSessionUser";

    //EVVAVIO ADMIN ################################"
    public const string ITESADMIN_GROUPCOPY = "EVVAVIOAdmin.GroupCopyAccess";
    public const string ITESADMIN_GROUPEXPORT = "EVVAVIOAdmin.GroupExportAccess";
    public const string ITESADMIN_IMMOPROVIDERS = "EVVAVIOAdmin.ImmoProvidersAccess";
    public const string ITESADMIN_VALIDATEVERSION = "EVVAVIOAdmin.ValidateVersion";
    public const string ITESADMIN_GENERATE_LOADTEST = "EVVAVIOAdmin.GenerateLoadTest";
    /// <summary>
    /// Uses the same "EVVAVIOAdmin." prefix as the other ITESADMIN_ values.
    /// </summary>
    public const string ITESADMIN_HUBSPOTCOMPANY_ACCESS = "EVVAVIOAdmin.AccessHubspotCompany";

    //IMMO SEARCH ################################"
    public const string IMMOSEARCH_ACCESS_IMMOGROUP_PROVIDERS = "ImmoSearch.GroupProviders";

    //MEDIA ################################"
    public const string MEDIA_UPLOAD_SPECIALFILES = "Media.UploadSpecialFiles";
    /// <summary>
    /// Media has three permissions in total: this one, MEDIA_UPLOAD_SPECIALFILES and MEDIA_ACCESS.
    /// </summary>
    public const string MEDIA_VIDEOCONVERSION_SETTINGS = "Media.VideoConversionSettings";

    //DATA PROVIDER ################################"
    public const string DATA_DATAPROVIDER_ACCESS_INTERNALCLASS = "DataProvider.InternalClass";

    //TRANSPORT ################################"
    public const string TRANSPORT_MANAGE_LEGACYTRANSITPROVIDERS = "Transport.ManageLegacyTransitProviders";
    /// <summary>
    /// Data provider edit, read and delete under Transport differ from the DataProvider module's
    /// values by prefix.
    /// </summary>
    public const string TRANSPORT_DATAPROVIDERS_EDIT = "Transport.EditTransportDataProviders";
    public const string TRANSPORT_DATAPROVIDERS_READ = "Transport.ReadTransportDataProviders";
    public const string TRANSPORT_DATAPROVIDERS_DELETE = "Transport.DeleteTransportDataProviders";
    public const string TRANSPORT_DATAPROVIDERS_IMPORTS_EDIT = "Transport.EditTransportDataProvidersImports";
    public const string TRANSPORT_DATAPROVIDERS_IMPORTS_READ = "Transport.ReadTransportDataProvidersImports";
    /// <summary>
    /// Imports have their own edit, read and delete values, apart from the data providers they
    /// belong to.
    /// </summary>
    public const string TRANSPORT_DATAPROVIDERS_IMPORTS_DELETE = "Transport.DeleteTransportDataProvidersImports";

    //ALERTS ################################"
    public const string ALERTS_GROUPACCOUNTEXPIRY_MANAGEMENT = "Alerts.AccountExpiryManagement";

    //LICENCE ################################"
    public const string LICENCE_COUNT_MANAGEMENT = "Licence.ManageLicenceCount";
    /// <summary>
    /// Together with LICENCE_COUNT_MANAGEMENT, the two non-tier licence permissions.
    /// </summary>
    public const string LICENCE_READ = "Licence.Read";
    //OTHERS ################################"
    public const string MANAGE_ALL_PLAYERS = "ManageAllPlayers";
    /// <summary>
    /// Has no module prefix and no dot, like MANAGE_ALL_PLAYERS just above; it also forms the
    /// suffix of ITESADMIN_SUPERUSER.
    /// </summary>
    public const string EVVAVIO_ALL_PERMISSIONS = "AllPermissions";
    /// <summary>
    /// Evaluates to "EVVAVIOAdmin.AllPermissions", a different string from EVVAVIO_ALL_PERMISSIONS.
    /// </summary>
    public const string ITESADMIN_SUPERUSER = $"{ITESADMIN_MODULE}.{EVVAVIO_ALL_PERMISSIONS}";

    /// <summary>
    /// Its prefix "TrialAcess" matches no module constant in this class.
    /// </summary>
    public const string EVALUATION_MODE_ACCESS = "TrialAcess.EvaluationMode";
}
