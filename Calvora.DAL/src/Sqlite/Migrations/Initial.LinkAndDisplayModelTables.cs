using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <summary>
        /// Creates tables of this migration; called from <see cref="Up"/>.
        /// </summary>
        private void CreateLinkAndDisplayModelTables(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "LinkImmoClipDataFilters",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ImmoClipId = table.Column<int>(type: "INTEGER", nullable: false),
                    ImmoDataFilterId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // SQLite AUTOINCREMENT keeps ids of deleted links from being handed out again.
                    table.PrimaryKey("PK_LinkImmoClipDataFilters", x => x.Id);
                    // The surrogate Id is the key, so this pair constraint is what stops the same
                    // clip and filter from being linked twice. A duplicate insert fails.
                    table.UniqueConstraint("AK_LinkImmoClipDataFilters", x => new { x.ImmoClipId, x.ImmoDataFilterId });
                    // Both sides cascade, so deleting either a clip or a data filter deletes its
                    // link rows.
                    table.ForeignKey(
                        name: "FK_LinkImmoClipDataFilters_ImmoClips",
                        column: x => x.ImmoClipId,
                        principalTable: "ImmoClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_LinkImmoClipDataFilters_ImmoDataFilters",
                        column: x => x.ImmoDataFilterId,
                        principalTable: "ImmoDataFilters",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DirectoryTenantRooms",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DirectoryTenantId = table.Column<int>(type: "INTEGER", nullable: false),
                    DirectoryRoomId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryTenantRooms", x => x.Id);
                    // A tenant can be linked to a given room only once. Inserting the same pair
                    // again fails.
                    table.UniqueConstraint("AK_DirectoryTenantRooms", x => new { x.DirectoryTenantId, x.DirectoryRoomId });
                    // Restrict means a room cannot be deleted while any tenant is still linked to
                    // it. Deleting a tenant removes its links through the cascade below.
                    table.ForeignKey(
                        name: "FK_DirectoryTenantRooms_DirectoryRooms",
                        column: x => x.DirectoryRoomId,
                        principalTable: "DirectoryRooms",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_DirectoryTenantRooms_DirectoryTenants",
                        column: x => x.DirectoryTenantId,
                        principalTable: "DirectoryTenants",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayModelColorThemes",
                columns: table => new
                {
                    PlayerDisplayModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    ColorThemeId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The pair itself is the key, with no surrogate Id, so each model and theme
                    // combination exists once. Removing a link means deleting by both columns.
                    table.PrimaryKey("PK_PlayerDisplayModelColorThemes", x => new { x.PlayerDisplayModelId, x.ColorThemeId });
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelColorThemes_ColorThemes",
                        column: x => x.ColorThemeId,
                        principalTable: "ColorThemes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelColorThemes_PlayerDisplayModels",
                        column: x => x.PlayerDisplayModelId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PlayerDisplayModelsFontFamilies",
                columns: table => new
                {
                    PlayerDisplayModelId = table.Column<int>(type: "INTEGER", nullable: false),
                    FontFamilyId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlayerDisplayModelsFontFamilies", x => new { x.PlayerDisplayModelId, x.FontFamilyId });
                    // Restrict means a font family stays undeletable while any display model uses
                    // it. Colour themes behave the other way: deleting a theme just removes its
                    // links.
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelsFontFamilies_FontFamilies",
                        column: x => x.FontFamilyId,
                        principalTable: "FontFamilies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_PlayerDisplayModelsFontFamilies_PlayerDisplayModels",
                        column: x => x.PlayerDisplayModelId,
                        principalTable: "PlayerDisplayModels",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }

#if OTHER_VARIANT // a repeat of these drops in Initial.cs's Down; one copy is built
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // None of these tables references another, so they can be dropped in any order.
            // Dropping them leaves the linked rows themselves in place.
            migrationBuilder.DropTable(
                name: "LinkImmoClipDataFilters");

            migrationBuilder.DropTable(
                name: "DirectoryTenantRooms");

            migrationBuilder.DropTable(
                name: "PlayerDisplayModelColorThemes");

            migrationBuilder.DropTable(
                name: "PlayerDisplayModelsFontFamilies");
        }
#endif
    }
}
