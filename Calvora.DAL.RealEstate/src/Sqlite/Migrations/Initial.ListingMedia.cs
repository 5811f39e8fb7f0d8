/*
 * Creates the ListingMedia table in the SQLite schema, holding media rows for each inscription
 * under a composite key. The static helper only adds operations to the builder it is given.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        private static void CreateListingMedia(MigrationBuilder migrationBuilder)
        {
            // MediaType is stored as a byte in an INTEGER column; Url is the only nullable column.
            migrationBuilder.CreateTable(
                name: "ListingMedia",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    NO_INSCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                    SEQ = table.Column<int>(type: "INTEGER", nullable: false),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: false),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: false),
                    MediaType = table.Column<byte>(type: "INTEGER", nullable: false),
                    Url = table.Column<string>(type: "TEXT", unicode: false, maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    // SEQ numbers media within one inscription, so (A, 1) and (B, 1) can both
                    // exist but (A, 1) only once.
                    table.PrimaryKey("PK_ListingMedia", x => new { x.NO_INSCRIPTION, x.SEQ });
                    // Id is not the key but must stay unique, so a row can still be referenced by
                    // Id alone.
                    table.UniqueConstraint("AK_ListingMedia_Id", x => x.Id);
                    // Deleting an inscription removes all its media rows.
                    table.ForeignKey(
                        name: "FK_ListingMedia_Inscriptions",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
