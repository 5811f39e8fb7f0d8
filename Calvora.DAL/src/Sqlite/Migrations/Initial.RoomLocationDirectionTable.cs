/*
 * Creates the SQLite table that records, for a room and a location, which direction applies, as
 * part of the initial migration's Up step. Each row holds three required integer references plus
 * an autoincrement key. A unique pair and three foreign keys decide which rows can coexist and
 * what happens when a referenced row is deleted.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Calvora.DAL.Sqlite.Migrations
{
    using global::Microsoft.EntityFrameworkCore.Migrations;

    /// <inheritdoc />
    public partial class Initial : Migration
    {
        #region Protected Methods

        /// <summary>
        /// Creates tables of this migration; called from <see cref="Up"/>.
        /// </summary>
        private void CreateRoomLocationDirectionTable(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DirectoryRoomLocationDirection",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DirectoryRoomId = table.Column<int>(type: "INTEGER", nullable: false),
                    DirectoryLocationId = table.Column<int>(type: "INTEGER", nullable: false),
                    DirectoryDirectionId = table.Column<int>(type: "INTEGER", nullable: false),
                },
                constraints: table =>
                    {
                        table.PrimaryKey(
                            "PK_DirectoryRoomLocationDirection",
                            x => x.Id);
                        // Room and location together must be unique, while direction is left out
                        // of the key, so each room has at most one direction per location. For
                        // example, a second row for room 5 at location 2 is rejected even if its
                        // direction differs.
                        table.UniqueConstraint(
                            "AK_DirectoryRoomLocationDirection",
                            x => new
                            {
                                x.DirectoryRoomId, x.DirectoryLocationId,
                            });
                        // Restrict makes deleting a location fail while any row still points to
                        // it, rather than removing those rows.
                        table.ForeignKey(
                            name: "FK_DirectoryRoomLocationDirection_BuildingLocations",
                            column: x => x.DirectoryLocationId,
                            principalTable: "DirectoryLocations",
                            principalColumn: "Id",
                            onDelete: ReferentialAction.Restrict);
                        // Directions are guarded the same way: a direction still in use cannot be
                        // deleted.
                        table.ForeignKey(
                            name: "FK_DirectoryRoomLocationDirection_DirectoryDirections",
                            column: x => x.DirectoryDirectionId,
                            principalTable: "DirectoryDirections",
                            principalColumn: "Id",
                            onDelete: ReferentialAction.Restrict);
                        // Cascade differs from the other two keys: deleting a room silently
                        // removes all of its location-direction rows.
                        table.ForeignKey(
                            name: "FK_DirectoryRoomLocationDirection_DirectoryRooms",
                            column: x => x.DirectoryRoomId,
                            principalTable: "DirectoryRooms",
                            principalColumn: "Id",
                            onDelete: ReferentialAction.Cascade);
                    });
        }

        #endregion Protected Methods
    }
}
