using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite checks foreign keys on writes, not when a table is created, so the tables can
            // be created in any order; the indexes follow once every table exists.
            CreateStatisticsPlaylistClipPlayerTable(migrationBuilder);
            CreateFontFamilyAndDirectoryLinkTables(migrationBuilder);
            CreateLinkAndDisplayModelTables(migrationBuilder);
            CreateFilterAndFloorPointLinkTables(migrationBuilder);
            CreateRoomLocationDirectionTable(migrationBuilder);

            migrationBuilder.CreateTable(
                name: "TBL_STATISTICS_DATA_Player",
                columns: table => new TblStatisticsDataPlayerColumns
                {
                    dtStartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    dtEndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    iAccountGroupId = table.Column<int>(type: "INTEGER", nullable: false),
                    biAccountGroupName_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    tiPeriodicity = table.Column<byte>(type: "INTEGER", nullable: false),
                    biPlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    biPlayerName_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    biPlayerReference_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    BiBandwidthInboundKb = table.Column<long>(type: "INTEGER", nullable: false),
                    BiBandwidthOutboundKb = table.Column<long>(type: "INTEGER", nullable: false),
                    BiBandwidthTotalKb = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: new TableConstraints().ConfigurePlayerDataConstraints);

            migrationBuilder.CreateTable(
                name: "TransportMessageCollectionDisplayGroupCollections",
                columns: table => new TransportMessageCollectionDisplayGroupCollectionColumns
                {
                    TransportMessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    TransportMessageDisplayGroupCollectionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: new TableConstraints().ConfigureTransportMessageCollectionDisplayGroupCollections);

            migrationBuilder.CreateTable(
                name: "TransportMessageDisplayGroupCollectionDataProviders",
                columns: table => new TransportMessageDisplayGroupCollectionDataProviderColumns
                {
                    TransportMessageDisplayGroupCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    DataProviderId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: new TableConstraints().ConfigureTransportMessageDisplayGroupCollectionDataProviders);

            migrationBuilder.CreateTable(
                name: "DirectoryEntriesFontFamilies",
                columns: table => new DirectoryEntriesFontFamilyColumns
                {
                    DirectoryEntryId = table.Column<long>(type: "INTEGER", nullable: false),
                    FontFamilyId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: new TableConstraints().ConfigureDirectoryEntriesFontFamilies);

            migrationBuilder.CreateTable(
                name: "ModelFiles",
                columns: table => new ModelFileColumns
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    fileId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: new TableConstraints().ConfigureModelFiles);

            migrationBuilder.CreateTable(
                name: "TransportMessageCollectionDataProviders",
                columns: table => new TransportMessageCollectionDataProviderColumns
                {
                    TransportMessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    DataProviderId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: ConfigureTransportMessageCollectionDataProviders);

            migrationBuilder.CreateTable(
                name: "TransportMessageCollectionLanguages",
                columns: table => new TransportMessageCollectionLanguageColumns
                {
                    TransportMessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    LanguageCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 16, nullable: false)
                },
                constraints: ConfigureTransportMessageCollectionLanguages);

            migrationBuilder.CreateTable(
                name: "TransportMessageCollectionLibraries",
                columns: table => new TransportMessageCollectionLibraryColumns
                {
                    TransportMessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    TransportMessageCollectionLibraryId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: ConfigureTransportMessageCollectionLibraries);

            migrationBuilder.CreateTable(
                name: "TransportMessageCollectionPreviewModels",
                columns: table => new TransportMessageCollectionPreviewModelColumns
                {
                    TransportMessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    ModelId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: ConfigureTransportMessageCollectionPreviewModels);

            migrationBuilder.CreateTable(
                name: "DataProtectionKeys",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FriendlyName = table.Column<string>(type: "TEXT", nullable: true),
                    Xml = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DataProtectionKeys", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "EntityTypes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ClassName = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntityTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FileGroups",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    ConversionProgress = table.Column<decimal>(type: "TEXT", nullable: true),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false),
                    StorageInstanceId = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileGroups", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FontFiles",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FileType = table.Column<string>(type: "TEXT", nullable: true),
                    FileHash = table.Column<string>(type: "TEXT", nullable: true),
                    FileFontFamily = table.Column<string>(type: "TEXT", nullable: true),
                    FileStyle = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontFiles", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FontStretchs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontStretchs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FontStyles",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontStyles", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "FontWeights",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Value = table.Column<short>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontWeights", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "GroupAccounts",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PwdExpirationDays = table.Column<int>(type: "INTEGER", nullable: false),
                    NumOfFailedTwoFactorAttempts = table.Column<int>(type: "INTEGER", nullable: false),
                    TwoFactorRememberMeDuration = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesFreeTrial = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesFreeTrialConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesFreeTrial = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesStarter = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesStarterConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesStarter = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesPro = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesProConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesPro = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesPremium = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesPremiumConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesPremium = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesRealEstateStarter = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesRealEstateStarterConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesRealEstateStarter = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesRealEstatePro = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesRealEstateProConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesRealEstatePro = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesRealEstatePremium = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesRealEstatePremiumConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesRealEstatePremium = table.Column<bool>(type: "INTEGER", nullable: false),
                    LicencesRealEstateInteractive = table.Column<int>(type: "INTEGER", nullable: false),
                    LicencesRealEstateInteractiveConcurrent = table.Column<int>(type: "INTEGER", nullable: false),
                    UnlimitedLicencesRealEstateInteractive = table.Column<bool>(type: "INTEGER", nullable: false),
                    DisableLicencesValidationUntil = table.Column<long>(type: "INTEGER", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    ExpirationDate = table.Column<long>(type: "INTEGER", nullable: true),
                    MinNumOfChars = table.Column<int>(type: "INTEGER", nullable: false),
                    UseMinNumOfChars = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseUppercase = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumOfUppercases = table.Column<int>(type: "INTEGER", nullable: false),
                    UseLowercase = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumOfLowercases = table.Column<int>(type: "INTEGER", nullable: false),
                    UseDigit = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumOfDigits = table.Column<int>(type: "INTEGER", nullable: false),
                    UseSpecialChar = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumOfSpecialChars = table.Column<int>(type: "INTEGER", nullable: false),
                    NumOfConsecutiveIdenticalChars = table.Column<int>(type: "INTEGER", nullable: false),
                    LimitConsecutiveIdenticalChar = table.Column<bool>(type: "INTEGER", nullable: false),
                    PwdExpire = table.Column<bool>(type: "INTEGER", nullable: false),
                    NumOfFailedAttempts = table.Column<int>(type: "INTEGER", nullable: false),
                    LimitedAttempts = table.Column<bool>(type: "INTEGER", nullable: false),
                    DenyCommonPwd = table.Column<bool>(type: "INTEGER", nullable: false),
                    DoesNotContainUserName = table.Column<bool>(type: "INTEGER", nullable: false),
                    DenyPreviousPwd = table.Column<bool>(type: "INTEGER", nullable: false),
                    PwdPolicyRegex = table.Column<string>(type: "TEXT", nullable: true),
                    IsTwoFactorAuthenticationActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    ForceTwoFactorAuthentication = table.Column<bool>(type: "INTEGER", nullable: false),
                    LimitedTwoFactorAttempts = table.Column<bool>(type: "INTEGER", nullable: false),
                    PriorityChannel = table.Column<int>(type: "INTEGER", nullable: false),
                    TwoFactorRememberMeTokenExpire = table.Column<bool>(type: "INTEGER", nullable: false),
                    AzureTenantId = table.Column<string>(type: "TEXT", nullable: true),
                    AzureClientId = table.Column<string>(type: "TEXT", nullable: true),
                    AzureClientSecret = table.Column<string>(type: "TEXT", nullable: true),
                    CustomMaximumWebPlayerSessionDuration = table.Column<int>(type: "INTEGER", nullable: true),
                    MaximumVideoResolution = table.Column<int>(type: "INTEGER", nullable: true),
                    MaximumVideoFramerate = table.Column<byte>(type: "INTEGER", nullable: true),
                    H264VideoPreset = table.Column<byte>(type: "INTEGER", nullable: true),
                    H264VideoCrf = table.Column<byte>(type: "INTEGER", nullable: true),
                    H265VideoPreset = table.Column<byte>(type: "INTEGER", nullable: true),
                    H265VideoCrf = table.Column<byte>(type: "INTEGER", nullable: true),
                    MaximumAudioChannels = table.Column<byte>(type: "INTEGER", nullable: true),
                    MaximumAudioSamplerate = table.Column<int>(type: "INTEGER", nullable: true),
                    MaximumVideoBitDepth = table.Column<byte>(type: "INTEGER", nullable: true),
                    ManageLoginPartners = table.Column<bool>(type: "INTEGER", nullable: false),
                    HubspotCompanyId = table.Column<long>(type: "INTEGER", nullable: true),
                    HubspotId = table.Column<long>(type: "INTEGER", nullable: true),
                    HubspotDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    AllowCodeActivation = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    ParentGroup = table.Column<long>(type: "INTEGER", nullable: true),
                    ParentGroupAccountId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupAccounts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GroupAccounts_GroupAccounts_ParentGroupAccountId",
                        column: x => x.ParentGroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ImmoDataFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ObjectType = table.Column<byte>(type: "INTEGER", nullable: false),
                    FilterCondition = table.Column<byte>(type: "INTEGER", nullable: false),
                    FilterValue = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImmoDataFilters", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ItemHierarchies",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    NameFR = table.Column<string>(type: "TEXT", nullable: true),
                    NameEN = table.Column<string>(type: "TEXT", nullable: true),
                    ParentGroup = table.Column<long>(type: "INTEGER", nullable: true),
                    ParentType = table.Column<string>(type: "TEXT", nullable: true),
                    HLevel = table.Column<int>(type: "INTEGER", nullable: false),
                    HPath = table.Column<string>(type: "TEXT", nullable: true),
                    ItemType = table.Column<string>(type: "TEXT", nullable: true),
                    ParentModelId = table.Column<long>(type: "INTEGER", nullable: true),
                    FileType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ItemHierarchies", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LicencesPermissions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicencesPermissions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LicencesTypes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicencesTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "meteo_country",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_meteo_country", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ParkingEntriesArchives",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ParkingId = table.Column<long>(type: "INTEGER", nullable: false),
                    TotalPlaces = table.Column<int>(type: "INTEGER", nullable: false),
                    AvailablePlaces = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false),
                    ParkingUserId = table.Column<long>(type: "INTEGER", nullable: true),
                    Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingEntriesArchives", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "player_log_files",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Filename = table.Column<string>(type: "TEXT", nullable: true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    StorageInstanceId = table.Column<byte>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_player_log_files", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PlayerCommands",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    State = table.Column<int>(type: "INTEGER", nullable: true),
                    CommandData = table.Column<string>(type: "TEXT", nullable: true),
                    Parameters = table.Column<string>(type: "TEXT", nullable: true),
                    Recurrence = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseUtcTime = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerCommands", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PlayerLogMessages",
                columns: table => new
                {
                    MessageCode = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerLogMessages", x => x.MessageCode);
                });

            migrationBuilder.CreateTable(
                name: "players_heartbeat",
                columns: table => new
                {
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CheckedFlag = table.Column<int>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ModificationDate = table.Column<long>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_players_heartbeat", x => x.PlayerId);
                });

            migrationBuilder.CreateTable(
                name: "RecurrenceOptions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    PlayEveryXSeconds = table.Column<int>(type: "INTEGER", nullable: false),
                    RecurrenceType = table.Column<byte>(type: "INTEGER", nullable: false),
                    StartTime = table.Column<long>(type: "INTEGER", nullable: false),
                    EndTime = table.Column<long>(type: "INTEGER", nullable: false),
                    DailyEveryXdays = table.Column<int>(type: "INTEGER", nullable: false),
                    DailyPlayEveryWeekDay = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyRecurEveryXweeks = table.Column<int>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnMonday = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnTuesday = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnWednesday = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnThursday = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnFriday = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnSaturday = table.Column<byte>(type: "INTEGER", nullable: false),
                    WeeklyPlayOnSunday = table.Column<byte>(type: "INTEGER", nullable: false),
                    MonthlyOption = table.Column<byte>(type: "INTEGER", nullable: false),
                    MonthlyDayXday = table.Column<int>(type: "INTEGER", nullable: false),
                    MonthlyDayEveryXmonth = table.Column<int>(type: "INTEGER", nullable: false),
                    MonthlyWeekDayDetail = table.Column<byte>(type: "INTEGER", nullable: false),
                    MonthlyWeekDayDay = table.Column<int>(type: "INTEGER", nullable: false),
                    MonthlyWeekDayEveryXmonth = table.Column<int>(type: "INTEGER", nullable: false),
                    YearlyOption = table.Column<byte>(type: "INTEGER", nullable: false),
                    YearlyEveryXyears = table.Column<int>(type: "INTEGER", nullable: false),
                    YearlyMonth = table.Column<int>(type: "INTEGER", nullable: false),
                    YearlySpecificDay = table.Column<int>(type: "INTEGER", nullable: false),
                    YearlyWeekDayDetail = table.Column<byte>(type: "INTEGER", nullable: false),
                    YearlyWeekDayDay = table.Column<byte>(type: "INTEGER", nullable: false),
                    YearlyWeekDayMonth = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecurrenceOptions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ServerMaintenances",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    EndDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServerMaintenances", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                columns: table => new
                {
                    biID = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    NvValue = table.Column<string>(type: "TEXT", nullable: true),
                    VbValue = table.Column<byte[]>(type: "BLOB", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBL_STATISTICS_Normalized_Values_nvarchar_256", x => x.biID);
                });

            migrationBuilder.CreateTable(
                name: "TBL_STATISTICS_Periodicities",
                columns: table => new
                {
                    tiID = table.Column<byte>(type: "INTEGER", nullable: false),
                    NvPeriodicityName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBL_STATISTICS_Periodicities", x => x.tiID);
                });

            migrationBuilder.CreateTable(
                name: "TBL_STATISTICS_Statistics_Generation_Last_Ids_By_Tables",
                columns: table => new
                {
                    tiID = table.Column<byte>(type: "INTEGER", nullable: false),
                    NvStatisticSchemaName = table.Column<string>(type: "TEXT", nullable: true),
                    NvStatisticTableName = table.Column<string>(type: "TEXT", nullable: true),
                    BiLastStatisticGenerationLogId = table.Column<long>(type: "INTEGER", nullable: true),
                    BiLastStatisticGenerationPlayerUsageHistoryId = table.Column<long>(type: "INTEGER", nullable: true),
                    DtLastUpdate = table.Column<DateTime>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TBL_STATISTICS_Statistics_Generation_Last_Ids_By_Tables", x => x.tiID);
                });

            migrationBuilder.CreateTable(
                name: "WebPermissions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Module = table.Column<string>(type: "TEXT", nullable: true),
                    PermissionKey = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPermissions", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ApplicationSessions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<Guid>(type: "TEXT", maxLength: 100, nullable: false),
                    ParentSessionId = table.Column<long>(type: "INTEGER", nullable: true),
                    SourceStartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    SourceEndDate = table.Column<long>(type: "INTEGER", nullable: true),
                    EndDate = table.Column<long>(type: "INTEGER", nullable: true),
                    OwnerType = table.Column<byte>(type: "INTEGER", nullable: false),
                    SourceEntityId = table.Column<long>(type: "INTEGER", nullable: true),
                    SourceEntityTypeId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApplicationSessions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ApplicationSessions_ApplicationSessions_ParentSessionId",
                        column: x => x.ParentSessionId,
                        principalTable: "ApplicationSessions",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ApplicationSessions_EntityTypes_SourceEntityTypeId",
                        column: x => x.SourceEntityTypeId,
                        principalTable: "EntityTypes",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "LogsEntityNames",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EntityId = table.Column<long>(type: "INTEGER", nullable: false),
                    EntityTypeId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    LanguageCode = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LogsEntityNames", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LogsEntityNames_EntityTypes_EntityTypeId",
                        column: x => x.EntityTypeId,
                        principalTable: "EntityTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "FileGroupsVersions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FileGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: false),
                    IsOriginal = table.Column<bool>(type: "INTEGER", nullable: false),
                    FileType = table.Column<byte>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: true),
                    Height = table.Column<int>(type: "INTEGER", nullable: true),
                    Bytes = table.Column<long>(type: "INTEGER", nullable: true),
                    Framerate = table.Column<decimal>(type: "TEXT", nullable: true),
                    VideoBitrate = table.Column<int>(type: "INTEGER", nullable: true),
                    AudioChannels = table.Column<byte>(type: "INTEGER", nullable: true),
                    AudioSamplerate = table.Column<int>(type: "INTEGER", nullable: true),
                    AudioBitrate = table.Column<int>(type: "INTEGER", nullable: true),
                    PixelFormat = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    MimeType = table.Column<string>(type: "TEXT", unicode: false, maxLength: 30, nullable: true),
                    CodecsInfo = table.Column<string>(type: "TEXT", unicode: false, maxLength: 60, nullable: true),
                    IsLossless = table.Column<bool>(type: "INTEGER", nullable: false),
                    HasAlpha = table.Column<bool>(type: "INTEGER", nullable: false),
                    PositionPercent = table.Column<decimal>(type: "TEXT", nullable: true),
                    VideoCrf = table.Column<byte>(type: "INTEGER", nullable: true),
                    VideoPreset = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileGroupsVersions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_FileGroupsVersions_FileGroups_FileGroupId",
                        column: x => x.FileGroupId,
                        principalTable: "FileGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Datagroups",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ParentGroup = table.Column<long>(type: "INTEGER", nullable: true),
                    ParentDataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupType = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Datagroups", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Datagroups_Datagroups_ParentDataGroupId",
                        column: x => x.ParentDataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Datagroups_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Directories",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    ShowBuildings = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowOffers = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowPartners = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowPeople = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowTenants = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowRooms = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowMaps = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowLocations = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowCategories = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowDocks = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowStatus = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowSuppliers = table.Column<bool>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Directories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Directories_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "FontFamilies",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Inheritable = table.Column<byte>(type: "INTEGER", nullable: false),
                    DateUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontFamilies", x => x.Id);
                    table.ForeignKey(
                        name: "FK_FontFamilies_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "GroupAccountLanguages",
                columns: table => new
                {
                    LanguageCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 16, nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    IsMain = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupAccountLanguages", x => new { x.GroupAccountId, x.LanguageCode });
                    table.ForeignKey(
                        name: "FK_GroupAccountLanguages_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "GroupObjectSpecialPermissions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ObjectId = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    ObjectType = table.Column<byte>(type: "INTEGER", nullable: false),
                    AllDescendants = table.Column<byte>(type: "INTEGER", nullable: false),
                    CanRead = table.Column<byte>(type: "INTEGER", nullable: false),
                    CanWrite = table.Column<byte>(type: "INTEGER", nullable: false),
                    CanDelete = table.Column<byte>(type: "INTEGER", nullable: false),
                    PermissionValue = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupObjectSpecialPermissions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GroupObjectSpecialPermissions_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "iusers",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserName = table.Column<string>(type: "TEXT", nullable: true),
                    GroupEmail = table.Column<string>(type: "TEXT", nullable: true),
                    PartnerName = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    PasswordHash = table.Column<string>(type: "TEXT", nullable: true),
                    LastName = table.Column<string>(type: "TEXT", nullable: true),
                    FirstName = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<int>(type: "INTEGER", nullable: true),
                    LastConnection = table.Column<long>(type: "INTEGER", nullable: true),
                    LastActivity = table.Column<long>(type: "INTEGER", nullable: true),
                    LastNotificationSent = table.Column<long>(type: "INTEGER", nullable: true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    PreferredLanguage = table.Column<short>(type: "INTEGER", nullable: true),
                    ResetPasswordToken = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    ExpirationDate = table.Column<long>(type: "INTEGER", nullable: true),
                    DiskSpaceAllowed = table.Column<int>(type: "INTEGER", nullable: false),
                    ActivationKey = table.Column<string>(type: "TEXT", nullable: true),
                    EvaluationMode = table.Column<byte>(type: "INTEGER", nullable: true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false),
                    PlaylistClipsOpenedByDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    PlaylistFilterExpiredClipsByDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    PlaylistFilterDisabledClipsByDefault = table.Column<bool>(type: "INTEGER", nullable: false),
                    TermsAndConditionAccepted = table.Column<bool>(type: "INTEGER", nullable: false),
                    TermsAndConditionAcceptedDateTime = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternalLoginMessage = table.Column<string>(type: "TEXT", nullable: true),
                    IsTwoFactorAuthenticationActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    SecondEmail = table.Column<string>(type: "TEXT", nullable: true),
                    SecurityStamp = table.Column<string>(type: "TEXT", nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "TEXT", nullable: true),
                    Timezone = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    NormalizedEmail = table.Column<string>(type: "TEXT", nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "INTEGER", nullable: false),
                    PhoneNumberConfirmed = table.Column<bool>(type: "INTEGER", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "INTEGER", nullable: false),
                    PwdModificationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    TwoFactorFailedCount = table.Column<int>(type: "INTEGER", nullable: false),
                    MustChangePassword = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShouldCompleteProfileInfos = table.Column<bool>(type: "INTEGER", nullable: false),
                    ActivationToConfirm = table.Column<bool>(type: "INTEGER", nullable: false),
                    DateInvitationSent = table.Column<long>(type: "INTEGER", nullable: true),
                    HubspotId = table.Column<long>(type: "INTEGER", nullable: true),
                    HubspotDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    NewFreeTrialUser = table.Column<bool>(type: "INTEGER", nullable: false),
                    Preferred2FAMethod = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_iusers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_iusers_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "LicencesGroups",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    HubspotId = table.Column<long>(type: "INTEGER", nullable: true),
                    HubspotLastUpdate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    EndDate = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    StarterCount = table.Column<short>(type: "INTEGER", nullable: false),
                    ProCount = table.Column<short>(type: "INTEGER", nullable: false),
                    PremiumCount = table.Column<short>(type: "INTEGER", nullable: false),
                    RealEstateStarterCount = table.Column<short>(type: "INTEGER", nullable: false),
                    RealEstateProCount = table.Column<short>(type: "INTEGER", nullable: false),
                    RealEstatePremiumCount = table.Column<short>(type: "INTEGER", nullable: false),
                    RealEstateInteractiveCount = table.Column<short>(type: "INTEGER", nullable: false),
                    TransitStarterCount = table.Column<short>(type: "INTEGER", nullable: false),
                    TransitProCount = table.Column<short>(type: "INTEGER", nullable: false),
                    TransitPremiumCount = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicencesGroups", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LicencesGroups_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkGroupAccountLoginPartners",
                columns: table => new
                {
                    LoginPartner = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkGroupAccountLoginPartners", x => new { x.LoginPartner, x.GroupAccountId });
                    table.ForeignKey(
                        name: "FK_LinkGroupAccountLoginPartners_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LoginProviders",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    ClientId = table.Column<string>(type: "TEXT", nullable: true),
                    ClientSecret = table.Column<string>(type: "TEXT", nullable: true),
                    AccessTokenEndpoint = table.Column<string>(type: "TEXT", nullable: true),
                    AuthorizeEndpoint = table.Column<string>(type: "TEXT", nullable: true),
                    UseGroupsFromClaims = table.Column<bool>(type: "INTEGER", nullable: false),
                    AssignGroupBasedOnRoles = table.Column<bool>(type: "INTEGER", nullable: false),
                    Inheritable = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoginProviders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LoginProviders_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Parkings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 256, nullable: false),
                    Address = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    ParkingKey = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    ExpectedRefreshRate = table.Column<int>(type: "INTEGER", nullable: true),
                    MinutesToSendAlert = table.Column<int>(type: "INTEGER", nullable: false),
                    MinutesToSendAlertReminder = table.Column<int>(type: "INTEGER", nullable: false),
                    Telephone = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    Email = table.Column<string>(type: "TEXT", maxLength: 254, nullable: true),
                    Contact = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Comments = table.Column<string>(type: "TEXT", nullable: true),
                    LastAlertSent = table.Column<long>(type: "INTEGER", nullable: true),
                    GPSCoordLat = table.Column<decimal>(type: "TEXT", nullable: true),
                    GPSCoordLong = table.Column<decimal>(type: "TEXT", nullable: true),
                    Blocked = table.Column<byte>(type: "INTEGER", nullable: false),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Parkings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Parkings_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ParkingUsers",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Username = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    Password = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    Description = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingUsers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParkingUsers_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Reports",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ReportKey = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    ReportXml = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Reports", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Reports_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "roles",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupAccountId = table.Column<long>(type: "int", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_roles", x => x.Id);
                    table.ForeignKey(
                        name: "FK_roles_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Schedules",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    UsesSubjects = table.Column<bool>(type: "INTEGER", nullable: false),
                    UsesResources = table.Column<bool>(type: "INTEGER", nullable: false),
                    UsesStatus = table.Column<bool>(type: "INTEGER", nullable: false),
                    UsesCategories = table.Column<bool>(type: "INTEGER", nullable: false),
                    Timezone = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    EntityType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Schedules", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Schedules_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Sites",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CountryCode = table.Column<string>(type: "TEXT", maxLength: 3, nullable: true),
                    StateOrProvinceCode = table.Column<string>(type: "TEXT", maxLength: 3, nullable: true),
                    CityName = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Street = table.Column<string>(type: "TEXT", nullable: true),
                    ZipCode = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "int", nullable: false),
                    GpscoordLat = table.Column<decimal>(type: "TEXT", nullable: true),
                    GpscoordLong = table.Column<decimal>(type: "TEXT", nullable: true),
                    OrientationAngle = table.Column<decimal>(type: "TEXT", nullable: true),
                    RawGeographicLocation = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sites", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Sites_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Tags",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tags", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Tags_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ThresholdsConfigurations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerTypes = table.Column<string>(type: "TEXT", nullable: true),
                    PlayerPowerSources = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ThresholdsConfigurations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ThresholdsConfigurations_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LicencesTypesPermissions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LicenceTypeId = table.Column<long>(type: "INTEGER", nullable: false),
                    LicencesTypeId = table.Column<long>(type: "INTEGER", nullable: true),
                    LicencePermissionId = table.Column<long>(type: "INTEGER", nullable: false),
                    LicencesPermissionId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicencesTypesPermissions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LicencesTypesPermissions_LicencesPermissions_LicencesPermissionId",
                        column: x => x.LicencesPermissionId,
                        principalTable: "LicencesPermissions",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_LicencesTypesPermissions_LicencesTypes_LicencesTypeId",
                        column: x => x.LicencesTypeId,
                        principalTable: "LicencesTypes",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "meteo_province",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CountryId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_meteo_province", x => x.Id);
                    table.ForeignKey(
                        name: "FK_meteo_province_meteo_country_CountryId",
                        column: x => x.CountryId,
                        principalTable: "meteo_country",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlayerCommandsResults",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CommandId = table.Column<long>(type: "INTEGER", nullable: false),
                    Date = table.Column<long>(type: "INTEGER", nullable: false),
                    ResultCode = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerCommandsResults", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerCommandsResults_PlayerCommands_CommandId",
                        column: x => x.CommandId,
                        principalTable: "PlayerCommands",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Logs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SubjectEntityId = table.Column<long>(type: "INTEGER", nullable: false),
                    SubjectEntityTypeId = table.Column<long>(type: "INTEGER", nullable: false),
                    ApplicationSessionId = table.Column<long>(type: "INTEGER", nullable: false),
                    LogCode = table.Column<long>(type: "INTEGER", nullable: false),
                    SourceDate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    Details = table.Column<string>(type: "TEXT", nullable: true),
                    SubjectDetail = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Logs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Logs_ApplicationSessions_ApplicationSessionId",
                        column: x => x.ApplicationSessionId,
                        principalTable: "ApplicationSessions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Logs_EntityTypes_SubjectEntityTypeId",
                        column: x => x.SubjectEntityTypeId,
                        principalTable: "EntityTypes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ColorThemes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ColorThemes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ColorThemes_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DataProviders",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DataProviders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DataProviders_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Models",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false),
                    SubType = table.Column<byte>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Width = table.Column<int>(type: "INTEGER", nullable: true),
                    Height = table.Column<int>(type: "INTEGER", nullable: true),
                    Definition = table.Column<string>(type: "TEXT", nullable: true),
                    IconFileName = table.Column<string>(type: "TEXT", nullable: true),
                    IconStorageInstanceId = table.Column<byte>(type: "INTEGER", nullable: true),
                    ParentTemplateId = table.Column<long>(type: "INTEGER", nullable: true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    MinimumPlaylength = table.Column<int>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    MappedFrom = table.Column<long>(type: "INTEGER", nullable: true),
                    UsesDataPaging = table.Column<byte>(type: "INTEGER", nullable: true),
                    DefinitionHtml = table.Column<string>(type: "TEXT", nullable: true),
                    EnforceColorThemes = table.Column<byte>(type: "INTEGER", nullable: true),
                    ContentSource = table.Column<string>(type: "TEXT", nullable: true),
                    ContentEditorOptions = table.Column<string>(type: "TEXT", nullable: true),
                    IntroDuration = table.Column<int>(type: "INTEGER", nullable: true),
                    IntroTransitionLength = table.Column<decimal>(type: "TEXT", nullable: true),
                    IntroTransitionType = table.Column<byte>(type: "INTEGER", nullable: true),
                    IntroDefinition = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Models", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Models_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Playlists",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    PreferredWidth = table.Column<int>(type: "INTEGER", nullable: true),
                    TransitionLength = table.Column<decimal>(type: "TEXT", nullable: true),
                    TransitionType = table.Column<byte>(type: "INTEGER", nullable: true),
                    PreferredHeight = table.Column<int>(type: "INTEGER", nullable: true),
                    UseAnalytics = table.Column<byte>(type: "INTEGER", nullable: true),
                    Playlength = table.Column<int>(type: "INTEGER", nullable: true),
                    ControlServerUrl = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Playlists", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Playlists_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageCollections",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AccountGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    IsLibrary = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableColorPickers = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageCollections", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageCollections_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_TransportMessageCollections_GroupAccounts_AccountGroupId",
                        column: x => x.AccountGroupId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageDisplayGroupCollections",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageDisplayGroupCollections", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageDisplayGroupCollections_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryEntries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false),
                    DirectoryId = table.Column<long>(type: "INTEGER", nullable: false),
                    NameEn = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    NameFr = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    Notes = table.Column<string>(type: "TEXT", nullable: true),
                    UniqueIdentifier = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryEntries_Directories_DirectoryId",
                        column: x => x.DirectoryId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "FontFamilyMembers",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FontFamilyId = table.Column<long>(type: "INTEGER", nullable: false),
                    FontFileId = table.Column<long>(type: "INTEGER", nullable: false),
                    FontStyleId = table.Column<long>(type: "INTEGER", nullable: false),
                    FontWeightId = table.Column<long>(type: "INTEGER", nullable: false),
                    FontStretchId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FontFamilyMembers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_FontFamilyMembers_FontFamilies_FontFamilyId",
                        column: x => x.FontFamilyId,
                        principalTable: "FontFamilies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_FontFamilyMembers_FontFiles_FontFileId",
                        column: x => x.FontFileId,
                        principalTable: "FontFiles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_FontFamilyMembers_FontStretchs_FontStretchId",
                        column: x => x.FontStretchId,
                        principalTable: "FontStretchs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_FontFamilyMembers_FontStyles_FontStyleId",
                        column: x => x.FontStyleId,
                        principalTable: "FontStyles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_FontFamilyMembers_FontWeights_FontWeightId",
                        column: x => x.FontWeightId,
                        principalTable: "FontWeights",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "EntityUpdates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    Identifier = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    ParentName = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ParentIdentifier = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    UserId = table.Column<long>(type: "INTEGER", nullable: true),
                    Content = table.Column<string>(type: "TEXT", nullable: true),
                    Operation = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntityUpdates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EntityUpdates_iusers_UserId",
                        column: x => x.UserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "files",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    Filename = table.Column<string>(type: "TEXT", nullable: true),
                    ThumbnailFilename = table.Column<string>(type: "TEXT", nullable: true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    FileType = table.Column<int>(type: "INTEGER", nullable: false),
                    PlayLength = table.Column<double>(type: "REAL", nullable: true),
                    Bytes = table.Column<long>(type: "INTEGER", nullable: true),
                    ResolutionWidth = table.Column<int>(type: "INTEGER", nullable: true),
                    ResolutionHeight = table.Column<int>(type: "INTEGER", nullable: true),
                    LastUserId = table.Column<int>(type: "INTEGER", nullable: true),
                    IuserId = table.Column<long>(type: "INTEGER", nullable: true),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false),
                    SourceFilename = table.Column<string>(type: "TEXT", nullable: true),
                    Framerate = table.Column<decimal>(type: "TEXT", nullable: true),
                    AudioChannels = table.Column<byte>(type: "INTEGER", nullable: true),
                    AudioSampleRate = table.Column<int>(type: "INTEGER", nullable: true),
                    ConversionProgress = table.Column<decimal>(type: "TEXT", nullable: true),
                    SourceUrl = table.Column<string>(type: "TEXT", nullable: true),
                    StorageInstanceId = table.Column<byte>(type: "INTEGER", nullable: true),
                    FileGroupId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_files", x => x.Id);
                    table.ForeignKey(
                        name: "FK_files_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_files_FileGroups_FileGroupId",
                        column: x => x.FileGroupId,
                        principalTable: "FileGroups",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_files_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "LandingPages",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    UserId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LandingPages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LandingPages_iusers_UserId",
                        column: x => x.UserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkIUserGroupAccounts",
                columns: table => new
                {
                    IuserId = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkIUserGroupAccounts", x => new { x.IuserId, x.GroupAccountId });
                    table.ForeignKey(
                        name: "FK_LinkIUserGroupAccounts_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkIUserGroupAccounts_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkIuserWebPermissions",
                columns: table => new
                {
                    IuserId = table.Column<long>(type: "INTEGER", nullable: false),
                    WebPermissionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkIuserWebPermissions", x => new { x.IuserId, x.WebPermissionId });
                    table.ForeignKey(
                        name: "FK_LinkIuserWebPermissions_WebPermissions_WebPermissionId",
                        column: x => x.WebPermissionId,
                        principalTable: "WebPermissions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkIuserWebPermissions_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PendingEntityUpdates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    Identifier = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    ParentName = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ParentIdentifier = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    UserId = table.Column<long>(type: "INTEGER", nullable: true),
                    Content = table.Column<string>(type: "TEXT", nullable: true),
                    Operation = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PendingEntityUpdates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PendingEntityUpdates_iusers_UserId",
                        column: x => x.UserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlayerAlertUserPreferences",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    ReceiveConnectionAlerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveConnectionReminder1Alerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveConnectionReminder2Alerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveConnectionReminder3Alerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveConnectionReminder4Alerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveTemperatureAlerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveRamalerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveHardDiskAlerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    ReceiveDisplayAlerts = table.Column<byte>(type: "INTEGER", nullable: false),
                    AlertReceptionPreference = table.Column<byte>(type: "INTEGER", nullable: false),
                    AlertReceptionLowTime = table.Column<short>(type: "INTEGER", nullable: true),
                    AlertReceptionTopTime = table.Column<short>(type: "INTEGER", nullable: true),
                    AlertEmail = table.Column<string>(type: "TEXT", nullable: true),
                    ReceiveSummary = table.Column<byte>(type: "INTEGER", nullable: true),
                    ReceiveInApp = table.Column<bool>(type: "INTEGER", nullable: false),
                    SummaryTime = table.Column<short>(type: "INTEGER", nullable: true),
                    ReceiveFeed = table.Column<byte>(type: "INTEGER", nullable: true),
                    LowLevelLog = table.Column<byte>(type: "INTEGER", nullable: true),
                    ReceiveDebugLevel = table.Column<byte>(type: "INTEGER", nullable: true),
                    ReceiveInformationLevel = table.Column<byte>(type: "INTEGER", nullable: true),
                    AllowNonCriticalEmailNotifications = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllowEmailNotificationsWhileLoggedIn = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllowMultipleNotifications = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveHardwareAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveExternalHardwareAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveNetworkIssuesAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveOperatingSystemMaintenanceAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveSoftwareAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveContentAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveExternalContentAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveBandwidthAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveManagementAlerts = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReceiveTransportDataAlerts = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerAlertUserPreferences", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerAlertUserPreferences_iusers_Id",
                        column: x => x.Id,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TwoFactorRememberMeTokens",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Token = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UserId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TwoFactorRememberMeTokens", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TwoFactorRememberMeTokens_iusers_UserId",
                        column: x => x.UserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserLandingSettings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IuserId = table.Column<long>(type: "INTEGER", nullable: false),
                    Controller = table.Column<string>(type: "TEXT", nullable: true),
                    Action = table.Column<string>(type: "TEXT", nullable: true),
                    Parameters = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserLandingSettings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_UserLandingSettings_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserObjectSpecialPermissions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ObjectId = table.Column<long>(type: "INTEGER", nullable: false),
                    IuserId = table.Column<long>(type: "INTEGER", nullable: false),
                    ObjectType = table.Column<byte>(type: "INTEGER", nullable: false),
                    CanRead = table.Column<byte>(type: "INTEGER", nullable: false),
                    CanWrite = table.Column<byte>(type: "INTEGER", nullable: false),
                    CanDelete = table.Column<byte>(type: "INTEGER", nullable: false),
                    PermissionValue = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserObjectSpecialPermissions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_UserObjectSpecialPermissions_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkIUserLoginProviders",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IUserId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", maxLength: 320, nullable: true),
                    Email = table.Column<string>(type: "TEXT", nullable: true),
                    Subject = table.Column<string>(type: "TEXT", nullable: true),
                    Platform = table.Column<byte>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LoginProviderId = table.Column<long>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkIUserLoginProviders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LinkIUserLoginProviders_LoginProviders_LoginProviderId",
                        column: x => x.LoginProviderId,
                        principalTable: "LoginProviders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_LinkIUserLoginProviders_iusers_IUserId",
                        column: x => x.IUserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ParkingAlertsEmails",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ParkingId = table.Column<long>(type: "INTEGER", nullable: false),
                    Email = table.Column<string>(type: "TEXT", maxLength: 254, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingAlertsEmails", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParkingAlertsEmails_Parkings_ParkingId",
                        column: x => x.ParkingId,
                        principalTable: "Parkings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ParkingEntries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ParkingId = table.Column<long>(type: "INTEGER", nullable: false),
                    TotalPlaces = table.Column<int>(type: "INTEGER", nullable: false),
                    AvailablePlaces = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false),
                    ParkingUserId = table.Column<long>(type: "INTEGER", nullable: true),
                    Timestamp = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParkingEntries_ParkingUsers_ParkingUserId",
                        column: x => x.ParkingUserId,
                        principalTable: "ParkingUsers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ParkingEntries_Parkings_ParkingId",
                        column: x => x.ParkingId,
                        principalTable: "Parkings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ParkingUsersParkings",
                columns: table => new
                {
                    ParkingUserId = table.Column<long>(type: "INTEGER", nullable: false),
                    ParkingId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingUsersParkings", x => new { x.ParkingUserId, x.ParkingId });
                    table.ForeignKey(
                        name: "FK_ParkingUsersParkings_ParkingUsers_ParkingUserId",
                        column: x => x.ParkingUserId,
                        principalTable: "ParkingUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ParkingUsersParkings_Parkings_ParkingId",
                        column: x => x.ParkingId,
                        principalTable: "Parkings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ReportQueries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ReportId = table.Column<long>(type: "INTEGER", nullable: false),
                    Sql = table.Column<string>(type: "TEXT", nullable: true),
                    QueryName = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportQueries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReportQueries_Reports_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Reports",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkIuserRoles",
                columns: table => new
                {
                    IuserId = table.Column<long>(type: "INTEGER", nullable: false),
                    RoleId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkIuserRoles", x => new { x.IuserId, x.RoleId });
                    table.ForeignKey(
                        name: "FK_LinkIuserRoles_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkIuserRoles_roles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "roles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkRoleGroups",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RoleId = table.Column<long>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    Value = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkRoleGroups", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LinkRoleGroups_roles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "roles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkRoleWebPermissions",
                columns: table => new
                {
                    RoleId = table.Column<long>(type: "int", nullable: false),
                    WebPermissionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkRoleWebPermissions", x => new { x.RoleId, x.WebPermissionId });
                    table.ForeignKey(
                        name: "FK_LinkRoleWebPermissions_WebPermissions_WebPermissionId",
                        column: x => x.WebPermissionId,
                        principalTable: "WebPermissions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkRoleWebPermissions_roles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "roles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectorySchedules",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectorySchedules", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectorySchedules_Directories_DirectoryId",
                        column: x => x.DirectoryId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectorySchedules_Schedules_Id",
                        column: x => x.Id,
                        principalTable: "Schedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ScheduleEntries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: false),
                    Title = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    RecurrenceRule = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    RecurrenceException = table.Column<string>(type: "TEXT", maxLength: 500, nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    IsAllday = table.Column<bool>(type: "INTEGER", nullable: false),
                    OriginalScheduleEntryId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScheduleEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ScheduleEntries_ScheduleEntries_OriginalScheduleEntryId",
                        column: x => x.OriginalScheduleEntryId,
                        principalTable: "ScheduleEntries",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ScheduleEntries_Schedules_ScheduleId",
                        column: x => x.ScheduleId,
                        principalTable: "Schedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "products",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ProductType = table.Column<long>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    ReferenceNumber = table.Column<string>(type: "TEXT", nullable: true),
                    MonitoringEnabled = table.Column<int>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerLogId = table.Column<long>(type: "INTEGER", nullable: true),
                    PlayerStatus = table.Column<byte>(type: "INTEGER", nullable: true),
                    RemoteConnectionId = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    RemoteControlAddress = table.Column<string>(type: "TEXT", nullable: true),
                    ContractNumber = table.Column<string>(type: "TEXT", nullable: true),
                    ContractExpiration = table.Column<long>(type: "INTEGER", nullable: true),
                    GoogleAnalyticsId = table.Column<string>(type: "TEXT", nullable: true),
                    SiteId = table.Column<long>(type: "INTEGER", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    SendProofOfPlay = table.Column<bool>(type: "INTEGER", nullable: false),
                    DedicatedDevice = table.Column<bool>(type: "INTEGER", nullable: false),
                    DedicatedLicences = table.Column<int>(type: "INTEGER", nullable: false),
                    ThresholdsConfigurationId = table.Column<long>(type: "INTEGER", nullable: true),
                    LastActivity = table.Column<long>(type: "INTEGER", nullable: true),
                    Timezone = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    LicenceTypeId = table.Column<long>(type: "INTEGER", nullable: false),
                    FirstPlayerActiveDateTime = table.Column<long>(type: "INTEGER", nullable: true),
                    CreatedBy = table.Column<long>(type: "INTEGER", nullable: true),
                    CalvoraDemo = table.Column<bool>(type: "INTEGER", nullable: false),
                    UseDedicatedLicence = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllowHEVC = table.Column<bool>(type: "INTEGER", nullable: false),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    HubspotId = table.Column<long>(type: "INTEGER", nullable: true),
                    HubspotDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    FixedRefreshRate = table.Column<int>(type: "INTEGER", nullable: true),
                    AlignUpdatesWithClock = table.Column<bool>(type: "INTEGER", nullable: false),
                    EnableFontSmoothing = table.Column<bool>(type: "INTEGER", nullable: false),
                    FlexibleUpdateRate = table.Column<int>(type: "INTEGER", nullable: true),
                    NetworkRefreshRate = table.Column<int>(type: "INTEGER", nullable: true),
                    ReleaseChannel = table.Column<string>(type: "TEXT", unicode: false, maxLength: 32, nullable: true),
                    MainPowerSource = table.Column<byte>(type: "INTEGER", nullable: false),
                    LogLevel = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_products", x => x.Id);
                    table.ForeignKey(
                        name: "FK_products_Sites_SiteId",
                        column: x => x.SiteId,
                        principalTable: "Sites",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_products_ThresholdsConfigurations_ThresholdsConfigurationId",
                        column: x => x.ThresholdsConfigurationId,
                        principalTable: "ThresholdsConfigurations",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ThresholdsConfigurationThresholds",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ThresholdsConfigurationId = table.Column<long>(type: "INTEGER", nullable: false),
                    AlertCode = table.Column<int>(type: "INTEGER", nullable: false),
                    SubCode = table.Column<int>(type: "INTEGER", nullable: true),
                    MinValue = table.Column<long>(type: "INTEGER", nullable: true),
                    MaxValue = table.Column<long>(type: "INTEGER", nullable: true),
                    Duration = table.Column<int>(type: "INTEGER", nullable: true),
                    CriticalDuration = table.Column<int>(type: "INTEGER", nullable: true),
                    CriticalMinValue = table.Column<long>(type: "INTEGER", nullable: true),
                    CriticalMaxValue = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ThresholdsConfigurationThresholds", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ThresholdsConfigurationThresholds_ThresholdsConfigurations_ThresholdsConfigurationId",
                        column: x => x.ThresholdsConfigurationId,
                        principalTable: "ThresholdsConfigurations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "meteo_city",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ProvinceId = table.Column<long>(type: "INTEGER", nullable: true),
                    GpscoordLat = table.Column<decimal>(type: "TEXT", nullable: true),
                    GpscoordLong = table.Column<decimal>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_meteo_city", x => x.Id);
                    table.ForeignKey(
                        name: "FK_meteo_city_meteo_province_ProvinceId",
                        column: x => x.ProvinceId,
                        principalTable: "meteo_province",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ColorThemeEntries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ColorThemeId = table.Column<long>(type: "INTEGER", nullable: false),
                    EntryNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    EntryValue = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ColorThemeEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ColorThemeEntries_ColorThemes_ColorThemeId",
                        column: x => x.ColorThemeId,
                        principalTable: "ColorThemes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DataProviderConfigurations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    DataProviderId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DataProviderConfigurations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DataProviderConfigurations_DataProviders_DataProviderId",
                        column: x => x.DataProviderId,
                        principalTable: "DataProviders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DisplayScenarios",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    DataGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayScenarios", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayScenarios_Datagroups_DataGroupId",
                        column: x => x.DataGroupId,
                        principalTable: "Datagroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DisplayScenarios_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkedModels",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Template1Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Template2Id = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkedModels", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LinkedModels_Models_Template1Id",
                        column: x => x.Template1Id,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkedModels_Models_Template2Id",
                        column: x => x.Template2Id,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MessageCollection",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    AccountGroupId = table.Column<long>(type: "INTEGER", nullable: true),
                    Generated = table.Column<byte>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    MappedFrom = table.Column<long>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageCollection", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MessageCollection_GroupAccounts_AccountGroupId",
                        column: x => x.AccountGroupId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_MessageCollection_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelColorThemes",
                columns: table => new
                {
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ColorThemeId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelColorThemes", x => new { x.TemplateId, x.ColorThemeId });
                    table.ForeignKey(
                        name: "FK_ModelColorThemes_ColorThemes_ColorThemeId",
                        column: x => x.ColorThemeId,
                        principalTable: "ColorThemes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ModelColorThemes_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelComponents",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayNameEn = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayNameFr = table.Column<string>(type: "TEXT", nullable: true),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ComponentType = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<long>(type: "INTEGER", nullable: false),
                    Height = table.Column<long>(type: "INTEGER", nullable: false),
                    X = table.Column<long>(type: "INTEGER", nullable: false),
                    Y = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    DiagramLock = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelComponents", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelComponents_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelInputFields",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    FieldType = table.Column<byte>(type: "INTEGER", nullable: false),
                    FieldName = table.Column<string>(type: "TEXT", nullable: true),
                    FieldLabelEn = table.Column<string>(type: "TEXT", nullable: true),
                    FieldLabelFr = table.Column<string>(type: "TEXT", nullable: true),
                    FieldNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    FieldProperties = table.Column<string>(type: "TEXT", nullable: true),
                    DefaultValue = table.Column<string>(type: "TEXT", nullable: true),
                    WebPermissionId = table.Column<long>(type: "INTEGER", nullable: true),
                    Generated = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelInputFields", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelInputFields_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ModelInputFields_WebPermissions_WebPermissionId",
                        column: x => x.WebPermissionId,
                        principalTable: "WebPermissions",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ModelLanguages",
                columns: table => new
                {
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    LanguageCode = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelLanguages", x => new { x.TemplateId, x.LanguageCode });
                    table.ForeignKey(
                        name: "FK_ModelLanguages_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelsFontFamilies",
                columns: table => new
                {
                    ModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    FontFamilyId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelsFontFamilies", x => new { x.ModelId, x.FontFamilyId });
                    table.ForeignKey(
                        name: "FK_ModelsFontFamilies_FontFamilies_FontFamilyId",
                        column: x => x.FontFamilyId,
                        principalTable: "FontFamilies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ModelsFontFamilies_Models_ModelId",
                        column: x => x.ModelId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlaylistElements",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistId = table.Column<long>(type: "INTEGER", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    SubType = table.Column<byte>(type: "INTEGER", nullable: true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    Position = table.Column<int>(type: "INTEGER", nullable: false),
                    Playlength = table.Column<int>(type: "INTEGER", nullable: true),
                    TransitionLength = table.Column<decimal>(type: "TEXT", nullable: true),
                    TransitionType = table.Column<byte>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    UnindexedClipData = table.Column<byte>(type: "INTEGER", nullable: true),
                    ClipTitle = table.Column<string>(type: "TEXT", nullable: true),
                    PlayFullScreen = table.Column<byte>(type: "INTEGER", nullable: true),
                    IsDefaultClip = table.Column<byte>(type: "INTEGER", nullable: true),
                    DoesNotEnd = table.Column<byte>(type: "INTEGER", nullable: true),
                    Priority = table.Column<int>(type: "INTEGER", nullable: false),
                    ShuffleData = table.Column<byte>(type: "INTEGER", nullable: false),
                    DataProviderId = table.Column<long>(type: "INTEGER", nullable: true),
                    LanguageTransitionType = table.Column<byte>(type: "INTEGER", nullable: true),
                    LanguageTransitionLength = table.Column<decimal>(type: "TEXT", nullable: true),
                    Volume = table.Column<byte>(type: "INTEGER", nullable: false),
                    DataPagingUsePagingAsPlaylength = table.Column<bool>(type: "INTEGER", nullable: false),
                    DataPagingPagePlaylength = table.Column<int>(type: "INTEGER", nullable: false),
                    DataPagingAdditionalPlaylengthPerElement = table.Column<int>(type: "INTEGER", nullable: false),
                    ExceptionCount = table.Column<long>(type: "INTEGER", nullable: false),
                    FirstAlertSentDateTime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaylistElements", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlaylistElements_DataProviders_DataProviderId",
                        column: x => x.DataProviderId,
                        principalTable: "DataProviders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlaylistElements_Playlists_PlaylistId",
                        column: x => x.PlaylistId,
                        principalTable: "Playlists",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlaylistTags",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TagId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlaylistId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaylistTags", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlaylistTags_Playlists_PlaylistId",
                        column: x => x.PlaylistId,
                        principalTable: "Playlists",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlaylistTags_Tags_TagId",
                        column: x => x.TagId,
                        principalTable: "Tags",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageItems",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    TransportMessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    MessageType = table.Column<byte>(type: "INTEGER", nullable: false),
                    TextColor = table.Column<string>(type: "TEXT", unicode: false, maxLength: 7, nullable: true),
                    BackgroundColor = table.Column<string>(type: "TEXT", unicode: false, maxLength: 7, nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageItems_TransportMessageCollections_TransportMessageCollectionId",
                        column: x => x.TransportMessageCollectionId,
                        principalTable: "TransportMessageCollections",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageDisplayGroups",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    TransportMessageDisplayGroupCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageDisplayGroups", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageDisplayGroups_TransportMessageDisplayGroupCollections_TransportMessageDisplayGroupCollectionId",
                        column: x => x.TransportMessageDisplayGroupCollectionId,
                        principalTable: "TransportMessageDisplayGroupCollections",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryDocks",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryStatusId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryDocks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryDocks_DirectoryEntries_DirectoryStatusId",
                        column: x => x.DirectoryStatusId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryDocks_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectorySuppliers",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Grade = table.Column<decimal>(type: "TEXT", nullable: false),
                    GradeComments = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectorySuppliers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectorySuppliers_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "EntityUpdatesRelated",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EntityUpdateId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    Identifier = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EntityUpdatesRelated", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EntityUpdatesRelated_EntityUpdates_EntityUpdateId",
                        column: x => x.EntityUpdateId,
                        principalTable: "EntityUpdates",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "GroupAccountEntityUpdates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: false),
                    EntityUpdateId = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GroupAccountEntityUpdates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GroupAccountEntityUpdates_EntityUpdates_EntityUpdateId",
                        column: x => x.EntityUpdateId,
                        principalTable: "EntityUpdates",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_GroupAccountEntityUpdates_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryCategories",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    ImageFileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryCategories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryCategories_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryCategories_files_ImageFileId",
                        column: x => x.ImageFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryDirections",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ImageId = table.Column<long>(type: "INTEGER", nullable: true),
                    DirectoryId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryDirections", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryDirections_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryDirections_files_ImageId",
                        column: x => x.ImageId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryTenants",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    LogoFrId = table.Column<long>(type: "INTEGER", nullable: true),
                    LogoEnId = table.Column<long>(type: "INTEGER", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    Email = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true),
                    BusinessHoursEn = table.Column<string>(type: "TEXT", nullable: true),
                    BusinessHoursFr = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryTenants", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryTenants_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryTenants_files_LogoEnId",
                        column: x => x.LogoEnId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryTenants_files_LogoFrId",
                        column: x => x.LogoFrId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ModelDatasources",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    GroupAccountId = table.Column<long>(type: "int", nullable: true),
                    SourceXml = table.Column<string>(type: "TEXT", nullable: true),
                    SourceUrl = table.Column<string>(type: "TEXT", nullable: true),
                    DatasourceXsd = table.Column<string>(type: "TEXT", nullable: true),
                    JsonSchema = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    SourceType = table.Column<byte>(type: "INTEGER", nullable: true),
                    ExternalDataType = table.Column<byte>(type: "INTEGER", nullable: true),
                    IsDefault = table.Column<byte>(type: "INTEGER", nullable: true),
                    DataType = table.Column<byte>(type: "INTEGER", nullable: true),
                    ProviderType = table.Column<byte>(type: "INTEGER", nullable: false),
                    GetUrl = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    SaveUrl = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                    EmptyListHandling = table.Column<byte>(type: "INTEGER", nullable: false),
                    SourceFileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelDatasources", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelDatasources_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ModelDatasources_files_SourceFileId",
                        column: x => x.SourceFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "LandingPageParameters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    LandingPageId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LandingPageParameters", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LandingPageParameters_LandingPages_LandingPageId",
                        column: x => x.LandingPageId,
                        principalTable: "LandingPages",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryScheduleResourceTypes",
                columns: table => new
                {
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: false),
                    ResourceType = table.Column<byte>(type: "INTEGER", nullable: false),
                    DirectoryScheduleId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryScheduleResourceTypes", x => new { x.ScheduleId, x.ResourceType });
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleResourceTypes_DirectorySchedules_DirectoryScheduleId",
                        column: x => x.DirectoryScheduleId,
                        principalTable: "DirectorySchedules",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryScheduleSubjectTypes",
                columns: table => new
                {
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: false),
                    SubjectType = table.Column<byte>(type: "INTEGER", nullable: false),
                    DirectoryScheduleId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryScheduleSubjectTypes", x => new { x.ScheduleId, x.SubjectType });
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleSubjectTypes_DirectorySchedules_DirectoryScheduleId",
                        column: x => x.DirectoryScheduleId,
                        principalTable: "DirectorySchedules",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryScheduleEntries",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    ResourceId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryScheduleEntries", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleEntries_DirectoryEntries_ResourceId",
                        column: x => x.ResourceId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleEntries_ScheduleEntries_Id",
                        column: x => x.Id,
                        principalTable: "ScheduleEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryScheduleEntryCategories",
                columns: table => new
                {
                    ScheduleEntryId = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryEntryId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryScheduleEntryCategories", x => new { x.ScheduleEntryId, x.DirectoryEntryId });
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleEntryCategories_DirectoryEntries_DirectoryEntryId",
                        column: x => x.DirectoryEntryId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleEntryCategories_ScheduleEntries_ScheduleEntryId",
                        column: x => x.ScheduleEntryId,
                        principalTable: "ScheduleEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryScheduleEntrySubjects",
                columns: table => new
                {
                    ScheduleEntryId = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryEntryId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryScheduleEntrySubjects", x => new { x.ScheduleEntryId, x.DirectoryEntryId });
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleEntrySubjects_DirectoryEntries_DirectoryEntryId",
                        column: x => x.DirectoryEntryId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryScheduleEntrySubjects_ScheduleEntries_ScheduleEntryId",
                        column: x => x.ScheduleEntryId,
                        principalTable: "ScheduleEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ScheduleEntriesOccurrencesStatus",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScheduleEntryId = table.Column<long>(type: "INTEGER", nullable: false),
                    Occurrence = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScheduleEntriesOccurrencesStatus", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ScheduleEntriesOccurrencesStatus_ScheduleEntries_ScheduleEntryId",
                        column: x => x.ScheduleEntryId,
                        principalTable: "ScheduleEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Alerts",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AlertCode = table.Column<int>(type: "INTEGER", nullable: false),
                    SubCode = table.Column<int>(type: "INTEGER", nullable: true),
                    AlertStatus = table.Column<byte>(type: "INTEGER", nullable: false),
                    LocalStartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    CriticalStartDate = table.Column<long>(type: "INTEGER", nullable: true),
                    LastRefresh = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    AcknowledgedDate = table.Column<long>(type: "INTEGER", nullable: true),
                    ResolvedDate = table.Column<long>(type: "INTEGER", nullable: true),
                    Expiration = table.Column<long>(type: "INTEGER", nullable: true),
                    Value = table.Column<long>(type: "INTEGER", nullable: true),
                    Threshold = table.Column<long>(type: "INTEGER", nullable: true),
                    CriticalThreshold = table.Column<long>(type: "INTEGER", nullable: true),
                    UniqueIdentifier = table.Column<string>(type: "TEXT", maxLength: 40, nullable: true),
                    Details = table.Column<string>(type: "TEXT", maxLength: 4000, nullable: true),
                    ResourceId = table.Column<long>(type: "INTEGER", nullable: true),
                    ResourceType = table.Column<byte>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    AcknowledgedByUserId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Alerts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Alerts_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Alerts_iusers_AcknowledgedByUserId",
                        column: x => x.AcknowledgedByUserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Alerts_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "iwatch_player_config",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    CommandsTimer = table.Column<bool>(type: "INTEGER", nullable: true),
                    CommandsInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    IclientStatusTimer = table.Column<bool>(type: "INTEGER", nullable: true),
                    IclientStatusInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    HealthTimer = table.Column<bool>(type: "INTEGER", nullable: true),
                    HealthInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    ScreenshotsTimer = table.Column<bool>(type: "INTEGER", nullable: true),
                    ScreenshotsInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    ScreenshotsScale = table.Column<int>(type: "INTEGER", nullable: true),
                    DisplayStatusTimer = table.Column<bool>(type: "INTEGER", nullable: true),
                    DisplayStatusInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    DailyLogSending = table.Column<bool>(type: "INTEGER", nullable: false),
                    DailyHttpLogSending = table.Column<bool>(type: "INTEGER", nullable: false),
                    DailyOtherLogSending = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_iwatch_player_config", x => x.Id);
                    table.ForeignKey(
                        name: "FK_iwatch_player_config_products_Id",
                        column: x => x.Id,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LicencesGroupsPlayers",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LicencesGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LicencesGroupsPlayers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LicencesGroupsPlayers_LicencesGroups_LicencesGroupId",
                        column: x => x.LicencesGroupId,
                        principalTable: "LicencesGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LicencesGroupsPlayers_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkPartnerUserProducts",
                columns: table => new
                {
                    IuserId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkPartnerUserProducts", x => new { x.IuserId, x.PlayerId });
                    table.ForeignKey(
                        name: "FK_LinkPartnerUserProducts_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkPartnerUserProducts_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PartnerForms",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PurchaseOrderNumber = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    CompanyId = table.Column<long>(type: "INTEGER", nullable: false),
                    GroupAccountId = table.Column<long>(type: "INTEGER", nullable: true),
                    NumberOfLicences = table.Column<int>(type: "INTEGER", nullable: false),
                    PlayerModelId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    ConditionsAccepted = table.Column<bool>(type: "INTEGER", nullable: false),
                    EndUserEmail = table.Column<string>(type: "TEXT", nullable: false),
                    EndUserFirstName = table.Column<string>(type: "TEXT", nullable: false),
                    EndUserLastName = table.Column<string>(type: "TEXT", nullable: false),
                    PreferredLanguage = table.Column<int>(type: "INTEGER", nullable: false),
                    NumberOfPlayerCreated = table.Column<int>(type: "INTEGER", nullable: false),
                    SiteId = table.Column<long>(type: "INTEGER", nullable: false),
                    ErrorMessage = table.Column<string>(type: "TEXT", nullable: true),
                    PartnerId = table.Column<long>(type: "INTEGER", nullable: true),
                    EndUserId = table.Column<long>(type: "INTEGER", nullable: true),
                    UserId = table.Column<long>(type: "INTEGER", nullable: true),
                    Failed = table.Column<bool>(type: "INTEGER", nullable: false),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartnerForms", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PartnerForms_GroupAccounts_GroupAccountId",
                        column: x => x.GroupAccountId,
                        principalTable: "GroupAccounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PartnerForms_Sites_SiteId",
                        column: x => x.SiteId,
                        principalTable: "Sites",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PartnerForms_iusers_UserId",
                        column: x => x.UserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PartnerForms_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "player_advance_details",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    ExternalIp = table.Column<string>(type: "TEXT", nullable: true),
                    ProcessorBrand = table.Column<string>(type: "TEXT", nullable: true),
                    TotalRam = table.Column<decimal>(type: "TEXT", nullable: true),
                    ComputerName = table.Column<string>(type: "TEXT", nullable: true),
                    OperatingSystem = table.Column<string>(type: "TEXT", maxLength: 60, nullable: true),
                    OperatingSystemVersion = table.Column<string>(type: "TEXT", maxLength: 120, nullable: true),
                    OperatingSystemReleaseChannel = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    OperatingSystemEdition = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    StarterVersion = table.Column<string>(type: "TEXT", unicode: false, maxLength: 60, nullable: true),
                    Browser = table.Column<string>(type: "TEXT", maxLength: 60, nullable: true),
                    BrowserVersion = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    Manufacturer = table.Column<string>(type: "TEXT", maxLength: 60, nullable: true),
                    ModelName = table.Column<string>(type: "TEXT", maxLength: 60, nullable: true),
                    UserAgent = table.Column<string>(type: "TEXT", maxLength: 4000, nullable: true),
                    NetworkCard1 = table.Column<string>(type: "TEXT", nullable: true),
                    NetworkCard2 = table.Column<string>(type: "TEXT", nullable: true),
                    NetworkCard3 = table.Column<string>(type: "TEXT", nullable: true),
                    NetworkCard1Ipv4Address = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    NetworkCard2Ipv4Address = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    NetworkCard3Ipv4Address = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    NetworkCard1MacAddress = table.Column<string>(type: "TEXT", maxLength: 17, nullable: true),
                    NetworkCard2MacAddress = table.Column<string>(type: "TEXT", maxLength: 17, nullable: true),
                    NetworkCard3MacAddress = table.Column<string>(type: "TEXT", maxLength: 17, nullable: true),
                    VideoCardBrand = table.Column<string>(type: "TEXT", nullable: true),
                    NetFrameworkVersion = table.Column<string>(type: "TEXT", nullable: true),
                    CPlusPlusVersion = table.Column<string>(type: "TEXT", maxLength: 40, nullable: true),
                    Hdd1Size = table.Column<int>(type: "INTEGER", nullable: true),
                    Hdd2Size = table.Column<int>(type: "INTEGER", nullable: true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    ProcessorClockSpeed = table.Column<int>(type: "INTEGER", nullable: true),
                    SimCardNumber = table.Column<decimal>(type: "TEXT", nullable: true),
                    DisplayMonitor1 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor2 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor3 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor4 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    InstallationMode = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_player_advance_details", x => x.Id);
                    table.ForeignKey(
                        name: "FK_player_advance_details_products_Id",
                        column: x => x.Id,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerActivationPins",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    UsedDate = table.Column<long>(type: "INTEGER", nullable: true),
                    Pin = table.Column<string>(type: "TEXT", maxLength: 8, nullable: true),
                    GeneratedBy = table.Column<long>(type: "INTEGER", nullable: true),
                    IuserId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerActivationPins", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerActivationPins_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlayerActivationPins_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerActivationSerials",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    UsedDate = table.Column<long>(type: "INTEGER", nullable: true),
                    Serial = table.Column<string>(type: "TEXT", maxLength: 20, nullable: true),
                    GeneratedBy = table.Column<long>(type: "INTEGER", nullable: true),
                    IuserId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerActivationSerials", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerActivationSerials_iusers_IuserId",
                        column: x => x.IuserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlayerActivationSerials_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayOnOffSchedules",
                columns: table => new
                {
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayOnOffSchedules", x => new { x.ScheduleId, x.PlayerId });
                    table.ForeignKey(
                        name: "FK_PlayerDisplayOnOffSchedules_Schedules_ScheduleId",
                        column: x => x.ScheduleId,
                        principalTable: "Schedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayOnOffSchedules_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerEntityUpdates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    EntityUpdateId = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerEntityUpdates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerEntityUpdates_EntityUpdates_EntityUpdateId",
                        column: x => x.EntityUpdateId,
                        principalTable: "EntityUpdates",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerEntityUpdates_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Playerhealth",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    SnapshotDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    SoftwareVersion = table.Column<string>(type: "TEXT", nullable: true),
                    WindowsVersion = table.Column<string>(type: "TEXT", nullable: true),
                    NetFrameworkVersion = table.Column<string>(type: "TEXT", nullable: true),
                    UpTime = table.Column<decimal>(type: "TEXT", nullable: true),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CaptureDate = table.Column<long>(type: "INTEGER", nullable: false),
                    IclientUptime = table.Column<decimal>(type: "TEXT", nullable: true),
                    Hdd1FreeSpace = table.Column<int>(type: "INTEGER", nullable: true),
                    Hdd1Size = table.Column<int>(type: "INTEGER", nullable: true),
                    Hdd2FreeSpace = table.Column<int>(type: "INTEGER", nullable: true),
                    Hdd2Size = table.Column<int>(type: "INTEGER", nullable: true),
                    TemperatureCpu = table.Column<decimal>(type: "TEXT", nullable: true),
                    CheckedFlag = table.Column<byte>(type: "INTEGER", nullable: true),
                    FreeRamNum = table.Column<decimal>(type: "TEXT", nullable: true),
                    LoadAverageCpu = table.Column<decimal>(type: "TEXT", nullable: true),
                    VolumeLevel = table.Column<decimal>(type: "TEXT", nullable: true),
                    WirelessConnectionType = table.Column<byte>(type: "INTEGER", nullable: true),
                    WirelessConnectionStatus = table.Column<byte>(type: "INTEGER", nullable: true),
                    WirelessSignalQualityPercent = table.Column<decimal>(type: "TEXT", nullable: true),
                    WirelessRsrpOrRscp = table.Column<byte>(type: "INTEGER", nullable: true),
                    WirelessRsrqOrEcNo = table.Column<byte>(type: "INTEGER", nullable: true),
                    WirelessSnr = table.Column<byte>(type: "INTEGER", nullable: true),
                    WirelessRssi = table.Column<byte>(type: "INTEGER", nullable: true),
                    WirelessCountryCode = table.Column<short>(type: "INTEGER", nullable: true),
                    WirelessNetworkCode = table.Column<short>(type: "INTEGER", nullable: true),
                    WirelessTrackingAreaCode = table.Column<int>(type: "INTEGER", nullable: true),
                    WirelessCellId = table.Column<int>(type: "INTEGER", nullable: true),
                    Hdd1HealthUsed = table.Column<decimal>(type: "TEXT", nullable: true),
                    Hdd2HealthUsed = table.Column<decimal>(type: "TEXT", nullable: true),
                    DisplayMonitor1 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor2 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor3 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor4 = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor1DisplayInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor2DisplayInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor3DisplayInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor4DisplayInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor1ViewportInfo = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayMonitor2ViewportInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor3ViewportInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    DisplayMonitor4ViewportInfo = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    UpgradeScheduledAt = table.Column<long>(type: "INTEGER", nullable: true),
                    TimeDifference = table.Column<long>(type: "INTEGER", nullable: true),
                    BatteryChargeLevel = table.Column<decimal>(type: "TEXT", nullable: true),
                    InputVoltage = table.Column<decimal>(type: "TEXT", nullable: true),
                    DisplaySensorStatus = table.Column<byte>(type: "INTEGER", nullable: true),
                    AmbientHumidity = table.Column<decimal>(type: "TEXT", nullable: true),
                    InternalTemperature = table.Column<decimal>(type: "TEXT", nullable: true),
                    AmbientTemperature = table.Column<decimal>(type: "TEXT", nullable: true),
                    AmbientDewPoint = table.Column<decimal>(type: "TEXT", nullable: true),
                    OnDemand = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Playerhealth", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Playerhealth_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlayerLogs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    LogSource = table.Column<byte>(type: "INTEGER", nullable: false),
                    LogCategory = table.Column<byte>(type: "INTEGER", nullable: false),
                    LogMessageCode = table.Column<int>(type: "INTEGER", nullable: false),
                    LogLevel = table.Column<byte>(type: "INTEGER", nullable: false),
                    Exception = table.Column<string>(type: "TEXT", nullable: true),
                    MessageEn = table.Column<string>(type: "TEXT", nullable: true),
                    MessageFr = table.Column<string>(type: "TEXT", nullable: true),
                    SourceDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    DateCreated = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LocalTime = table.Column<long>(type: "INTEGER", nullable: true),
                    ServerTime = table.Column<long>(type: "INTEGER", nullable: true),
                    PlayerLogMessageMessageCode = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerLogs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerLogs_PlayerLogMessages_PlayerLogMessageMessageCode",
                        column: x => x.PlayerLogMessageMessageCode,
                        principalTable: "PlayerLogMessages",
                        principalColumn: "MessageCode");
                    table.ForeignKey(
                        name: "FK_PlayerLogs_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerPasswords",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    Identifier = table.Column<string>(type: "TEXT", nullable: true),
                    Password = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerPasswords", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerPasswords_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayersStatusMaintenances",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    EndDate = table.Column<long>(type: "INTEGER", nullable: true),
                    Reason = table.Column<string>(type: "TEXT", nullable: true),
                    IsDone = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUserId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayersStatusMaintenances", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayersStatusMaintenances_iusers_LastUserId",
                        column: x => x.LastUserId,
                        principalTable: "iusers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlayersStatusMaintenances_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerUpgradeSchedules",
                columns: table => new
                {
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerUpgradeSchedules", x => new { x.ScheduleId, x.PlayerId });
                    table.ForeignKey(
                        name: "FK_PlayerUpgradeSchedules_Schedules_ScheduleId",
                        column: x => x.ScheduleId,
                        principalTable: "Schedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerUpgradeSchedules_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerUsageHistory",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    InboundBandwidth = table.Column<long>(type: "INTEGER", nullable: false),
                    OutboundBandwidth = table.Column<long>(type: "INTEGER", nullable: false),
                    TotalBandwidth = table.Column<long>(type: "INTEGER", nullable: false),
                    DateTime = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerUsageHistory", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerUsageHistory_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "SignalConnections",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ClientType = table.Column<byte>(type: "INTEGER", nullable: false),
                    ClientId = table.Column<string>(type: "TEXT", nullable: true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    ConnectionDate = table.Column<long>(type: "INTEGER", nullable: false),
                    DisconnectionDate = table.Column<long>(type: "INTEGER", nullable: true),
                    LastSeenDate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SignalConnections", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SignalConnections_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryBuildings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    CityId = table.Column<long>(type: "INTEGER", nullable: true),
                    ZipCode = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    Longitude = table.Column<double>(type: "REAL", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: true),
                    Altitude = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryBuildings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryBuildings_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryBuildings_meteo_city_CityId",
                        column: x => x.CityId,
                        principalTable: "meteo_city",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryPartners",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    LogoFrFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    LogoEnFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ContactFrFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ContactEnFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ImageFrFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ImageEnFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    CityId = table.Column<long>(type: "INTEGER", nullable: true),
                    ZipCode = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    PhoneDescription = table.Column<string>(type: "TEXT", maxLength: 256, nullable: true),
                    WebSite = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Email = table.Column<string>(type: "TEXT", maxLength: 150, nullable: true),
                    SloganEn = table.Column<string>(type: "TEXT", nullable: true),
                    SloganFr = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryPartners", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_files_ContactEnFileId",
                        column: x => x.ContactEnFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_files_ContactFrFileId",
                        column: x => x.ContactFrFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_files_ImageEnFileId",
                        column: x => x.ImageEnFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_files_ImageFrFileId",
                        column: x => x.ImageFrFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_files_LogoEnFileId",
                        column: x => x.LogoEnFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_files_LogoFrFileId",
                        column: x => x.LogoFrFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryPartners_meteo_city_CityId",
                        column: x => x.CityId,
                        principalTable: "meteo_city",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplay",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: true),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Guid = table.Column<string>(type: "TEXT", nullable: true),
                    ConfigurationType = table.Column<byte>(type: "INTEGER", nullable: true),
                    PortType = table.Column<byte>(type: "INTEGER", nullable: true),
                    Ipaddress = table.Column<string>(type: "TEXT", nullable: true),
                    Port = table.Column<int>(type: "INTEGER", nullable: true),
                    ResolutionWidth = table.Column<int>(type: "INTEGER", nullable: false),
                    ResolutionHeight = table.Column<int>(type: "INTEGER", nullable: false),
                    X = table.Column<int>(type: "INTEGER", nullable: false),
                    Y = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rotation = table.Column<short>(type: "INTEGER", nullable: false),
                    DisplayMode = table.Column<byte>(type: "INTEGER", nullable: false),
                    FocusMode = table.Column<byte>(type: "INTEGER", nullable: false),
                    SynchronizeContent = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsVirtual = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    ScenarioId = table.Column<long>(type: "INTEGER", nullable: true),
                    RenderMode = table.Column<byte>(type: "INTEGER", nullable: true),
                    SubImageInterval = table.Column<byte>(type: "INTEGER", nullable: true),
                    AreaUpdateMaxDiff = table.Column<decimal>(type: "TEXT", nullable: true),
                    SubImageMode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 8, nullable: true),
                    ForceDithering = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplay", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplay_DisplayScenarios_ScenarioId",
                        column: x => x.ScenarioId,
                        principalTable: "DisplayScenarios",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlayerDisplay_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "MessageItem",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AlwaysShow = table.Column<byte>(type: "INTEGER", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    MessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    Position = table.Column<int>(type: "INTEGER", nullable: false),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    IsPreview = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageItem", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MessageItem_MessageCollection_MessageCollectionId",
                        column: x => x.MessageCollectionId,
                        principalTable: "MessageCollection",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelInputFieldSelectValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TemplateInputFieldId = table.Column<long>(type: "INTEGER", nullable: false),
                    FieldValue = table.Column<string>(type: "TEXT", nullable: true),
                    LabelEn = table.Column<string>(type: "TEXT", nullable: true),
                    LabelFr = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelInputFieldSelectValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelInputFieldSelectValues_ModelInputFields_TemplateInputFieldId",
                        column: x => x.TemplateInputFieldId,
                        principalTable: "ModelInputFields",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ClipDynamicInputValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InputFieldId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputValue = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraInputValue = table.Column<string>(type: "TEXT", nullable: true),
                    FileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ClipDynamicInputValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ClipDynamicInputValues_ModelInputFields_InputFieldId",
                        column: x => x.InputFieldId,
                        principalTable: "ModelInputFields",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ClipDynamicInputValues_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ClipDynamicInputValues_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    UseCategoryFilter = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryClips_Directories_DirectoryId",
                        column: x => x.DirectoryId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ExternalDataClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false),
                    HasHeaders = table.Column<byte>(type: "INTEGER", nullable: false),
                    Delimiter = table.Column<string>(type: "TEXT", maxLength: 1, nullable: true),
                    DetailSeparator = table.Column<byte>(type: "INTEGER", nullable: true),
                    RefreshRate = table.Column<int>(type: "INTEGER", nullable: false),
                    RequestTimeout = table.Column<byte>(type: "INTEGER", nullable: false),
                    Speed = table.Column<int>(type: "INTEGER", nullable: true),
                    Username = table.Column<string>(type: "TEXT", nullable: true),
                    CustomI1 = table.Column<int>(type: "INTEGER", nullable: true),
                    CustomS1 = table.Column<string>(type: "TEXT", nullable: true),
                    RequestHeaders = table.Column<string>(type: "TEXT", nullable: true),
                    CustomS2 = table.Column<string>(type: "TEXT", nullable: true),
                    LinkedFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ModelDsName = table.Column<string>(type: "TEXT", nullable: true),
                    HandleDataNa = table.Column<byte>(type: "INTEGER", nullable: true),
                    DataNafileId = table.Column<long>(type: "INTEGER", nullable: true),
                    RelatedUriMatcher = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedUriMatcherParameter = table.Column<string>(type: "TEXT", nullable: true),
                    EmptyListHandling = table.Column<byte>(type: "INTEGER", nullable: false),
                    DataProcessor = table.Column<string>(type: "TEXT", nullable: true),
                    DataProcessorParameter = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalDataClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ExternalDataClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExternalDataClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExternalDataClips_files_DataNafileId",
                        column: x => x.DataNafileId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ExternalDataClips_files_LinkedFileId",
                        column: x => x.LinkedFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "FacebookClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ContentToDisplay = table.Column<byte>(type: "INTEGER", nullable: false),
                    AmountOfPostsToLoad = table.Column<int>(type: "INTEGER", nullable: false),
                    PeriodToDisplay = table.Column<byte>(type: "INTEGER", nullable: false),
                    NumberOfDays = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FacebookClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_FacebookClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_FacebookClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "FileClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    FileId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlaylengthDeterminedByFile = table.Column<byte>(type: "INTEGER", nullable: false),
                    PlayFullScreen = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_FileClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_FileClips_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "GoogleClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GoogleClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_GoogleClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ImmoClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ImmoSubType = table.Column<byte>(type: "INTEGER", nullable: false),
                    UseTemplateFilters = table.Column<byte>(type: "INTEGER", nullable: true),
                    ClipDataOrderBy = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImmoClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ImmoClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ImmoClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InputSourceClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputType = table.Column<byte>(type: "INTEGER", nullable: false),
                    CustomInputName = table.Column<string>(type: "TEXT", maxLength: 120, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InputSourceClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InputSourceClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LinkClipRecurrenceOptions",
                columns: table => new
                {
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    RecurrenceOptionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkClipRecurrenceOptions", x => new { x.PlaylistElementId, x.RecurrenceOptionId });
                    table.ForeignKey(
                        name: "FK_LinkClipRecurrenceOptions_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkClipRecurrenceOptions_RecurrenceOptions_RecurrenceOptionId",
                        column: x => x.RecurrenceOptionId,
                        principalTable: "RecurrenceOptions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LiveStreamClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    LiveStreamType = table.Column<byte>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", maxLength: 2000, nullable: true),
                    IsAudio = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LiveStreamClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LiveStreamClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MessageClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    MessageCollectionId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayAllCollectionMessages = table.Column<byte>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MessageClips_MessageCollection_MessageCollectionId",
                        column: x => x.MessageCollectionId,
                        principalTable: "MessageCollection",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MessageClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_MessageClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MeteoClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    FriendlyName = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    RawLocation = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Latitude = table.Column<decimal>(type: "TEXT", nullable: false),
                    Longitude = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MeteoClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MeteoClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MeteoClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Office365Clips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    FileId = table.Column<long>(type: "INTEGER", nullable: false),
                    FileType = table.Column<int>(type: "INTEGER", nullable: false),
                    FileExtension = table.Column<string>(type: "TEXT", nullable: true),
                    FileName = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Office365Clips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Office365Clips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Office365Clips_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OutlookCalendarClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ScheduleLengthType = table.Column<byte>(type: "INTEGER", nullable: false),
                    NumberOfDays = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutlookCalendarClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OutlookCalendarClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OutlookCalendarClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ParkingClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    ParkingId = table.Column<long>(type: "INTEGER", nullable: true),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ExternalParkingId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    ExpectedRefreshRate = table.Column<int>(type: "INTEGER", nullable: true),
                    DataNotAvailableOption = table.Column<byte>(type: "INTEGER", nullable: false),
                    DataNotAvailableFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    MinimumAvailablePlaces = table.Column<int>(type: "INTEGER", nullable: true),
                    MinimumAvailablePlacesPercent = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParkingClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ParkingClips_Parkings_ParkingId",
                        column: x => x.ParkingId,
                        principalTable: "Parkings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ParkingClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ParkingClips_files_DataNotAvailableFileId",
                        column: x => x.DataNotAvailableFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlaylistElementDates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaylistElementDates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlaylistElementDates_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlaylistElementLanguages",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    LanguageCode = table.Column<string>(type: "TEXT", nullable: true),
                    Order = table.Column<short>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaylistElementLanguages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlaylistElementLanguages_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlaylistSourceClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TargetPlaylist = table.Column<long>(type: "INTEGER", nullable: false),
                    TargetPlaylistNavigationId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaylistSourceClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlaylistSourceClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlaylistSourceClips_Playlists_TargetPlaylistNavigationId",
                        column: x => x.TargetPlaylistNavigationId,
                        principalTable: "Playlists",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ReferenceClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TargetPlaylistElementId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReferenceClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReferenceClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ReferenceClips_PlaylistElements_TargetPlaylistElementId",
                        column: x => x.TargetPlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TemplateClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TemplateClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TemplateClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TemplateClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RefreshRate = table.Column<int>(type: "INTEGER", nullable: false),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    NextTripsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    NextGroupsCount = table.Column<short>(type: "INTEGER", nullable: true),
                    MinutesBeforeNextTrips = table.Column<int>(type: "INTEGER", nullable: false),
                    SortBy = table.Column<int>(type: "INTEGER", nullable: false),
                    GroupBy = table.Column<int>(type: "INTEGER", nullable: false),
                    ShowCancelledTrips = table.Column<bool>(type: "INTEGER", nullable: false),
                    ShowSkippedTrips = table.Column<bool>(type: "INTEGER", nullable: false),
                    RealtimeConfiguration = table.Column<byte>(type: "INTEGER", nullable: false),
                    RetrieveTrips = table.Column<bool>(type: "INTEGER", nullable: false),
                    RetrieveMessages = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TransportClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebPageClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    AllAdressesAllowed = table.Column<bool>(type: "INTEGER", nullable: false),
                    AllowedAddresses = table.Column<string>(type: "TEXT", nullable: true),
                    AllowedDomainHosts = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraUrls = table.Column<string>(type: "TEXT", nullable: true),
                    MainAddressValidation = table.Column<bool>(type: "INTEGER", nullable: false),
                    MainValidationInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    MainValidationTimeout = table.Column<int>(type: "INTEGER", nullable: true),
                    ValidateExtraUrls = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebPageClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebPageClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageItemContents",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    LanguageCode = table.Column<string>(type: "TEXT", unicode: false, maxLength: 16, nullable: true),
                    TransportMessageItemId = table.Column<long>(type: "INTEGER", nullable: false),
                    Title = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Text = table.Column<string>(type: "TEXT", nullable: true),
                    FileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageItemContents", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageItemContents_TransportMessageItems_TransportMessageItemId",
                        column: x => x.TransportMessageItemId,
                        principalTable: "TransportMessageItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TransportMessageItemContents_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageItemDates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportMessageItemId = table.Column<long>(type: "INTEGER", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageItemDates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageItemDates_TransportMessageItems_TransportMessageItemId",
                        column: x => x.TransportMessageItemId,
                        principalTable: "TransportMessageItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageItemTargets",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportMessageItemId = table.Column<long>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageItemTargets", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageItemTargets_TransportMessageItems_TransportMessageItemId",
                        column: x => x.TransportMessageItemId,
                        principalTable: "TransportMessageItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportMessageDisplayGroupTargets",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportMessageDisplayGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportMessageDisplayGroupTargets", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportMessageDisplayGroupTargets_TransportMessageDisplayGroups_TransportMessageDisplayGroupId",
                        column: x => x.TransportMessageDisplayGroupId,
                        principalTable: "TransportMessageDisplayGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelCsvDataSourceSpecs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Delimiter = table.Column<string>(type: "TEXT", maxLength: 1, nullable: true),
                    HasHeaders = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelCsvDataSourceSpecs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelCsvDataSourceSpecs_ModelDatasources_Id",
                        column: x => x.Id,
                        principalTable: "ModelDatasources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelDatasourceLink",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MainDataNode = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    ItemsPerSlide = table.Column<int>(type: "INTEGER", nullable: true),
                    Requirements = table.Column<string>(type: "TEXT", nullable: true),
                    ModelDsName = table.Column<string>(type: "TEXT", nullable: true),
                    Iednode = table.Column<string>(type: "TEXT", nullable: true),
                    IsOptional = table.Column<byte>(type: "INTEGER", nullable: true),
                    DataSourceId = table.Column<long>(type: "INTEGER", nullable: false),
                    EmptyListHandling = table.Column<byte>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelDatasourceLink", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelDatasourceLink_ModelDatasources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ModelDatasources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ModelDatasourceLink_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ModelExcelDataSourceSpecs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    RangeName = table.Column<string>(type: "TEXT", nullable: true),
                    Worksheet = table.Column<string>(type: "TEXT", nullable: true),
                    RangeFrom = table.Column<string>(type: "TEXT", nullable: true),
                    RangeTo = table.Column<string>(type: "TEXT", nullable: true),
                    TransposeData = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ModelExcelDataSourceSpecs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ModelExcelDataSourceSpecs_ModelDatasources_Id",
                        column: x => x.Id,
                        principalTable: "ModelDatasources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryFloors",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    Definition = table.Column<string>(type: "TEXT", nullable: true),
                    Floor = table.Column<int>(type: "INTEGER", nullable: false),
                    FloorImageId = table.Column<long>(type: "INTEGER", nullable: true),
                    FloorImageRotated90Id = table.Column<long>(type: "INTEGER", nullable: true),
                    FloorImageRotated180Id = table.Column<long>(type: "INTEGER", nullable: true),
                    FloorImageRotated270Id = table.Column<long>(type: "INTEGER", nullable: true),
                    DirectoryBuildingId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryFloors", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryFloors_DirectoryBuildings_DirectoryBuildingId",
                        column: x => x.DirectoryBuildingId,
                        principalTable: "DirectoryBuildings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryFloors_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryFloors_files_FloorImageId",
                        column: x => x.FloorImageId,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryFloors_files_FloorImageRotated180Id",
                        column: x => x.FloorImageRotated180Id,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryFloors_files_FloorImageRotated270Id",
                        column: x => x.FloorImageRotated270Id,
                        principalTable: "files",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryFloors_files_FloorImageRotated90Id",
                        column: x => x.FloorImageRotated90Id,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryRooms",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    RoomNumber = table.Column<string>(type: "TEXT", nullable: true),
                    DirectoryBuildingId = table.Column<long>(type: "INTEGER", nullable: true),
                    ImageFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    DirectoryBuildingId1 = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryRooms", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryRooms_DirectoryBuildings_DirectoryBuildingId",
                        column: x => x.DirectoryBuildingId,
                        principalTable: "DirectoryBuildings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryRooms_DirectoryBuildings_DirectoryBuildingId1",
                        column: x => x.DirectoryBuildingId1,
                        principalTable: "DirectoryBuildings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryRooms_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryRooms_files_ImageFileId",
                        column: x => x.ImageFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryOffers",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    ImageFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    DirectoryPartnerId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryOffers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryOffers_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryOffers_DirectoryPartners_DirectoryPartnerId",
                        column: x => x.DirectoryPartnerId,
                        principalTable: "DirectoryPartners",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryOffers_files_ImageFileId",
                        column: x => x.ImageFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_CZLED",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: true),
                    InternalTemperatureMin = table.Column<int>(type: "INTEGER", nullable: false),
                    InternalTemperatureMax = table.Column<int>(type: "INTEGER", nullable: false),
                    ExternalTemperatureMin = table.Column<int>(type: "INTEGER", nullable: false),
                    ExternalTemperatureMax = table.Column<int>(type: "INTEGER", nullable: false),
                    HumidityMin = table.Column<int>(type: "INTEGER", nullable: false),
                    HumidityMax = table.Column<int>(type: "INTEGER", nullable: false),
                    ControllerIp = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_CZLED", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_CZLED_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_CZLEDCurrentValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    InternalTemperature = table.Column<int>(type: "INTEGER", nullable: true),
                    ExternalTemperature = table.Column<int>(type: "INTEGER", nullable: true),
                    Humidity = table.Column<int>(type: "INTEGER", nullable: true),
                    Brightness = table.Column<int>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    StatusChecked = table.Column<byte>(type: "INTEGER", nullable: true),
                    OperationStatus = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_CZLEDCurrentValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_CZLEDCurrentValues_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_LedNet",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: true),
                    CpuTemperatureMin = table.Column<decimal>(type: "TEXT", nullable: false),
                    CpuTemperatureMax = table.Column<decimal>(type: "TEXT", nullable: false),
                    BatteryTemperatureMin = table.Column<decimal>(type: "TEXT", nullable: false),
                    BatteryTemperatureMax = table.Column<decimal>(type: "TEXT", nullable: false),
                    BatteryPercentageMin = table.Column<decimal>(type: "TEXT", nullable: false),
                    BatteryPercentageMax = table.Column<decimal>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_LedNet", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_LedNet_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_LedNetCurrentValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    CpuTemperature = table.Column<decimal>(type: "TEXT", nullable: false),
                    CommunicationMode = table.Column<int>(type: "INTEGER", nullable: true),
                    LightSensorStatus = table.Column<bool>(type: "INTEGER", nullable: true),
                    BatteryTemperature = table.Column<decimal>(type: "TEXT", nullable: true),
                    ChargerTemperature = table.Column<decimal>(type: "TEXT", nullable: true),
                    BatteryChargeLevel = table.Column<decimal>(type: "TEXT", nullable: true),
                    BatteryCurrent = table.Column<decimal>(type: "TEXT", nullable: true),
                    BatteryMinVoltage = table.Column<decimal>(type: "TEXT", nullable: true),
                    BatteryMaxVoltage = table.Column<decimal>(type: "TEXT", nullable: true),
                    BatteryVoltage = table.Column<decimal>(type: "TEXT", nullable: true),
                    LoadPower = table.Column<decimal>(type: "TEXT", nullable: true),
                    LoadStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    BatteryStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    ChargerStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    SolarPanelStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    ChargingStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    SolarPanelPower = table.Column<decimal>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    StatusChecked = table.Column<bool>(type: "INTEGER", nullable: false),
                    OperationStatus = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_LedNetCurrentValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_LedNetCurrentValues_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_TelesteCurrentValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    InternalTemperature = table.Column<short>(type: "INTEGER", nullable: false),
                    ExternalTemperature = table.Column<short>(type: "INTEGER", nullable: false),
                    Humidity = table.Column<decimal>(type: "TEXT", nullable: true),
                    Brightness = table.Column<decimal>(type: "TEXT", nullable: false),
                    LightSensor = table.Column<int>(type: "INTEGER", nullable: false),
                    OperatingHours = table.Column<int>(type: "INTEGER", nullable: false),
                    Uptime = table.Column<int>(type: "INTEGER", nullable: false),
                    IsDoorOpened = table.Column<bool>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    OperationStatus = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_TelesteCurrentValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_TelesteCurrentValues_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_Watchdog",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternalTemperatureMin = table.Column<decimal>(type: "TEXT", nullable: false),
                    ExternalTemperatureMax = table.Column<decimal>(type: "TEXT", nullable: false),
                    HumidityMin = table.Column<decimal>(type: "TEXT", nullable: false),
                    HumidityMax = table.Column<decimal>(type: "TEXT", nullable: false),
                    DewpointMin = table.Column<decimal>(type: "TEXT", nullable: false),
                    DewpointMax = table.Column<decimal>(type: "TEXT", nullable: false),
                    ControllerIp = table.Column<string>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_Watchdog", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_Watchdog_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DisplayConfig_WatchdogCurrentValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    ExternalTemperature = table.Column<decimal>(type: "TEXT", nullable: true),
                    Humidity = table.Column<decimal>(type: "TEXT", nullable: true),
                    Dewpoint = table.Column<decimal>(type: "TEXT", nullable: true),
                    IsWet = table.Column<bool>(type: "INTEGER", nullable: true),
                    IsDoorOpened = table.Column<bool>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    StatusChecked = table.Column<byte>(type: "INTEGER", nullable: true),
                    OperationStatus = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayConfig_WatchdogCurrentValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayConfig_WatchdogCurrentValues_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayBrightSignConfigurations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Resolution = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    ColorSpace = table.Column<string>(type: "TEXT", maxLength: 8, nullable: false),
                    Depth = table.Column<string>(type: "TEXT", maxLength: 8, nullable: false),
                    NetworkCard = table.Column<string>(type: "TEXT", maxLength: 8, nullable: false),
                    IpAddressType = table.Column<string>(type: "TEXT", maxLength: 8, nullable: false),
                    IpAddress = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    SubnetMask = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    Broadcast = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    Gateway = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    Dns1 = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    Dns2 = table.Column<string>(type: "TEXT", maxLength: 15, nullable: true),
                    Timezone = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    TimeServer = table.Column<string>(type: "TEXT", maxLength: 60, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayBrightSignConfigurations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayBrightSignConfigurations_PlayerDisplay_Id",
                        column: x => x.Id,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayDigitalViewEInkConfigurations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayRefreshRateSeconds = table.Column<int>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayDigitalViewEInkConfigurations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayDigitalViewEInkConfigurations_PlayerDisplay_Id",
                        column: x => x.Id,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayModels",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: true),
                    Playlength = table.Column<int>(type: "INTEGER", nullable: false),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    Position = table.Column<int>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TransitionType = table.Column<byte>(type: "INTEGER", nullable: true),
                    TransitionDuration = table.Column<decimal>(type: "TEXT", nullable: true),
                    LanguageCode = table.Column<string>(type: "TEXT", nullable: true),
                    Title = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayModels", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModels_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModels_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayPreviewLinks",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    LinkId = table.Column<string>(type: "TEXT", maxLength: 64, nullable: true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: true),
                    ExpirationDate = table.Column<long>(type: "INTEGER", nullable: true),
                    PlayerDisplayId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayPreviewLinks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayPreviewLinks_PlayerDisplay_PlayerDisplayId",
                        column: x => x.PlayerDisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayScreenshots",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Guid = table.Column<Guid>(type: "TEXT", nullable: false),
                    PlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlayerDisplayId = table.Column<long>(type: "INTEGER", nullable: true),
                    DateTime = table.Column<long>(type: "INTEGER", nullable: false),
                    ServerTime = table.Column<long>(type: "INTEGER", nullable: false),
                    FileExtension = table.Column<string>(type: "TEXT", nullable: true),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    Rotation = table.Column<short>(type: "INTEGER", nullable: false),
                    StorageInstanceId = table.Column<byte>(type: "INTEGER", nullable: false),
                    Hash = table.Column<byte[]>(type: "BLOB", maxLength: 32, nullable: true),
                    OnDemand = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayScreenshots", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayScreenshots_PlayerDisplay_PlayerDisplayId",
                        column: x => x.PlayerDisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PlayerDisplayScreenshots_products_PlayerId",
                        column: x => x.PlayerId,
                        principalTable: "products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerUrgentMessageConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Active = table.Column<byte>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DefaultMessage = table.Column<byte>(type: "INTEGER", nullable: false),
                    LastActive = table.Column<long>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Temporary = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerUrgentMessageConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigs_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigs_PlayerDisplay_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplay",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MessageItemInputValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    InputFieldId = table.Column<long>(type: "INTEGER", nullable: false),
                    MessageItemId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputValue = table.Column<string>(type: "TEXT", nullable: true),
                    FileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageItemInputValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MessageItemInputValues_MessageItem_MessageItemId",
                        column: x => x.MessageItemId,
                        principalTable: "MessageItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MessageItemInputValues_ModelInputFields_InputFieldId",
                        column: x => x.InputFieldId,
                        principalTable: "ModelInputFields",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MessageItemInputValues_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ExternalDataClipParkingSettings",
                columns: table => new
                {
                    ExternalDataClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    MinimumAvailablePlaces = table.Column<int>(type: "INTEGER", nullable: true),
                    MinimumAvailablePlacesPercent = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalDataClipParkingSettings", x => x.ExternalDataClipId);
                    table.ForeignKey(
                        name: "FK_ExternalDataClipParkingSettings_ExternalDataClips_ExternalDataClipId",
                        column: x => x.ExternalDataClipId,
                        principalTable: "ExternalDataClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ImmoClipListingOptions",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ImmoClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    ThumbnailPlaylength = table.Column<int>(type: "INTEGER", nullable: true),
                    NumberOfThumbnails = table.Column<int>(type: "INTEGER", nullable: true),
                    ClipPlaylengthDeterminedByThumbnails = table.Column<byte>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImmoClipListingOptions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ImmoClipListingOptions_ImmoClips_ImmoClipId",
                        column: x => x.ImmoClipId,
                        principalTable: "ImmoClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MessageClipItems",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    MessageClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    MessageItemId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageClipItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MessageClipItems_MessageClips_MessageClipId",
                        column: x => x.MessageClipId,
                        principalTable: "MessageClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MessageClipItems_MessageItem_MessageItemId",
                        column: x => x.MessageItemId,
                        principalTable: "MessageItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OutlookCalendarClipResourceFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    OutlookCalendarClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    ExternalId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OutlookCalendarClipResourceFilters", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OutlookCalendarClipResourceFilters_OutlookCalendarClips_OutlookCalendarClipId",
                        column: x => x.OutlookCalendarClipId,
                        principalTable: "OutlookCalendarClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ParkingClipsParkings",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ParkingClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    ParkingId = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternalParkingId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingClipsParkings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParkingClipsParkings_ParkingClips_ParkingClipId",
                        column: x => x.ParkingClipId,
                        principalTable: "ParkingClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ParkingClipsParkings_Parkings_ParkingId",
                        column: x => x.ParkingId,
                        principalTable: "Parkings",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ParkingClipsStatusFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ParkingClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    Status = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParkingClipsStatusFilters", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ParkingClipsStatusFilters_ParkingClips_ParkingClipId",
                        column: x => x.ParkingClipId,
                        principalTable: "ParkingClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportClipRouteFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    RouteId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    DirectionId = table.Column<byte>(type: "INTEGER", nullable: true),
                    DirectionName = table.Column<string>(type: "TEXT", nullable: true),
                    FilterType = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportClipRouteFilters", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportClipRouteFilters_TransportClips_TransportClipId",
                        column: x => x.TransportClipId,
                        principalTable: "TransportClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportClipStopFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    StopKey = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportClipStopFilters", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportClipStopFilters_TransportClips_TransportClipId",
                        column: x => x.TransportClipId,
                        principalTable: "TransportClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryFloorPoints",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DirectoryFloorId = table.Column<long>(type: "INTEGER", nullable: false),
                    X = table.Column<double>(type: "REAL", nullable: false),
                    Y = table.Column<double>(type: "REAL", nullable: false),
                    IsStart = table.Column<byte>(type: "INTEGER", nullable: false),
                    IsDestination = table.Column<byte>(type: "INTEGER", nullable: false),
                    IsStairs = table.Column<byte>(type: "INTEGER", nullable: false),
                    DescriptionFr = table.Column<string>(type: "TEXT", nullable: true),
                    DescriptionEn = table.Column<string>(type: "TEXT", nullable: true),
                    VenueMapTagId = table.Column<long>(type: "INTEGER", nullable: true),
                    PointType = table.Column<byte>(type: "INTEGER", nullable: false),
                    PointSubType = table.Column<byte>(type: "INTEGER", nullable: true),
                    DefinitionId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryFloorPoints", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryFloorPoints_DirectoryFloors_DirectoryFloorId",
                        column: x => x.DirectoryFloorId,
                        principalTable: "DirectoryFloors",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DisplayPlaylistsZones",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TemplateComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayId = table.Column<long>(type: "INTEGER", nullable: false),
                    PlaylistId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DisplayPlaylistsZones", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DisplayPlaylistsZones_ModelComponents_TemplateComponentId",
                        column: x => x.TemplateComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DisplayPlaylistsZones_PlayerDisplayModels_DisplayId",
                        column: x => x.DisplayId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DisplayPlaylistsZones_Playlists_PlaylistId",
                        column: x => x.PlaylistId,
                        principalTable: "Playlists",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ExternalDataComponentConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    RequestHeaders = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false),
                    HasHeaders = table.Column<byte>(type: "INTEGER", nullable: false),
                    DetailSeparator = table.Column<byte>(type: "INTEGER", nullable: true),
                    RefreshRate = table.Column<int>(type: "INTEGER", nullable: false),
                    RequestTimeout = table.Column<byte>(type: "INTEGER", nullable: false),
                    Speed = table.Column<int>(type: "INTEGER", nullable: true),
                    Username = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CustomI1 = table.Column<int>(type: "INTEGER", nullable: true),
                    RelatedUriMatcher = table.Column<string>(type: "TEXT", nullable: true),
                    RelatedUriMatcherParameter = table.Column<string>(type: "TEXT", nullable: true),
                    DataProcessor = table.Column<string>(type: "TEXT", nullable: true),
                    DataProcessorParameter = table.Column<string>(type: "TEXT", nullable: true),
                    Delimiter = table.Column<string>(type: "TEXT", maxLength: 1, nullable: true),
                    LinkedFileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalDataComponentConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ExternalDataComponentConfigs_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExternalDataComponentConfigs_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExternalDataComponentConfigs_files_LinkedFileId",
                        column: x => x.LinkedFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "LinkDisplayModelRecurrenceOptions",
                columns: table => new
                {
                    PlayerDisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    RecurrenceOptionId = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkDisplayModelRecurrenceOptions", x => new { x.PlayerDisplayTemplateId, x.RecurrenceOptionId });
                    table.ForeignKey(
                        name: "FK_LinkDisplayModelRecurrenceOptions_PlayerDisplayModels_PlayerDisplayTemplateId",
                        column: x => x.PlayerDisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkDisplayModelRecurrenceOptions_RecurrenceOptions_RecurrenceOptionId",
                        column: x => x.RecurrenceOptionId,
                        principalTable: "RecurrenceOptions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MotionDetectionComponentConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    DeviceType = table.Column<byte>(type: "INTEGER", nullable: false),
                    Sensitivity = table.Column<byte>(type: "INTEGER", nullable: false),
                    Address = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    InstanceId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MotionDetectionComponentConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MotionDetectionComponentConfigs_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MotionDetectionComponentConfigs_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayModelDates",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerDisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayModelDates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelDates_PlayerDisplayModels_PlayerDisplayTemplateId",
                        column: x => x.PlayerDisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayModelDynamicInputValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerDisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputFieldId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputValue = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraInputValue = table.Column<string>(type: "TEXT", nullable: true),
                    FileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayModelDynamicInputValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelDynamicInputValues_ModelInputFields_InputFieldId",
                        column: x => x.InputFieldId,
                        principalTable: "ModelInputFields",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelDynamicInputValues_PlayerDisplayModels_PlayerDisplayTemplateId",
                        column: x => x.PlayerDisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelDynamicInputValues_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "RealEstateComponents",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ShowAddress = table.Column<bool>(type: "tinyint", nullable: false),
                    ShowMLS = table.Column<bool>(type: "tinyint", nullable: false),
                    UseSecondaryPhone = table.Column<bool>(type: "tinyint", nullable: false),
                    ShowAgentPictures = table.Column<bool>(type: "tinyint", nullable: false),
                    ShowAgentPhone = table.Column<bool>(type: "tinyint", nullable: false),
                    ShowAgentEmail = table.Column<bool>(type: "tinyint", nullable: false),
                    ShowAgentTitle = table.Column<bool>(type: "tinyint", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RealEstateComponents", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RealEstateComponents_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RealEstateComponents_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TextToSpeechComponentConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    Address = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Format = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Voice = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true),
                    Style = table.Column<string>(type: "TEXT", maxLength: 30, nullable: true),
                    LanguageCode = table.Column<string>(type: "TEXT", maxLength: 16, nullable: true),
                    Rate = table.Column<decimal>(type: "TEXT", nullable: false),
                    Pitch = table.Column<decimal>(type: "TEXT", nullable: false),
                    LexiconFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ProviderType = table.Column<byte>(type: "INTEGER", nullable: false),
                    VoicesJson = table.Column<string>(type: "TEXT", nullable: true),
                    DataProviderId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TextToSpeechComponentConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TextToSpeechComponentConfigs_DataProviders_DataProviderId",
                        column: x => x.DataProviderId,
                        principalTable: "DataProviders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_TextToSpeechComponentConfigs_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TextToSpeechComponentConfigs_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TextToSpeechComponentConfigs_files_LexiconFileId",
                        column: x => x.LexiconFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TransportComponentConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    CloseDisplayWhenNoTrips = table.Column<bool>(type: "INTEGER", nullable: false),
                    BeforeNextTrips = table.Column<int>(type: "INTEGER", nullable: false),
                    AfterLastTrips = table.Column<int>(type: "INTEGER", nullable: false),
                    UseServiceDay = table.Column<bool>(type: "INTEGER", nullable: false),
                    EndAllowedClosingTime = table.Column<TimeSpan>(type: "TEXT", nullable: false),
                    StartAllowedClosingTime = table.Column<TimeSpan>(type: "TEXT", nullable: false),
                    Threshold = table.Column<int>(type: "INTEGER", nullable: false),
                    DataProviderId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportComponentConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportComponentConfigs_DataProviders_DataProviderId",
                        column: x => x.DataProviderId,
                        principalTable: "DataProviders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_TransportComponentConfigs_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TransportComponentConfigs_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WebComponentConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", nullable: true),
                    MainAddressValidation = table.Column<byte>(type: "INTEGER", nullable: true),
                    MainValidationInterval = table.Column<int>(type: "INTEGER", nullable: true),
                    MainValidationTimeout = table.Column<int>(type: "INTEGER", nullable: true),
                    ValidateExtraUrls = table.Column<byte>(type: "INTEGER", nullable: true),
                    DefaultFileId = table.Column<long>(type: "INTEGER", nullable: true),
                    ExtraUrls = table.Column<string>(type: "TEXT", nullable: true),
                    AllAdressesAllowed = table.Column<byte>(type: "INTEGER", nullable: true),
                    CreationDate = table.Column<long>(type: "INTEGER", nullable: false),
                    LastUpdate = table.Column<long>(type: "INTEGER", nullable: false),
                    AllowedAddresses = table.Column<string>(type: "TEXT", nullable: true),
                    AllowedDomainHosts = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebComponentConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WebComponentConfigs_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebComponentConfigs_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WebComponentConfigs_files_DefaultFileId",
                        column: x => x.DefaultFileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PlayerUrgentMessageConfigInputValues",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlayerUrgentMessageConfigId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputValueFieldId = table.Column<long>(type: "INTEGER", nullable: false),
                    InputValue = table.Column<string>(type: "TEXT", nullable: true),
                    ExtraInputValue = table.Column<string>(type: "TEXT", nullable: true),
                    FileId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerUrgentMessageConfigInputValues", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigInputValues_ModelInputFields_InputValueFieldId",
                        column: x => x.InputValueFieldId,
                        principalTable: "ModelInputFields",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigInputValues_PlayerUrgentMessageConfigs_PlayerUrgentMessageConfigId",
                        column: x => x.PlayerUrgentMessageConfigId,
                        principalTable: "PlayerUrgentMessageConfigs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigInputValues_files_FileId",
                        column: x => x.FileId,
                        principalTable: "files",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DirectoryFloorPointLinks",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    FloorPointId1 = table.Column<long>(type: "INTEGER", nullable: false),
                    FloorPointId2 = table.Column<long>(type: "INTEGER", nullable: false),
                    Distance = table.Column<decimal>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Direction = table.Column<byte>(type: "INTEGER", nullable: true),
                    FollowDirection = table.Column<bool>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryFloorPointLinks", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryFloorPointLinks_DirectoryFloorPoints_FloorPointId1",
                        column: x => x.FloorPointId1,
                        principalTable: "DirectoryFloorPoints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryFloorPointLinks_DirectoryFloorPoints_FloorPointId2",
                        column: x => x.FloorPointId2,
                        principalTable: "DirectoryFloorPoints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryLocations",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    FloorPointId = table.Column<long>(type: "INTEGER", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: true),
                    Longitude = table.Column<double>(type: "REAL", nullable: true),
                    Altitude = table.Column<double>(type: "REAL", nullable: true),
                    OrientationAngle = table.Column<decimal>(type: "TEXT", nullable: true),
                    Type = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryLocations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryLocations_DirectoryEntries_Id",
                        column: x => x.Id,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryLocations_DirectoryFloorPoints_FloorPointId",
                        column: x => x.FloorPointId,
                        principalTable: "DirectoryFloorPoints",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TransportComponentRouteFilter",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    RouteId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: false),
                    DirectionId = table.Column<byte>(type: "INTEGER", nullable: true),
                    DirectionName = table.Column<string>(type: "TEXT", nullable: true),
                    FilterType = table.Column<byte>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportComponentRouteFilter", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportComponentRouteFilter_TransportComponentConfigs_TransportComponentId",
                        column: x => x.TransportComponentId,
                        principalTable: "TransportComponentConfigs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "TransportComponentStopFilter",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    TransportComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    Stopkey = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransportComponentStopFilter", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TransportComponentStopFilter_TransportComponentConfigs_TransportComponentId",
                        column: x => x.TransportComponentId,
                        principalTable: "TransportComponentConfigs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryComponentConfigs",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ComponentId = table.Column<long>(type: "INTEGER", nullable: false),
                    DisplayTemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryId = table.Column<long>(type: "INTEGER", nullable: true),
                    DirectoryBuildingId = table.Column<long>(type: "INTEGER", nullable: true),
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: true),
                    ScheduleLengthType = table.Column<byte>(type: "INTEGER", nullable: true),
                    ScheduleCustomNumberDays = table.Column<int>(type: "INTEGER", nullable: true),
                    FilterBasedOnSchedule = table.Column<bool>(type: "INTEGER", nullable: true),
                    DirectoryLocationId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryComponentConfigs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DirectoryComponentConfigs_Directories_DirectoryId",
                        column: x => x.DirectoryId,
                        principalTable: "Directories",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryComponentConfigs_DirectoryBuildings_DirectoryBuildingId",
                        column: x => x.DirectoryBuildingId,
                        principalTable: "DirectoryBuildings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryComponentConfigs_DirectoryLocations_DirectoryLocationId",
                        column: x => x.DirectoryLocationId,
                        principalTable: "DirectoryLocations",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_DirectoryComponentConfigs_ModelComponents_ComponentId",
                        column: x => x.ComponentId,
                        principalTable: "ModelComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryComponentConfigs_PlayerDisplayModels_DisplayTemplateId",
                        column: x => x.DisplayTemplateId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryComponentConfigs_Schedules_ScheduleId",
                        column: x => x.ScheduleId,
                        principalTable: "Schedules",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ScheduleClips",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PlaylistElementId = table.Column<long>(type: "INTEGER", nullable: false),
                    ScheduleId = table.Column<long>(type: "INTEGER", nullable: true),
                    TemplateId = table.Column<long>(type: "INTEGER", nullable: false),
                    ScheduleLengthType = table.Column<byte>(type: "INTEGER", nullable: false),
                    NumberOfDays = table.Column<int>(type: "INTEGER", nullable: false),
                    LocationId = table.Column<long>(type: "INTEGER", nullable: true),
                    DirectoryLocationId = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScheduleClips", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ScheduleClips_DirectoryLocations_DirectoryLocationId",
                        column: x => x.DirectoryLocationId,
                        principalTable: "DirectoryLocations",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ScheduleClips_Models_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "Models",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ScheduleClips_PlaylistElements_PlaylistElementId",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ScheduleClips_Schedules_ScheduleId",
                        column: x => x.ScheduleId,
                        principalTable: "Schedules",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ScheduleClipResourceFilters",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ScheduleClipId = table.Column<long>(type: "INTEGER", nullable: false),
                    DirectoryEntryId = table.Column<long>(type: "INTEGER", nullable: true),
                    ExternalId = table.Column<string>(type: "TEXT", maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScheduleClipResourceFilters", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ScheduleClipResourceFilters_DirectoryEntries_DirectoryEntryId",
                        column: x => x.DirectoryEntryId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ScheduleClipResourceFilters_ScheduleClips_ScheduleClipId",
                        column: x => x.ScheduleClipId,
                        principalTable: "ScheduleClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_Alerts_AcknowledgedByUserId",
                table: "Alerts",
                column: "AcknowledgedByUserId");

            migrationBuilder.CreateIndex(
                name: "IX_Alerts_GroupAccountId",
                table: "Alerts",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_Alerts_PlayerId",
                table: "Alerts",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_ApplicationSessions_ParentSessionId",
                table: "ApplicationSessions",
                column: "ParentSessionId");

            migrationBuilder.CreateIndex(
                name: "IX_ApplicationSessions_SourceEntityTypeId",
                table: "ApplicationSessions",
                column: "SourceEntityTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_ClipDynamicInputValues_FileId",
                table: "ClipDynamicInputValues",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_ClipDynamicInputValues_InputFieldId",
                table: "ClipDynamicInputValues",
                column: "InputFieldId");

            migrationBuilder.CreateIndex(
                name: "IX_ClipDynamicInputValues_PlaylistElementId",
                table: "ClipDynamicInputValues",
                column: "PlaylistElementId");

            migrationBuilder.CreateIndex(
                name: "IX_ColorThemeEntries_ColorThemeId",
                table: "ColorThemeEntries",
                column: "ColorThemeId");

            migrationBuilder.CreateIndex(
                name: "IX_ColorThemes_DataGroupId",
                table: "ColorThemes",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_Datagroups_GroupAccountId",
                table: "Datagroups",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_Datagroups_ParentDataGroupId",
                table: "Datagroups",
                column: "ParentDataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_DataProviderConfigurations_DataProviderId",
                table: "DataProviderConfigurations",
                column: "DataProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_DataProviders_DataGroupId",
                table: "DataProviders",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_Directories_GroupAccountId",
                table: "Directories",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryBuildings_CityId",
                table: "DirectoryBuildings",
                column: "CityId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryCategories_ImageFileId",
                table: "DirectoryCategories",
                column: "ImageFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryClipCategoryFilters_DirectoryEntryId",
                table: "DirectoryClipCategoryFilters",
                column: "DirectoryEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryClips_DirectoryId",
                table: "DirectoryClips",
                column: "DirectoryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryClips_PlaylistElementId",
                table: "DirectoryClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryClips_TemplateId",
                table: "DirectoryClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryComponentConfigs_ComponentId",
                table: "DirectoryComponentConfigs",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryComponentConfigs_DirectoryBuildingId",
                table: "DirectoryComponentConfigs",
                column: "DirectoryBuildingId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryComponentConfigs_DirectoryId",
                table: "DirectoryComponentConfigs",
                column: "DirectoryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryComponentConfigs_DirectoryLocationId",
                table: "DirectoryComponentConfigs",
                column: "DirectoryLocationId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryComponentConfigs_DisplayTemplateId",
                table: "DirectoryComponentConfigs",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryComponentConfigs_ScheduleId",
                table: "DirectoryComponentConfigs",
                column: "ScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryDirections_ImageId",
                table: "DirectoryDirections",
                column: "ImageId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryDocks_DirectoryStatusId",
                table: "DirectoryDocks",
                column: "DirectoryStatusId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryEntries_DirectoryId",
                table: "DirectoryEntries",
                column: "DirectoryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryEntriesFontFamilies_FontFamilyId",
                table: "DirectoryEntriesFontFamilies",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryEntryCategories_DirectoryCategoryId",
                table: "DirectoryEntryCategories",
                column: "DirectoryCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryEntryCategories_DirectoryEntryId",
                table: "DirectoryEntryCategories",
                column: "DirectoryEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloorPointLinks_FloorPointId1",
                table: "DirectoryFloorPointLinks",
                column: "FloorPointId1");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloorPointLinks_FloorPointId2",
                table: "DirectoryFloorPointLinks",
                column: "FloorPointId2");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloorPoints_DirectoryFloorId",
                table: "DirectoryFloorPoints",
                column: "DirectoryFloorId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloors_DirectoryBuildingId",
                table: "DirectoryFloors",
                column: "DirectoryBuildingId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloors_FloorImageId",
                table: "DirectoryFloors",
                column: "FloorImageId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloors_FloorImageRotated180Id",
                table: "DirectoryFloors",
                column: "FloorImageRotated180Id");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloors_FloorImageRotated270Id",
                table: "DirectoryFloors",
                column: "FloorImageRotated270Id");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryFloors_FloorImageRotated90Id",
                table: "DirectoryFloors",
                column: "FloorImageRotated90Id");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryLocations_FloorPointId",
                table: "DirectoryLocations",
                column: "FloorPointId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryOffers_DirectoryPartnerId",
                table: "DirectoryOffers",
                column: "DirectoryPartnerId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryOffers_ImageFileId",
                table: "DirectoryOffers",
                column: "ImageFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_CityId",
                table: "DirectoryPartners",
                column: "CityId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_ContactEnFileId",
                table: "DirectoryPartners",
                column: "ContactEnFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_ContactFrFileId",
                table: "DirectoryPartners",
                column: "ContactFrFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_ImageEnFileId",
                table: "DirectoryPartners",
                column: "ImageEnFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_ImageFrFileId",
                table: "DirectoryPartners",
                column: "ImageFrFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_LogoEnFileId",
                table: "DirectoryPartners",
                column: "LogoEnFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryPartners_LogoFrFileId",
                table: "DirectoryPartners",
                column: "LogoFrFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRoomFloorPoints_DirectoryFloorPointsId",
                table: "DirectoryRoomFloorPoints",
                column: "DirectoryFloorPointsId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRoomFloorPoints_DirectoryRoomId",
                table: "DirectoryRoomFloorPoints",
                column: "DirectoryRoomId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRoomLocationDirection_DirectoryDirectionId",
                table: "DirectoryRoomLocationDirection",
                column: "DirectoryDirectionId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRoomLocationDirection_DirectoryLocationId",
                table: "DirectoryRoomLocationDirection",
                column: "DirectoryLocationId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRoomLocationDirection_DirectoryRoomId",
                table: "DirectoryRoomLocationDirection",
                column: "DirectoryRoomId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRooms_DirectoryBuildingId",
                table: "DirectoryRooms",
                column: "DirectoryBuildingId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRooms_DirectoryBuildingId1",
                table: "DirectoryRooms",
                column: "DirectoryBuildingId1");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryRooms_ImageFileId",
                table: "DirectoryRooms",
                column: "ImageFileId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryScheduleEntries_ResourceId",
                table: "DirectoryScheduleEntries",
                column: "ResourceId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryScheduleEntryCategories_DirectoryEntryId",
                table: "DirectoryScheduleEntryCategories",
                column: "DirectoryEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryScheduleEntrySubjects_DirectoryEntryId",
                table: "DirectoryScheduleEntrySubjects",
                column: "DirectoryEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryScheduleResourceTypes_DirectoryScheduleId",
                table: "DirectoryScheduleResourceTypes",
                column: "DirectoryScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectorySchedules_DirectoryId",
                table: "DirectorySchedules",
                column: "DirectoryId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryScheduleSubjectTypes_DirectoryScheduleId",
                table: "DirectoryScheduleSubjectTypes",
                column: "DirectoryScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryTenantRooms_DirectoryRoomId",
                table: "DirectoryTenantRooms",
                column: "DirectoryRoomId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryTenantRooms_DirectoryTenantId",
                table: "DirectoryTenantRooms",
                column: "DirectoryTenantId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryTenants_LogoEnId",
                table: "DirectoryTenants",
                column: "LogoEnId");

            migrationBuilder.CreateIndex(
                name: "IX_DirectoryTenants_LogoFrId",
                table: "DirectoryTenants",
                column: "LogoFrId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_CZLED_DisplayId",
                table: "DisplayConfig_CZLED",
                column: "DisplayId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_CZLEDCurrentValues_DisplayId",
                table: "DisplayConfig_CZLEDCurrentValues",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_LedNet_DisplayId",
                table: "DisplayConfig_LedNet",
                column: "DisplayId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_LedNetCurrentValues_DisplayId",
                table: "DisplayConfig_LedNetCurrentValues",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_TelesteCurrentValues_DisplayId",
                table: "DisplayConfig_TelesteCurrentValues",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_Watchdog_DisplayId",
                table: "DisplayConfig_Watchdog",
                column: "DisplayId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DisplayConfig_WatchdogCurrentValues_DisplayId",
                table: "DisplayConfig_WatchdogCurrentValues",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayPlaylistsZones_DisplayId",
                table: "DisplayPlaylistsZones",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayPlaylistsZones_PlaylistId",
                table: "DisplayPlaylistsZones",
                column: "PlaylistId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayPlaylistsZones_TemplateComponentId",
                table: "DisplayPlaylistsZones",
                column: "TemplateComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayScenarios_DataGroupId",
                table: "DisplayScenarios",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_DisplayScenarios_TemplateId",
                table: "DisplayScenarios",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityUpdates_UserId",
                table: "EntityUpdates",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_EntityUpdatesRelated_EntityUpdateId",
                table: "EntityUpdatesRelated",
                column: "EntityUpdateId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataClips_DataNafileId",
                table: "ExternalDataClips",
                column: "DataNafileId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataClips_LinkedFileId",
                table: "ExternalDataClips",
                column: "LinkedFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataClips_PlaylistElementId",
                table: "ExternalDataClips",
                column: "PlaylistElementId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataClips_TemplateId",
                table: "ExternalDataClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataComponentConfigs_ComponentId",
                table: "ExternalDataComponentConfigs",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataComponentConfigs_DisplayTemplateId",
                table: "ExternalDataComponentConfigs",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalDataComponentConfigs_LinkedFileId",
                table: "ExternalDataComponentConfigs",
                column: "LinkedFileId");

            migrationBuilder.CreateIndex(
                name: "IX_FacebookClips_PlaylistElementId",
                table: "FacebookClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FacebookClips_TemplateId",
                table: "FacebookClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_FileClips_FileId",
                table: "FileClips",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_FileClips_PlaylistElementId",
                table: "FileClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FileGroupsVersions_FileGroupId",
                table: "FileGroupsVersions",
                column: "FileGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_files_DataGroupId",
                table: "files",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_files_FileGroupId",
                table: "files",
                column: "FileGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_files_IuserId",
                table: "files",
                column: "IuserId");

            migrationBuilder.CreateIndex(
                name: "IX_FontFamilies_GroupAccountId",
                table: "FontFamilies",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_FontFamilyMembers_FontFamilyId",
                table: "FontFamilyMembers",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_FontFamilyMembers_FontFileId",
                table: "FontFamilyMembers",
                column: "FontFileId");

            migrationBuilder.CreateIndex(
                name: "IX_FontFamilyMembers_FontStretchId",
                table: "FontFamilyMembers",
                column: "FontStretchId");

            migrationBuilder.CreateIndex(
                name: "IX_FontFamilyMembers_FontStyleId",
                table: "FontFamilyMembers",
                column: "FontStyleId");

            migrationBuilder.CreateIndex(
                name: "IX_FontFamilyMembers_FontWeightId",
                table: "FontFamilyMembers",
                column: "FontWeightId");

            migrationBuilder.CreateIndex(
                name: "IX_GoogleClips_PlaylistElementId",
                table: "GoogleClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GroupAccountEntityUpdates_EntityUpdateId",
                table: "GroupAccountEntityUpdates",
                column: "EntityUpdateId");

            migrationBuilder.CreateIndex(
                name: "IX_GroupAccountEntityUpdates_GroupAccountId",
                table: "GroupAccountEntityUpdates",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_GroupAccounts_ParentGroupAccountId",
                table: "GroupAccounts",
                column: "ParentGroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_GroupObjectSpecialPermissions_GroupAccountId",
                table: "GroupObjectSpecialPermissions",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ImmoClipListingOptions_ImmoClipId",
                table: "ImmoClipListingOptions",
                column: "ImmoClipId");

            migrationBuilder.CreateIndex(
                name: "IX_ImmoClips_PlaylistElementId",
                table: "ImmoClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ImmoClips_TemplateId",
                table: "ImmoClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_InputSourceClips_PlaylistElementId",
                table: "InputSourceClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_iusers_GroupAccountId",
                table: "iusers",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_LandingPageParameters_LandingPageId",
                table: "LandingPageParameters",
                column: "LandingPageId");

            migrationBuilder.CreateIndex(
                name: "IX_LandingPages_UserId",
                table: "LandingPages",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_LicencesGroups_GroupAccountId",
                table: "LicencesGroups",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_LicencesGroupsPlayers_LicencesGroupId",
                table: "LicencesGroupsPlayers",
                column: "LicencesGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_LicencesGroupsPlayers_PlayerId",
                table: "LicencesGroupsPlayers",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_LicencesTypesPermissions_LicencesPermissionId",
                table: "LicencesTypesPermissions",
                column: "LicencesPermissionId");

            migrationBuilder.CreateIndex(
                name: "IX_LicencesTypesPermissions_LicencesTypeId",
                table: "LicencesTypesPermissions",
                column: "LicencesTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkClipRecurrenceOptions_RecurrenceOptionId",
                table: "LinkClipRecurrenceOptions",
                column: "RecurrenceOptionId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_LinkDisplayModelRecurrenceOptions_RecurrenceOptionId",
                table: "LinkDisplayModelRecurrenceOptions",
                column: "RecurrenceOptionId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_LinkedModels_Template1Id",
                table: "LinkedModels",
                column: "Template1Id");

            migrationBuilder.CreateIndex(
                name: "IX_LinkedModels_Template2Id",
                table: "LinkedModels",
                column: "Template2Id");

            migrationBuilder.CreateIndex(
                name: "IX_LinkGroupAccountLoginPartners_GroupAccountId",
                table: "LinkGroupAccountLoginPartners",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkImmoClipDataFilters_ImmoClipId",
                table: "LinkImmoClipDataFilters",
                column: "ImmoClipId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkImmoClipDataFilters_ImmoDataFilterId",
                table: "LinkImmoClipDataFilters",
                column: "ImmoDataFilterId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkIUserGroupAccounts_GroupAccountId",
                table: "LinkIUserGroupAccounts",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkIUserLoginProviders_IUserId",
                table: "LinkIUserLoginProviders",
                column: "IUserId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkIUserLoginProviders_LoginProviderId",
                table: "LinkIUserLoginProviders",
                column: "LoginProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkIuserRoles_RoleId",
                table: "LinkIuserRoles",
                column: "RoleId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkIuserWebPermissions_WebPermissionId",
                table: "LinkIuserWebPermissions",
                column: "WebPermissionId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkPartnerUserProducts_PlayerId",
                table: "LinkPartnerUserProducts",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkRealEstateComponentImmoDataFilters_ImmoDataFilterId",
                table: "LinkRealEstateComponentImmoDataFilters",
                column: "ImmoDataFilterId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkRealEstateComponentImmoDataFilters_RealEstateComponentId",
                table: "LinkRealEstateComponentImmoDataFilters",
                column: "RealEstateComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkRoleGroups_RoleId",
                table: "LinkRoleGroups",
                column: "RoleId");

            migrationBuilder.CreateIndex(
                name: "IX_LinkRoleWebPermissions_WebPermissionId",
                table: "LinkRoleWebPermissions",
                column: "WebPermissionId");

            migrationBuilder.CreateIndex(
                name: "IX_LiveStreamClips_PlaylistElementId",
                table: "LiveStreamClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_LoginProviders_GroupAccountId",
                table: "LoginProviders",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_Logs_ApplicationSessionId",
                table: "Logs",
                column: "ApplicationSessionId");

            migrationBuilder.CreateIndex(
                name: "IX_Logs_SubjectEntityTypeId",
                table: "Logs",
                column: "SubjectEntityTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_LogsEntityNames_EntityTypeId",
                table: "LogsEntityNames",
                column: "EntityTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageClipItems_MessageClipId",
                table: "MessageClipItems",
                column: "MessageClipId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageClipItems_MessageItemId",
                table: "MessageClipItems",
                column: "MessageItemId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageClips_MessageCollectionId",
                table: "MessageClips",
                column: "MessageCollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageClips_PlaylistElementId",
                table: "MessageClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_MessageClips_TemplateId",
                table: "MessageClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageCollection_AccountGroupId",
                table: "MessageCollection",
                column: "AccountGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageCollection_TemplateId",
                table: "MessageCollection",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageItem_MessageCollectionId",
                table: "MessageItem",
                column: "MessageCollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageItemFontFamilies_FontFamilyId",
                table: "MessageItemFontFamilies",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageItemInputValues_FileId",
                table: "MessageItemInputValues",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageItemInputValues_InputFieldId",
                table: "MessageItemInputValues",
                column: "InputFieldId");

            migrationBuilder.CreateIndex(
                name: "IX_MessageItemInputValues_MessageItemId",
                table: "MessageItemInputValues",
                column: "MessageItemId");

            migrationBuilder.CreateIndex(
                name: "IX_meteo_city_ProvinceId",
                table: "meteo_city",
                column: "ProvinceId");

            migrationBuilder.CreateIndex(
                name: "IX_meteo_province_CountryId",
                table: "meteo_province",
                column: "CountryId");

            migrationBuilder.CreateIndex(
                name: "IX_MeteoClips_PlaylistElementId",
                table: "MeteoClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_MeteoClips_TemplateId",
                table: "MeteoClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelColorThemes_ColorThemeId",
                table: "ModelColorThemes",
                column: "ColorThemeId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelComponents_TemplateId",
                table: "ModelComponents",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelDatasourceLink_DataSourceId",
                table: "ModelDatasourceLink",
                column: "DataSourceId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelDatasourceLink_TemplateId",
                table: "ModelDatasourceLink",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelDatasources_GroupAccountId",
                table: "ModelDatasources",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelDatasources_SourceFileId",
                table: "ModelDatasources",
                column: "SourceFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelFiles_FileId",
                table: "ModelFiles",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelFiles_ModelId",
                table: "ModelFiles",
                column: "ModelId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelInputFields_TemplateId",
                table: "ModelInputFields",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelInputFields_WebPermissionId",
                table: "ModelInputFields",
                column: "WebPermissionId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelInputFieldSelectValues_TemplateInputFieldId",
                table: "ModelInputFieldSelectValues",
                column: "TemplateInputFieldId");

            migrationBuilder.CreateIndex(
                name: "IX_Models_DataGroupId",
                table: "Models",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_ModelsFontFamilies_FontFamilyId",
                table: "ModelsFontFamilies",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_MotionDetectionComponentConfigs_ComponentId",
                table: "MotionDetectionComponentConfigs",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_MotionDetectionComponentConfigs_DisplayTemplateId",
                table: "MotionDetectionComponentConfigs",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_Office365Clips_FileId",
                table: "Office365Clips",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_Office365Clips_PlaylistElementId",
                table: "Office365Clips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OutlookCalendarClipResourceFilters_OutlookCalendarClipId",
                table: "OutlookCalendarClipResourceFilters",
                column: "OutlookCalendarClipId");

            migrationBuilder.CreateIndex(
                name: "IX_OutlookCalendarClips_PlaylistElementId",
                table: "OutlookCalendarClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OutlookCalendarClips_TemplateId",
                table: "OutlookCalendarClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingAlertsEmails_ParkingId",
                table: "ParkingAlertsEmails",
                column: "ParkingId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClips_DataNotAvailableFileId",
                table: "ParkingClips",
                column: "DataNotAvailableFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClips_ParkingId",
                table: "ParkingClips",
                column: "ParkingId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClips_PlaylistElementId",
                table: "ParkingClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClips_TemplateId",
                table: "ParkingClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClipsParkings_ParkingClipId",
                table: "ParkingClipsParkings",
                column: "ParkingClipId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClipsParkings_ParkingId",
                table: "ParkingClipsParkings",
                column: "ParkingId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingClipsStatusFilters_ParkingClipId",
                table: "ParkingClipsStatusFilters",
                column: "ParkingClipId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingEntries_ParkingId",
                table: "ParkingEntries",
                column: "ParkingId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingEntries_ParkingUserId",
                table: "ParkingEntries",
                column: "ParkingUserId");

            migrationBuilder.CreateIndex(
                name: "IX_Parkings_GroupAccountId",
                table: "Parkings",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingUsers_GroupAccountId",
                table: "ParkingUsers",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ParkingUsersParkings_ParkingId",
                table: "ParkingUsersParkings",
                column: "ParkingId");

            migrationBuilder.CreateIndex(
                name: "IX_PartnerForms_GroupAccountId",
                table: "PartnerForms",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_PartnerForms_PlayerId",
                table: "PartnerForms",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PartnerForms_SiteId",
                table: "PartnerForms",
                column: "SiteId");

            migrationBuilder.CreateIndex(
                name: "IX_PartnerForms_UserId",
                table: "PartnerForms",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_PendingEntityUpdates_UserId",
                table: "PendingEntityUpdates",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerActivationPins_IuserId",
                table: "PlayerActivationPins",
                column: "IuserId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerActivationPins_PlayerId",
                table: "PlayerActivationPins",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerActivationSerials_IuserId",
                table: "PlayerActivationSerials",
                column: "IuserId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerActivationSerials_PlayerId",
                table: "PlayerActivationSerials",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerCommandsResults_CommandId",
                table: "PlayerCommandsResults",
                column: "CommandId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplay_PlayerId",
                table: "PlayerDisplay",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplay_ScenarioId",
                table: "PlayerDisplay",
                column: "ScenarioId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModelColorThemes_ColorThemeId",
                table: "PlayerDisplayModelColorThemes",
                column: "ColorThemeId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModelDates_PlayerDisplayTemplateId",
                table: "PlayerDisplayModelDates",
                column: "PlayerDisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModelDynamicInputValues_FileId",
                table: "PlayerDisplayModelDynamicInputValues",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModelDynamicInputValues_InputFieldId",
                table: "PlayerDisplayModelDynamicInputValues",
                column: "InputFieldId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModelDynamicInputValues_PlayerDisplayTemplateId",
                table: "PlayerDisplayModelDynamicInputValues",
                column: "PlayerDisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModels_DisplayId",
                table: "PlayerDisplayModels",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModels_TemplateId",
                table: "PlayerDisplayModels",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayModelsFontFamilies_FontFamilyId",
                table: "PlayerDisplayModelsFontFamilies",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayOnOffSchedules_PlayerId",
                table: "PlayerDisplayOnOffSchedules",
                column: "PlayerId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayOnOffSchedules_ScheduleId",
                table: "PlayerDisplayOnOffSchedules",
                column: "ScheduleId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayPreviewLinks_PlayerDisplayId",
                table: "PlayerDisplayPreviewLinks",
                column: "PlayerDisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayScreenshots_PlayerDisplayId",
                table: "PlayerDisplayScreenshots",
                column: "PlayerDisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerDisplayScreenshots_PlayerId",
                table: "PlayerDisplayScreenshots",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerEntityUpdates_EntityUpdateId",
                table: "PlayerEntityUpdates",
                column: "EntityUpdateId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerEntityUpdates_PlayerId",
                table: "PlayerEntityUpdates",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_Playerhealth_PlayerId",
                table: "Playerhealth",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerLogs_PlayerId",
                table: "PlayerLogs",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerLogs_PlayerLogMessageMessageCode",
                table: "PlayerLogs",
                column: "PlayerLogMessageMessageCode");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerPasswords_PlayerId",
                table: "PlayerPasswords",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayersStatusMaintenances_LastUserId",
                table: "PlayersStatusMaintenances",
                column: "LastUserId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayersStatusMaintenances_PlayerId",
                table: "PlayersStatusMaintenances",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUpgradeSchedules_PlayerId",
                table: "PlayerUpgradeSchedules",
                column: "PlayerId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUpgradeSchedules_ScheduleId",
                table: "PlayerUpgradeSchedules",
                column: "ScheduleId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUrgentMessageConfigInputValues_FileId",
                table: "PlayerUrgentMessageConfigInputValues",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUrgentMessageConfigInputValues_InputValueFieldId",
                table: "PlayerUrgentMessageConfigInputValues",
                column: "InputValueFieldId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUrgentMessageConfigInputValues_PlayerUrgentMessageConfigId",
                table: "PlayerUrgentMessageConfigInputValues",
                column: "PlayerUrgentMessageConfigId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUrgentMessageConfigs_DisplayId",
                table: "PlayerUrgentMessageConfigs",
                column: "DisplayId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUrgentMessageConfigs_TemplateId",
                table: "PlayerUrgentMessageConfigs",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUrgentMessageConfigsFontFamilies_FontFamilyId",
                table: "PlayerUrgentMessageConfigsFontFamilies",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_PlayerUsageHistory_PlayerId",
                table: "PlayerUsageHistory",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistElementDates_PlaylistElementId",
                table: "PlaylistElementDates",
                column: "PlaylistElementId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistElementLanguages_PlaylistElementId",
                table: "PlaylistElementLanguages",
                column: "PlaylistElementId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistElements_DataProviderId",
                table: "PlaylistElements",
                column: "DataProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistElements_PlaylistId",
                table: "PlaylistElements",
                column: "PlaylistId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistElementsFontFamilies_FontFamilyId",
                table: "PlaylistElementsFontFamilies",
                column: "FontFamilyId");

            migrationBuilder.CreateIndex(
                name: "IX_Playlists_DataGroupId",
                table: "Playlists",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistSourceClips_PlaylistElementId",
                table: "PlaylistSourceClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistSourceClips_TargetPlaylistNavigationId",
                table: "PlaylistSourceClips",
                column: "TargetPlaylistNavigationId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistTags_PlaylistId",
                table: "PlaylistTags",
                column: "PlaylistId");

            migrationBuilder.CreateIndex(
                name: "IX_PlaylistTags_TagId",
                table: "PlaylistTags",
                column: "TagId");

            migrationBuilder.CreateIndex(
                name: "IX_products_SiteId",
                table: "products",
                column: "SiteId");

            migrationBuilder.CreateIndex(
                name: "IX_products_ThresholdsConfigurationId",
                table: "products",
                column: "ThresholdsConfigurationId");

            migrationBuilder.CreateIndex(
                name: "IX_RealEstateComponents_ComponentId",
                table: "RealEstateComponents",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_RealEstateComponents_DisplayTemplateId",
                table: "RealEstateComponents",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ReferenceClips_PlaylistElementId",
                table: "ReferenceClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ReferenceClips_TargetPlaylistElementId",
                table: "ReferenceClips",
                column: "TargetPlaylistElementId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportQueries_ReportId",
                table: "ReportQueries",
                column: "ReportId");

            migrationBuilder.CreateIndex(
                name: "IX_Reports_GroupAccountId",
                table: "Reports",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_roles_GroupAccountId",
                table: "roles",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleClipResourceFilters_DirectoryEntryId",
                table: "ScheduleClipResourceFilters",
                column: "DirectoryEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleClipResourceFilters_ScheduleClipId",
                table: "ScheduleClipResourceFilters",
                column: "ScheduleClipId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleClips_DirectoryLocationId",
                table: "ScheduleClips",
                column: "DirectoryLocationId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleClips_PlaylistElementId",
                table: "ScheduleClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleClips_ScheduleId",
                table: "ScheduleClips",
                column: "ScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleClips_TemplateId",
                table: "ScheduleClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleEntries_OriginalScheduleEntryId",
                table: "ScheduleEntries",
                column: "OriginalScheduleEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleEntries_ScheduleId",
                table: "ScheduleEntries",
                column: "ScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_ScheduleEntriesOccurrencesStatus_ScheduleEntryId",
                table: "ScheduleEntriesOccurrencesStatus",
                column: "ScheduleEntryId");

            migrationBuilder.CreateIndex(
                name: "IX_Schedules_GroupAccountId",
                table: "Schedules",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_SignalConnections_PlayerId",
                table: "SignalConnections",
                column: "PlayerId");

            migrationBuilder.CreateIndex(
                name: "IX_Sites_GroupAccountId",
                table: "Sites",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_Tags_GroupAccountId",
                table: "Tags",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Player_biAccountGroupName_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Player",
                column: "biAccountGroupName_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Player_biPlayerName_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Player",
                column: "biPlayerName_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Player_biPlayerReference_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Player",
                column: "biPlayerReference_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Player_TiPeriodicity",
                table: "TBL_STATISTICS_DATA_Player",
                column: "TiPeriodicity");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Playlist_Clip_Player_biAccountGroupName_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Playlist_Clip_Player",
                column: "biAccountGroupName_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Playlist_Clip_Player_biClipName_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Playlist_Clip_Player",
                column: "biClipName_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Playlist_Clip_Player_biPlayerName_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Playlist_Clip_Player",
                column: "biPlayerName_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Playlist_Clip_Player_biPlaylistName_nvarchar_256",
                table: "TBL_STATISTICS_DATA_Playlist_Clip_Player",
                column: "biPlaylistName_nvarchar_256");

            migrationBuilder.CreateIndex(
                name: "IX_TBL_STATISTICS_DATA_Playlist_Clip_Player_TiPeriodicity",
                table: "TBL_STATISTICS_DATA_Playlist_Clip_Player",
                column: "TiPeriodicity");

            migrationBuilder.CreateIndex(
                name: "IX_TemplateClips_PlaylistElementId",
                table: "TemplateClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TemplateClips_TemplateId",
                table: "TemplateClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_TextToSpeechComponentConfigs_ComponentId",
                table: "TextToSpeechComponentConfigs",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_TextToSpeechComponentConfigs_DataProviderId",
                table: "TextToSpeechComponentConfigs",
                column: "DataProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_TextToSpeechComponentConfigs_DisplayTemplateId",
                table: "TextToSpeechComponentConfigs",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_TextToSpeechComponentConfigs_LexiconFileId",
                table: "TextToSpeechComponentConfigs",
                column: "LexiconFileId");

            migrationBuilder.CreateIndex(
                name: "IX_ThresholdsConfigurations_GroupAccountId",
                table: "ThresholdsConfigurations",
                column: "GroupAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_ThresholdsConfigurationThresholds_ThresholdsConfigurationId",
                table: "ThresholdsConfigurationThresholds",
                column: "ThresholdsConfigurationId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportClipRouteFilters_TransportClipId",
                table: "TransportClipRouteFilters",
                column: "TransportClipId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportClips_PlaylistElementId",
                table: "TransportClips",
                column: "PlaylistElementId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TransportClips_TemplateId",
                table: "TransportClips",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportClipStopFilters_TransportClipId",
                table: "TransportClipStopFilters",
                column: "TransportClipId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportComponentConfigs_ComponentId",
                table: "TransportComponentConfigs",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportComponentConfigs_DataProviderId",
                table: "TransportComponentConfigs",
                column: "DataProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportComponentConfigs_DisplayTemplateId",
                table: "TransportComponentConfigs",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportComponentRouteFilter_TransportComponentId",
                table: "TransportComponentRouteFilter",
                column: "TransportComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportComponentStopFilter_TransportComponentId",
                table: "TransportComponentStopFilter",
                column: "TransportComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageCollectionDataProviders_DataProviderId",
                table: "TransportMessageCollectionDataProviders",
                column: "DataProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageCollectionDisplayGroupCollections_TransportMessageDisplayGroupCollectionId",
                table: "TransportMessageCollectionDisplayGroupCollections",
                column: "TransportMessageDisplayGroupCollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageCollectionLibraries_TransportMessageCollectionLibraryId",
                table: "TransportMessageCollectionLibraries",
                column: "TransportMessageCollectionLibraryId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageCollectionPreviewModels_ModelId",
                table: "TransportMessageCollectionPreviewModels",
                column: "ModelId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageCollections_AccountGroupId",
                table: "TransportMessageCollections",
                column: "AccountGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageCollections_DataGroupId",
                table: "TransportMessageCollections",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageDisplayGroupCollectionDataProviders_DataProviderId",
                table: "TransportMessageDisplayGroupCollectionDataProviders",
                column: "DataProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageDisplayGroupCollections_DataGroupId",
                table: "TransportMessageDisplayGroupCollections",
                column: "DataGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageDisplayGroups_TransportMessageDisplayGroupCollectionId",
                table: "TransportMessageDisplayGroups",
                column: "TransportMessageDisplayGroupCollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageDisplayGroupTargets_TransportMessageDisplayGroupId",
                table: "TransportMessageDisplayGroupTargets",
                column: "TransportMessageDisplayGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageItemContents_FileId",
                table: "TransportMessageItemContents",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageItemContents_TransportMessageItemId",
                table: "TransportMessageItemContents",
                column: "TransportMessageItemId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageItemDates_TransportMessageItemId",
                table: "TransportMessageItemDates",
                column: "TransportMessageItemId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageItems_TransportMessageCollectionId",
                table: "TransportMessageItems",
                column: "TransportMessageCollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_TransportMessageItemTargets_TransportMessageItemId",
                table: "TransportMessageItemTargets",
                column: "TransportMessageItemId");

            migrationBuilder.CreateIndex(
                name: "IX_TwoFactorRememberMeTokens_UserId",
                table: "TwoFactorRememberMeTokens",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_UserLandingSettings_IuserId",
                table: "UserLandingSettings",
                column: "IuserId");

            migrationBuilder.CreateIndex(
                name: "IX_UserObjectSpecialPermissions_IuserId",
                table: "UserObjectSpecialPermissions",
                column: "IuserId");

            migrationBuilder.CreateIndex(
                name: "IX_WebComponentConfigs_ComponentId",
                table: "WebComponentConfigs",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_WebComponentConfigs_DefaultFileId",
                table: "WebComponentConfigs",
                column: "DefaultFileId");

            migrationBuilder.CreateIndex(
                name: "IX_WebComponentConfigs_DisplayTemplateId",
                table: "WebComponentConfigs",
                column: "DisplayTemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_WebPageClips_PlaylistElementId",
                table: "WebPageClips",
                column: "PlaylistElementId",
                unique: true);
        }
    }
}
