#nullable disable

using System;
using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <inheritdoc />
#if OTHER_VARIANT // repeats the attributes on this class in Initial.Attributes.cs; one copy is built
    [DbContext(typeof(SyneRioDataContextSqlite))]
    [Migration("20250925234930_Initial")]
#endif
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        private static void CreatePhotos(MigrationBuilder migrationBuilder)
        {
            // SQLite does not enforce these maxLength values, so over-long text is stored as
            // given.
            migrationBuilder.CreateTable(
                name: "photos",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false),
                    NO_INSCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                    SEQ = table.Column<int>(type: "INTEGER", nullable: false),
                    CODE_DESCRIPTION_PHOTO = table.Column<string>(type: "TEXT", unicode: false, maxLength: 50, nullable: true),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIFICATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    DESCRIPTION_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: true),
                    NO_VERSION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    NOM_FICHIER_PHOTO = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    PHOTO_URL = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true),
                    SUB_FOLDER = table.Column<string>(type: "TEXT", unicode: false, maxLength: 255, nullable: true)
                },
                constraints: table =>
                {
                    // The key is the listing number plus SEQ, so SEQ only has to be unique within
                    // one listing; two listings can each have a photo 1.
                    table.PrimaryKey("PK_photos", x => new { x.NO_INSCRIPTION, x.SEQ });
                    // Id is not the key, so this alternate key keeps it unique and lets other
                    // tables reference a photo by Id alone.
                    table.UniqueConstraint("AK_photos_Id", x => x.Id);
                    // Deleting a listing removes its photo rows outright.
                    table.ForeignKey(
                        name: "FK_photos_inscriptions_NO_INSCRIPTION",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });
        }

#if OTHER_VARIANT // a repeat of this drop in Initial.cs's Down; one copy is built
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every photo row, and running Up again does not bring
            // them back.
            migrationBuilder.DropTable(
                name: "photos");
        }
#endif
    }
}
