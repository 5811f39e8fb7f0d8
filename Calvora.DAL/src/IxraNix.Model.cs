/*
 * Builds the Entity Framework Core model for the IxraNix context once, when the model is first
 * needed and before any query or save runs. It covers several kinds of setup: relationships that
 * conventions cannot pair alone (several navigations between the same two types, or foreign keys
 * with unusual names), one-to-one extensions that reuse the parent's primary key, composite keys
 * for link tables, result types that are not stored as tables, and table and column names from the
 * schema. Calling Entity<T>() again for a type returns the builder for that same type, so settings
 * spread across groups add up. For example, DirectoryFloor gets its image links here and its
 * shared key further down. Composite keys here match the ids used by the entities' GetIdentifier.
 */
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{
    public partial class IxraNix
    {
        /// <summary>
        /// Maps the entities onto the tables of the schema: table names, composite keys, result
        /// types that have no table, and the relationships the conventions cannot work out alone.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Both navigations use the same DirectoryBuildingId column. DirectoryBuilding is
            // paired with the building's DirectoryRooms list. DirectoryEntryBuilding has no
            // collection on the other side, which is why WithMany() takes no argument.
            modelBuilder.Entity<DirectoryRoom>(entity =>
            {
                entity.HasOne(e => e.DirectoryBuilding).WithMany(e => e.DirectoryRooms).HasForeignKey(e => e.DirectoryBuildingId);
                entity.HasOne(e => e.DirectoryEntryBuilding).WithMany().HasForeignKey(e => e.DirectoryBuildingId);
            });
            modelBuilder.Entity<DirectoryDock>(entity =>
            {
                // The dock's Id is also its foreign key, so dock 7 is the extension of directory
                // entry 7, and an entry has at most one dock.
                entity.HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryDock).HasForeignKey<DirectoryDock>(e => e.Id);
                entity.HasOne(e => e.DirectoryStatus).WithMany(e => e.DirectoryDocks).HasForeignKey(e => e.DirectoryStatusId);
            });
            modelBuilder.Entity<DirectoryFloor>(entity =>
            {
                // A floor points at four images, one for each rotation. Each foreign key is paired
                // with its own inverse collection. Without these lines, EF Core could not tell
                // which of the four navigations matches which collection.
                entity.HasOne(e => e.FloorImage).WithMany(e => e.DirectoryFloors).HasForeignKey(e => e.FloorImageId);
                entity.HasOne(e => e.FloorImageRotated90).WithMany(e => e.DirectoryFloorsRotated90).HasForeignKey(e => e.FloorImageRotated90Id);
                entity.HasOne(e => e.FloorImageRotated180).WithMany(e => e.DirectoryFloorsRotated180).HasForeignKey(e => e.FloorImageRotated180Id);
                entity.HasOne(e => e.FloorImageRotated270).WithMany(e => e.DirectoryFloorsRotated270).HasForeignKey(e => e.FloorImageRotated270Id);
            });
            modelBuilder.Entity<DirectoryFloorPointLink>(entity =>
            {
                // A link joins two floor points. Each end has its own foreign key and its own
                // inverse list, so a point lists the links where it is the first end apart from
                // those where it is the second.
                entity.HasOne(e => e.FloorPointId1Navigation).WithMany(e => e.FloorPointLinksFloorPointId1Navigation).HasForeignKey(e => e.FloorPointId1);
                entity.HasOne(e => e.FloorPointId2Navigation).WithMany(e => e.FloorPointLinksFloorPointId2Navigation).HasForeignKey(e => e.FloorPointId2);
            });
            modelBuilder.Entity<DirectoryPartner>(entity =>
            {
                // Six file references: contact, image and logo, each in an En and an Fr version.
                // Each pair of navigation and collection is named explicitly, because all six
                // point at the same target type.
                entity.HasOne(e => e.ContactEnFile).WithMany(e => e.DirectoryPartnersContactEnFiles).HasForeignKey(e => e.ContactEnFileId);
                entity.HasOne(e => e.ContactFrFile).WithMany(e => e.DirectoryPartnersContactFrFiles).HasForeignKey(e => e.ContactFrFileId);
                entity.HasOne(e => e.ImageEnFile).WithMany(e => e.DirectoryPartnersImageEnFiles).HasForeignKey(e => e.ImageEnFileId);
                entity.HasOne(e => e.ImageFrFile).WithMany(e => e.DirectoryPartnersImageFrFiles).HasForeignKey(e => e.ImageFrFileId);
                entity.HasOne(e => e.LogoEnFile).WithMany(e => e.DirectoryPartnersLogoEnFiles).HasForeignKey(e => e.LogoEnFileId);
                entity.HasOne(e => e.LogoFrFile).WithMany(e => e.DirectoryPartnersLogoFrFiles).HasForeignKey(e => e.LogoFrFileId);
            });
            modelBuilder.Entity<DirectoryTenant>(entity =>
            {
                // Two logo references, En and Fr. They are paired explicitly for the same reason
                // as the partner's files.
                entity.HasOne(e => e.LogoEn).WithMany(e => e.DirectoryTenantsLogoEnFiles).HasForeignKey(e => e.LogoEnId);
                entity.HasOne(e => e.LogoFr).WithMany(e => e.DirectoryTenantsLogoFrFiles).HasForeignKey(e => e.LogoFrId);
            });
            modelBuilder.Entity<ExternalDataClip>(entity =>
            {
                // Two file references on an external data clip. Each goes to its own collection on
                // the file side.
                entity.HasOne(e => e.LinkedFile).WithMany(e => e.ExternalDataClips).HasForeignKey(e => e.LinkedFileId);
                entity.HasOne(e => e.DataNafile).WithMany(e => e.ExternalDataClipsDataNa).HasForeignKey(e => e.DataNafileId);
            });
            modelBuilder.Entity<LinkedModel>(entity =>
            {
                // A linked model joins two templates. Template1Id fills LinkedModelsModel1 and
                // Template2Id fills LinkedModelsModel2, so the two ends stay separate.
                entity.HasOne(e => e.Template1).WithMany(e => e.LinkedModelsModel1).HasForeignKey(e => e.Template1Id);
                entity.HasOne(e => e.Template2).WithMany(e => e.LinkedModelsModel2).HasForeignKey(e => e.Template2Id);
            });
            modelBuilder.Entity<ReferenceClip>(entity =>
            {
                // One-to-one on PlaylistElementId, so a playlist element owns at most one
                // reference clip. The target element, on the other hand, can be pointed at by many
                // reference clips through TargetPlaylistElementId.
                entity.HasOne(e => e.PlaylistElement).WithOne(e => e.ReferenceClip).HasForeignKey<ReferenceClip>(e => e.PlaylistElementId);
                entity.HasOne(e => e.TargetPlaylistElement).WithMany(e => e.ReferenceClips).HasForeignKey(e => e.TargetPlaylistElementId);
            });
            modelBuilder.Entity<TransportMessageCollectionLibrary>(entity =>
            {
                // The key is the pair of ids, so the same pairing can be stored only once. A row
                // pairing 5 with 9 appears in the Parents list reached through id 5 and in the
                // Children list reached through id 9.
                entity.HasKey(e => new { e.TransportMessageCollectionId, e.TransportMessageCollectionLibraryId });
                entity.HasOne(e => e.TransportMessageCollection).WithMany(e => e.TransportMessageCollectionLibrariesParents).HasForeignKey(e => e.TransportMessageCollectionId);
                entity.HasOne(e => e.TransportMessageCollectionLibraryNavigation).WithMany(e => e.TransportMessageCollectionLibrariesChildren).HasForeignKey(e => e.TransportMessageCollectionLibraryId);
            });

            // Entities that extend another one share its primary key.
            modelBuilder.Entity<DirectoryBuilding>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryBuilding).HasForeignKey<DirectoryBuilding>(e => e.Id);
            // Same pattern as DirectoryBuilding. The category's Id is both its primary key and the
            // foreign key to the DirectoryEntry it extends.
            modelBuilder.Entity<DirectoryCategory>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryCategory).HasForeignKey<DirectoryCategory>(e => e.Id);
            modelBuilder.Entity<DirectoryDirection>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryDirection).HasForeignKey<DirectoryDirection>(e => e.Id);
            modelBuilder.Entity<DirectoryFloor>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryFloor).HasForeignKey<DirectoryFloor>(e => e.Id);
            modelBuilder.Entity<DirectoryLocation>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryLocation).HasForeignKey<DirectoryLocation>(e => e.Id);
            modelBuilder.Entity<DirectoryOffer>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryOffer).HasForeignKey<DirectoryOffer>(e => e.Id);
            modelBuilder.Entity<DirectoryPartner>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryPartner).HasForeignKey<DirectoryPartner>(e => e.Id);
            modelBuilder.Entity<DirectoryRoom>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryRoom).HasForeignKey<DirectoryRoom>(e => e.Id);
            modelBuilder.Entity<DirectorySupplier>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectorySupplier).HasForeignKey<DirectorySupplier>(e => e.Id);
            modelBuilder.Entity<DirectoryTenant>().HasOne(e => e.DirectoryEntry).WithOne(e => e.DirectoryTenant).HasForeignKey<DirectoryTenant>(e => e.Id);
            // The two schedule extensions hang off Schedule and ScheduleEntry rather than
            // DirectoryEntry. Otherwise they follow the same shared-key rule.
            modelBuilder.Entity<DirectorySchedule>().HasOne(e => e.Schedule).WithOne(e => e.DirectorySchedule).HasForeignKey<DirectorySchedule>(e => e.Id);
            modelBuilder.Entity<DirectoryScheduleEntry>().HasOne(e => e.ScheduleEntry).WithOne(e => e.DirectoryScheduleEntry).HasForeignKey<DirectoryScheduleEntry>(e => e.Id);
            // The settings row reuses its ExternalDataClip's key. That key is stored in the column
            // ExternalDataClipId, set further down. The status filters refer to the settings
            // through this same value.
            modelBuilder.Entity<ExternalDataClipParkingSettings>().HasOne(e => e.ExternalDataClip).WithOne(e => e.ExternalDataClipParkingSettings).HasForeignKey<ExternalDataClipParkingSettings>(e => e.Id);
            modelBuilder.Entity<PlayerAlertUserPreferences>().HasOne(e => e.Iuser).WithOne(e => e.PlayerAlertUserPreferences).HasForeignKey<PlayerAlertUserPreferences>(e => e.Id);
            // Matches the RelatedEntity annotation on IwatchPlayerConfig.Player, which resolves
            // through nameof(Id). A config with Id 15 belongs to player 15.
            modelBuilder.Entity<IwatchPlayerConfig>().HasOne(e => e.Player).WithOne(e => e.IwatchPlayerConfig).HasForeignKey<IwatchPlayerConfig>(e => e.Id);
            modelBuilder.Entity<PlayerAdvanceDetails>().HasOne(e => e.Player).WithOne(e => e.PlayerAdvanceDetails).HasForeignKey<PlayerAdvanceDetails>(e => e.Id);
            // Display configurations are one-to-one with their display, keyed by the display's id.
            modelBuilder.Entity<PlayerDisplayBrightSignConfigurations>().HasOne(e => e.Display).WithOne(e => e.PlayerDisplayBrightSignConfigurations).HasForeignKey<PlayerDisplayBrightSignConfigurations>(e => e.Id);
            modelBuilder.Entity<PlayerDisplayDigitalViewEInkConfigurations>().HasOne(e => e.Display).WithOne(e => e.PlayerDisplayDigitalViewEInkConfigurations).HasForeignKey<PlayerDisplayDigitalViewEInkConfigurations>(e => e.Id);
            modelBuilder.Entity<TemplateCsvDataSourceSpecs>().HasOne(e => e.TemplateDatasource).WithOne(e => e.TemplateCsvDataSourceSpecs).HasForeignKey<TemplateCsvDataSourceSpecs>(e => e.Id);
            modelBuilder.Entity<TemplateExcelDataSourceSpecs>().HasOne(e => e.TemplateDatasource).WithOne(e => e.TemplateExcelDataSourceSpecs).HasForeignKey<TemplateExcelDataSourceSpecs>(e => e.Id);

            // Link entities are keyed by the ids they join, as their GetIdentifier gives.
            modelBuilder.Entity<DirectoryClipCategoryFilter>().HasKey(e => new { e.DirectoryClipId, e.DirectoryEntryId });
            // One row per entry and font family pair. This is the type behind
            // FontFamily.DirectoryEntriesFontFamilies.
            modelBuilder.Entity<DirectoryEntriesFontFamilies>().HasKey(e => new { e.DirectoryEntryId, e.FontFamilyId });
            modelBuilder.Entity<DirectoryScheduleEntryCategory>().HasKey(e => new { e.ScheduleEntryId, e.DirectoryEntryId });
            modelBuilder.Entity<DirectoryScheduleEntrySubject>().HasKey(e => new { e.ScheduleEntryId, e.DirectoryEntryId });
            modelBuilder.Entity<DirectoryScheduleResourceType>().HasKey(e => new { e.ScheduleId, e.ResourceType });
            modelBuilder.Entity<DirectoryScheduleSubjectType>().HasKey(e => new { e.ScheduleId, e.SubjectType });
            // Matches GetIdentifier on the status filter: settings 42 with status 3 form key (42,
            // 3), or "42_3". Storing a second filter for the same pair would break the key.
            modelBuilder.Entity<ExternalDataClipParkingSettingsStatusFilter>().HasKey(e => new { e.ExternalDataClipParkingSettingsId, e.Status });
            // The language code is part of the key, so an account group lists each language at
            // most once.
            modelBuilder.Entity<GroupAccountLanguage>().HasKey(e => new { e.GroupAccountId, e.LanguageCode });
            modelBuilder.Entity<LinkClipRecurrenceOption>().HasKey(e => new { e.PlaylistElementId, e.RecurrenceOptionId });
            modelBuilder.Entity<LinkDisplayModelRecurrenceOption>().HasKey(e => new { e.PlayerDisplayTemplateId, e.RecurrenceOptionId });
            // The order of properties in the anonymous type sets the order of the key's columns.
            // Here LoginPartner comes first.
            modelBuilder.Entity<LinkGroupAccountLoginPartner>().HasKey(e => new { e.LoginPartner, e.GroupAccountId });
            modelBuilder.Entity<LinkIUserGroupAccount>().HasKey(e => new { e.IuserId, e.GroupAccountId });
            modelBuilder.Entity<LinkIuserRole>().HasKey(e => new { e.IuserId, e.RoleId });
            modelBuilder.Entity<LinkIuserWebPermission>().HasKey(e => new { e.IuserId, e.WebPermissionId });
            // This link table is stored under LinkPartnerUserProducts, as set in the table names
            // below.
            modelBuilder.Entity<LinkPartnerUserPlayer>().HasKey(e => new { e.IuserId, e.PlayerId });
            modelBuilder.Entity<LinkRoleWebPermission>().HasKey(e => new { e.RoleId, e.WebPermissionId });
            modelBuilder.Entity<MessageItemFontFamilies>().HasKey(e => new { e.MessageItemId, e.FontFamilyId });
            modelBuilder.Entity<ParkingUserParking>().HasKey(e => new { e.ParkingUserId, e.ParkingId });
            // One row per schedule and player pair. The upgrade schedule below uses the same
            // shape.
            modelBuilder.Entity<PlayerDisplayOnOffSchedule>().HasKey(e => new { e.ScheduleId, e.PlayerId });
            modelBuilder.Entity<PlayerDisplayTemplateColorTheme>().HasKey(e => new { e.PlayerDisplayTemplateId, e.ColorThemeId });
            modelBuilder.Entity<PlayerDisplayTemplatesFontFamilies>().HasKey(e => new { e.PlayerDisplayTemplateId, e.FontFamilyId });
            modelBuilder.Entity<PlayerUpgradeSchedule>().HasKey(e => new { e.ScheduleId, e.PlayerId });
            modelBuilder.Entity<PlayerUrgentMessageConfigsFontFamilies>().HasKey(e => new { e.PlayerUrgentMessageConfigId, e.FontFamilyId });
            modelBuilder.Entity<PlaylistElementsFontFamilies>().HasKey(e => new { e.PlaylistElementId, e.FontFamilyId });
            modelBuilder.Entity<TemplateColorTheme>().HasKey(e => new { e.TemplateId, e.ColorThemeId });
            modelBuilder.Entity<TemplateLanguage>().HasKey(e => new { e.TemplateId, e.LanguageCode });
            modelBuilder.Entity<TemplatesFontFamilies>().HasKey(e => new { e.TemplateId, e.FontFamilyId });
            modelBuilder.Entity<TransportMessageCollectionDataProvider>().HasKey(e => new { e.TransportMessageCollectionId, e.DataProviderId });
            modelBuilder.Entity<TransportMessageCollectionDisplayGroupCollection>().HasKey(e => new { e.TransportMessageCollectionId, e.TransportMessageDisplayGroupCollectionId });
            modelBuilder.Entity<TransportMessageCollectionLanguage>().HasKey(e => new { e.TransportMessageCollectionId, e.LanguageCode });
            modelBuilder.Entity<TransportMessageCollectionPreviewTemplate>().HasKey(e => new { e.TransportMessageCollectionId, e.TemplateId });
            modelBuilder.Entity<TransportMessageDisplayGroupCollectionDataProvider>().HasKey(e => new { e.TransportMessageDisplayGroupCollectionId, e.DataProviderId });
            // Keyed by PlayerId alone, so the heartbeat table holds at most one row per player.
            modelBuilder.Entity<PlayerHeartbeat>().HasKey(e => e.PlayerId);
            // Keyed by MessageCode, so each code is stored once.
            modelBuilder.Entity<PlayerLogMessage>().HasKey(e => e.MessageCode);

            // Query results and views: read through SQL, never created as tables.
            modelBuilder.Entity<AccountGroupBreadcrumb>().HasNoKey().ToView(null);
            // HasNoKey makes these result types read-only shapes. EF Core does not track them, so
            // changes to their instances are never saved.
            modelBuilder.Entity<AccountGroupMapping>().HasNoKey().ToView(null);
            modelBuilder.Entity<BandwidthEstimate>().HasNoKey().ToView(null);
            modelBuilder.Entity<BandwidthUsageReport>().HasNoKey().ToView(null);
            modelBuilder.Entity<DataGroupParentAccountGroup>().HasNoKey().ToView(null);
            modelBuilder.Entity<GetGroupSitesWithPlayersResult>().HasNoKey().ToView(null);
            modelBuilder.Entity<GetTopLevelAccountGroups>().HasNoKey().ToView(null);
            modelBuilder.Entity<LicenseInfo>().HasNoKey().ToView(null);
            modelBuilder.Entity<ViewStatisticsDataPlaylistClipPlayer>().HasNoKey().ToView(null);
            // The full namespace is written out so that the type registered here is the one in
            // Calvora.DAL.Views.
            modelBuilder.Entity<Calvora.DAL.Views.StatisticsDataPlayer>().HasNoKey().ToView(null);
            // These have no HasNoKey, so EF Core looks for their key by convention and can track
            // them. ToView(null) still keeps them out of any table or view mapping.
            modelBuilder.Entity<AccountGroupCache>().ToView(null);
            modelBuilder.Entity<AccountGroupHierarchy>().ToView(null);
            modelBuilder.Entity<DataGroupHierarchy>().ToView(null);
            modelBuilder.Entity<GetClipsTitles>().ToView(null);
            modelBuilder.Entity<GetSitesUsingParking>().ToView(null);
            modelBuilder.Entity<ListOfLong>().ToView(null);
            modelBuilder.Entity<PlayerHierarchy>().ToView(null);

            // Tables whose names differ from the context property names.
            modelBuilder.Entity<DirectoryComponentConfig>().ToTable("DirectoryComponentConfigs");
            // The explicit name overrides the name the context would otherwise choose.
            modelBuilder.Entity<DirectoryRoomLocationDirection>().ToTable("DirectoryRoomLocationDirection");
            modelBuilder.Entity<DisplayConfigCzled>().ToTable("DisplayConfig_CZLED");
            modelBuilder.Entity<DisplayConfigCzledcurrentValues>().ToTable("DisplayConfig_CZLEDCurrentValues");
            modelBuilder.Entity<DisplayConfigLedNet>().ToTable("DisplayConfig_LedNet");
            modelBuilder.Entity<DisplayConfigLedNetcurrentValues>().ToTable("DisplayConfig_LedNetCurrentValues");
            modelBuilder.Entity<DisplayConfigTelestecurrentValues>().ToTable("DisplayConfig_TelesteCurrentValues");
            modelBuilder.Entity<DisplayConfigWatchdog>().ToTable("DisplayConfig_Watchdog");
            modelBuilder.Entity<DisplayConfigWatchdogCurrentValues>().ToTable("DisplayConfig_WatchdogCurrentValues");
            modelBuilder.Entity<EntityUpdateRelated>().ToTable("EntityUpdatesRelated");
            modelBuilder.Entity<FileGroupVersion>().ToTable("FileGroupsVersions");
            modelBuilder.Entity<GroupAccountEntityUpdate>().ToTable("GroupAccountEntityUpdates");
            // IwatchPlayerConfig's table, which shares its key with products as set above.
            modelBuilder.Entity<IwatchPlayerConfig>().ToTable("iwatch_player_config");
            modelBuilder.Entity<LicencesGroupPlayer>().ToTable("LicencesGroupsPlayers");
            // The entity name says Player while the table says Products. Players themselves map to
            // products further down.
            modelBuilder.Entity<LinkPartnerUserPlayer>().ToTable("LinkPartnerUserProducts");
            modelBuilder.Entity<MessageItemInputValue>().ToTable("MessageItemInputValues");
            // Weather entities live in the meteo tables.
            modelBuilder.Entity<WeatherClip>().ToTable("MeteoClips");
            modelBuilder.Entity<WeatherCity>().ToTable("meteo_city");
            modelBuilder.Entity<WeatherCountry>().ToTable("meteo_country");
            modelBuilder.Entity<WeatherProvince>().ToTable("meteo_province");
            // Template types map to the Model tables. Some of their TemplateId properties are also
            // renamed to the ModelId column below.
            modelBuilder.Entity<Template>().ToTable("Models");
            modelBuilder.Entity<TemplateColorTheme>().ToTable("ModelColorThemes");
            modelBuilder.Entity<TemplateComponent>().ToTable("ModelComponents");
            modelBuilder.Entity<TemplateCsvDataSourceSpecs>().ToTable("ModelCsvDataSourceSpecs");
            modelBuilder.Entity<TemplateDatasourceLink>().ToTable("ModelDatasourceLink");
            modelBuilder.Entity<TemplateDatasource>().ToTable("ModelDatasources");
            modelBuilder.Entity<TemplateExcelDataSourceSpecs>().ToTable("ModelExcelDataSourceSpecs");
            modelBuilder.Entity<TemplateFile>().ToTable("ModelFiles");
            modelBuilder.Entity<TemplateInputFieldSelectValue>().ToTable("ModelInputFieldSelectValues");
            modelBuilder.Entity<TemplateInputField>().ToTable("ModelInputFields");
            modelBuilder.Entity<TemplateLanguage>().ToTable("ModelLanguages");
            modelBuilder.Entity<TemplatesFontFamilies>().ToTable("ModelsFontFamilies");
            modelBuilder.Entity<ParkingAlertEmail>().ToTable("ParkingAlertsEmails");
            modelBuilder.Entity<ParkingUserParking>().ToTable("ParkingUsersParkings");
            modelBuilder.Entity<PlayerDisplayTemplateColorTheme>().ToTable("PlayerDisplayModelColorThemes");
            modelBuilder.Entity<PlayerDisplayTemplateDates>().ToTable("PlayerDisplayModelDates");
            modelBuilder.Entity<PlayerDisplayTemplateDynamicInputValue>().ToTable("PlayerDisplayModelDynamicInputValues");
            modelBuilder.Entity<PlayerDisplayTemplate>().ToTable("PlayerDisplayModels");
            modelBuilder.Entity<PlayerDisplayTemplatesFontFamilies>().ToTable("PlayerDisplayModelsFontFamilies");
            modelBuilder.Entity<PlayerStatusMaintenance>().ToTable("PlayersStatusMaintenances");
            modelBuilder.Entity<PlaylistElementLanguage>().ToTable("PlaylistElementLanguages");
            modelBuilder.Entity<PlayerAdvanceDetails>().ToTable("player_advance_details");
            modelBuilder.Entity<PlayerLogFile>().ToTable("player_log_files");
            modelBuilder.Entity<PlayerHeartbeat>().ToTable("players_heartbeat");
            // Player rows are stored in the products table.
            modelBuilder.Entity<Player>().ToTable("products");
            modelBuilder.Entity<PlaylistTag>().ToTable("PlaylistTags");
            modelBuilder.Entity<Tag>().ToTable("Tags");
            modelBuilder.Entity<TransportClipRouteFilter>().ToTable("TransportClipRouteFilters");
            modelBuilder.Entity<TransportComponentRouteFilter>().ToTable("TransportComponentRouteFilter");
            modelBuilder.Entity<TransportComponentStopFilter>().ToTable("TransportComponentStopFilter");
            modelBuilder.Entity<TransportMessageCollectionPreviewTemplate>().ToTable("TransportMessageCollectionPreviewModels");
            // The entity class carries a Table attribute with this same name. Fluent configuration
            // takes precedence over the attribute, so if the name ever changes, this line is the
            // one that counts.
            modelBuilder.Entity<ExternalDataClipParkingSettingsStatusFilter>().ToTable("ExternalDataClipParkingSettingsStatusFilters");
            modelBuilder.Entity<Role>().ToTable("roles");
            modelBuilder.Entity<Iuser>().ToTable("iusers");
            modelBuilder.Entity<File>().ToTable("files");

            // Columns named as in the schema.
            modelBuilder.Entity<ExternalDataClipParkingSettings>().Property(e => e.Id).HasColumnName("ExternalDataClipId");
            // Template properties are stored under the schema's Model column names.
            modelBuilder.Entity<PlayerDisplayTemplateColorTheme>().Property(e => e.PlayerDisplayTemplateId).HasColumnName("PlayerDisplayModelId");
            modelBuilder.Entity<PlayerDisplayTemplatesFontFamilies>().Property(e => e.PlayerDisplayTemplateId).HasColumnName("PlayerDisplayModelId");
            modelBuilder.Entity<TransportMessageCollectionPreviewTemplate>().Property(e => e.TemplateId).HasColumnName("ModelId");
            modelBuilder.Entity<TemplateFile>().Property(e => e.TemplateId).HasColumnName("ModelId");
            modelBuilder.Entity<TemplatesFontFamilies>().Property(e => e.TemplateId).HasColumnName("ModelId");
            // The foreign key DirectoryFloorPointsId is named explicitly so that it is paired with
            // the floor point's DirectoryRoomFloorPoints list.
            modelBuilder.Entity<DirectoryRoomFloorPoint>().HasOne(e => e.DirectoryFloorPoint).WithMany(e => e.DirectoryRoomFloorPoints).HasForeignKey(e => e.DirectoryFloorPointsId);
            // Stop filters have no navigation back to the component config, hence WithOne() with
            // no argument. They are joined on TransportComponentId.
            modelBuilder.Entity<TransportComponentConfig>().HasMany(e => e.TransportComponentStopsFilters).WithOne().HasForeignKey(e => e.TransportComponentId);
            // Route filters use the same TransportComponentId column but do keep a navigation back
            // to their config.
            modelBuilder.Entity<TransportComponentRouteFilter>().HasOne(e => e.TransportComponentConfig).WithMany(e => e.TransportComponentRouteFilters).HasForeignKey(e => e.TransportComponentId);

            // Statistics tables, with the column names of the schema.
            modelBuilder.Entity<TblStatisticsNormalizedValuesNvarchar256>(entity =>
            {
                entity.ToTable("TBL_STATISTICS_Normalized_Values_nvarchar_256");
                // The key property BiId is stored in the column biID.
                entity.HasKey(e => e.BiId);
                entity.Property(e => e.BiId).HasColumnName("biID");
            });
            modelBuilder.Entity<TblStatisticsPeriodicity>(entity =>
            {
                entity.ToTable("TBL_STATISTICS_Periodicities");
                // Periodicities are keyed by tiID. Both statistics data tables refer to this key
                // through TiPeriodicity.
                entity.HasKey(e => e.TiId);
                entity.Property(e => e.TiId).HasColumnName("tiID");
            });
            modelBuilder.Entity<TblStatisticsStatisticsGenerationLastIdsByTable>(entity =>
            {
                entity.ToTable("TBL_STATISTICS_Statistics_Generation_Last_Ids_By_Tables");
                entity.HasKey(e => e.TiId);
                entity.Property(e => e.TiId).HasColumnName("tiID");
            });
            modelBuilder.Entity<TblStatisticsDataPlayer>(entity =>
            {
                entity.ToTable("TBL_STATISTICS_DATA_Player");
                // An eight-part key: the start and end dates, the account group id and name, the
                // periodicity, and the player id, name and reference. A row is unique only for
                // that whole combination.
                entity.HasKey(e => new { e.DtStartDate, e.DtEndDate, e.IAccountGroupId, e.BiAccountGroupNameNvarchar256, e.TiPeriodicity, e.BiPlayerId, e.BiPlayerNameNvarchar256, e.BiPlayerReferenceNvarchar256 });
                // The three name columns are also the foreign keys configured below. The
                // statistics row stores the key, and the text is reached through the matching
                // navigation.
                entity.Property(e => e.BiAccountGroupNameNvarchar256).HasColumnName("biAccountGroupName_nvarchar_256");
                entity.Property(e => e.BiPlayerNameNvarchar256).HasColumnName("biPlayerName_nvarchar_256");
                entity.Property(e => e.BiPlayerReferenceNvarchar256).HasColumnName("biPlayerReference_nvarchar_256");
                // Each name column gets its own inverse collection on the other side, so that
                // account group, player name and player reference rows can be told apart.
                entity.HasOne(e => e.BiAccountGroupNameNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlayerBiAccountGroupNameNvarchar256Navigations).HasForeignKey(e => e.BiAccountGroupNameNvarchar256);
                entity.HasOne(e => e.BiPlayerNameNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlayerBiPlayerNameNvarchar256Navigations).HasForeignKey(e => e.BiPlayerNameNvarchar256);
                entity.HasOne(e => e.BiPlayerReferenceNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlayerBiPlayerReferenceNvarchar256Navigations).HasForeignKey(e => e.BiPlayerReferenceNvarchar256);
                entity.HasOne(e => e.TiPeriodicityNavigation).WithMany(e => e.TblStatisticsDataPlayers).HasForeignKey(e => e.TiPeriodicity);
            });
            modelBuilder.Entity<TblStatisticsDataPlaylistClipPlayer>(entity =>
            {
                entity.ToTable("TBL_STATISTICS_DATA_Playlist_Clip_Player");
                // A nine-part key that also includes the playlist and clip names. Each clip on
                // each playlist for each player and period is a separate row.
                entity.HasKey(e => new { e.DtStartDate, e.DtEndDate, e.IAccountGroupId, e.BiAccountGroupNameNvarchar256, e.TiPeriodicity, e.BiPlaylistNameNvarchar256, e.BiPlayerId, e.BiClipNameNvarchar256, e.BiPlayerNameNvarchar256 });
                entity.Property(e => e.BiAccountGroupNameNvarchar256).HasColumnName("biAccountGroupName_nvarchar_256");
                entity.Property(e => e.BiPlaylistNameNvarchar256).HasColumnName("biPlaylistName_nvarchar_256");
                entity.Property(e => e.BiClipNameNvarchar256).HasColumnName("biClipName_nvarchar_256");
                entity.Property(e => e.BiPlayerNameNvarchar256).HasColumnName("biPlayerName_nvarchar_256");
                // The property names differ from the stored columns: BiPlays reads sAddedValue and
                // BiClicks reads sSkipValue. Raw SQL against this table must use the column names.
                entity.Property(e => e.BiPlays).HasColumnName("sAddedValue");
                entity.Property(e => e.BiClicks).HasColumnName("sSkipValue");
                // Same pattern as the player statistics: each name column links to its row through
                // its own named collection.
                entity.HasOne(e => e.BiAccountGroupNameNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlaylistClipPlayerBiAccountGroupNameNvarchar256Navigations).HasForeignKey(e => e.BiAccountGroupNameNvarchar256);
                entity.HasOne(e => e.BiPlaylistNameNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlaylistClipPlayerBiPlaylistNameNvarchar256Navigations).HasForeignKey(e => e.BiPlaylistNameNvarchar256);
                entity.HasOne(e => e.BiClipNameNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlaylistClipPlayerBiClipNameNvarchar256Navigations).HasForeignKey(e => e.BiClipNameNvarchar256);
                entity.HasOne(e => e.BiPlayerNameNvarchar256Navigation).WithMany(e => e.TblStatisticsDataPlaylistClipPlayerBiPlayerNameNvarchar256Navigations).HasForeignKey(e => e.BiPlayerNameNvarchar256);
                // Periodicity links to TBL_STATISTICS_Periodicities through tiID, configured
                // above.
                entity.HasOne(e => e.TiPeriodicityNavigation).WithMany(e => e.TblStatisticsDataPlaylistClipPlayers).HasForeignKey(e => e.TiPeriodicity);
            });
        }
    }
}
