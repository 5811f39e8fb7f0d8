/*
 * Creates four tables that link or filter existing rows, as one part of the Initial migration. Two
 * tables, the font link and the status filter, use a composite primary key on their two columns.
 * The other two use an autoincrement Id plus a unique constraint on their pair of foreign keys.
 * Every foreign key cascades on delete except the one to FontFamilies, which restricts.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <summary>
        /// Creates tables of this migration; called from <see cref="Up"/>.
        /// </summary>
        private void CreateFilterAndFloorPointLinkTables(MigrationBuilder migrationBuilder)
        {
            // Links urgent message configs to font families. The composite key lets each config
            // and font pair appear at most once.
            migrationBuilder.CreateTable(
                name: "PlayerUrgentMessageConfigsFontFamilies",
                columns: table => new
                {
                    PlayerUrgentMessageConfigId = table.Column<int>(type: "INTEGER", nullable: false),
                    FontFamilyId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerUrgentMessageConfigsFontFamilies", x => new { x.PlayerUrgentMessageConfigId, x.FontFamilyId });
                    // Restrict means a font family that is still linked to any config cannot be
                    // deleted; the link row blocks the delete instead of being removed.
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigsFontFamilies_FontFamilies",
                        column: x => x.FontFamilyId,
                        principalTable: "FontFamilies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade means deleting a config also deletes its font link rows, so config
                    // deletes never fail because of this table.
                    table.ForeignKey(
                        name: "FK_PlayerUrgentMessageConfigsFontFamilies_PlayerUrgentMessageConfigs",
                        column: x => x.PlayerUrgentMessageConfigId,
                        principalTable: "PlayerUrgentMessageConfigs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds a set of text status values per settings row, each up to 30 characters. The
            // column is not nullable, so an empty string is the smallest value it can store.
            migrationBuilder.CreateTable(
                name: "ExternalDataClipParkingSettingsStatusFilters",
                columns: table => new
                {
                    ExternalDataClipParkingSettingsId = table.Column<int>(type: "INTEGER", nullable: false),
                    Status = table.Column<string>(type: "TEXT", maxLength: 30, nullable: false)
                },
                constraints: table =>
                {
                    // Keying on both columns lets a settings row hold several distinct statuses.
                    // Adding the same status twice for the same settings row violates the key.
                    table.PrimaryKey("PK_ExternalDataClipParkingSettingsStatusFilters", x => new { x.ExternalDataClipParkingSettingsId, x.Status });
                    // The principal column is ExternalDataClipId, not Id, so the parent settings
                    // table is matched by that column. Deleting a settings row removes all of its
                    // status filters.
                    table.ForeignKey(
                        name: "FK_ExternalDataClipParkingSettings_ExternalDataClipParkingSettingsStatusFilters",
                        column: x => x.ExternalDataClipParkingSettingsId,
                        principalTable: "ExternalDataClipParkingSettings",
                        principalColumn: "ExternalDataClipId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unlike the first two tables, this one uses an autoincrement surrogate Id as its
            // primary key.
            migrationBuilder.CreateTable(
                name: "DirectoryRoomFloorPoints",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DirectoryRoomId = table.Column<int>(type: "INTEGER", nullable: false),
                    DirectoryFloorPointsId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryRoomFloorPoints", x => x.Id);
                    // Because Id alone is the primary key, this constraint is what stops
                    // duplicates. Room 3 can link to floor points 7 and 8, but linking room 3 to
                    // floor point 7 a second time is rejected.
                    table.UniqueConstraint("AK_DirectoryRoomFloorPoints", x => new { x.DirectoryRoomId, x.DirectoryFloorPointsId });
                    // Deleting either a floor point or a room removes the link rows that refer to
                    // it.
                    table.ForeignKey(
                        name: "FK_DirectoryRoomFloorPoints_DirectoryFloorPoints",
                        column: x => x.DirectoryFloorPointsId,
                        principalTable: "DirectoryFloorPoints",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryRoomFloorPoints_DirectoryRooms",
                        column: x => x.DirectoryRoomId,
                        principalTable: "DirectoryRooms",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Has the same shape as DirectoryRoomFloorPoints: a surrogate Id plus a unique pair of
            // foreign keys.
            migrationBuilder.CreateTable(
                name: "LinkRealEstateComponentImmoDataFilters",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RealEstateComponentId = table.Column<int>(type: "INTEGER", nullable: false),
                    ImmoDataFilterId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LinkRealEstateComponentImmoDataFilters", x => x.Id);
                    // Each component can reference a given filter at most once, even though every
                    // row has its own Id.
                    table.UniqueConstraint("AK_LinkRealEstateComponentImmoDataFilters", x => new { x.RealEstateComponentId, x.ImmoDataFilterId });
                    // Both foreign keys cascade, so deleting either a filter or a component
                    // removes the matching link rows.
                    table.ForeignKey(
                        name: "FK_LinkRealEstateComponentImmoDataFilters_ImmoDataFilters",
                        column: x => x.ImmoDataFilterId,
                        principalTable: "ImmoDataFilters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkRealEstateComponentImmoDataFilters_RealEstateComponents",
                        column: x => x.RealEstateComponentId,
                        principalTable: "RealEstateComponents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
