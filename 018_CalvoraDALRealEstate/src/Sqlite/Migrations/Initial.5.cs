#nullable disable

using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(SyneRioDataContextSqlite))]
    [Migration("20250925234930_Initial")]
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite does not enforce these maxLength values, so over-long text is stored as
            // given.
            migrationBuilder.CreateTable(
                name: "photos",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    NO_INSCRIPTION = table.Column<string>(type: "TEXT", maxLength: 5, nullable: false),
                    SEQ = table.Column<long>(type: "INTEGER", nullable: false),
                    FILE_NAME = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    FILE_FORMAT = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    FILE_SIZE = table.Column<long>(type: "INTEGER", nullable: false),
                    FILE_URL = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    CREATED_BY = table.Column<string>(type: "TEXT", nullable: false),
                    DATE_CREATED = table.Column<long>(type: "INTEGER", nullable: false),
                    MODIFIED_BY = table.Column<string>(type: "TEXT", nullable: true),
                    DATE_MODIFIED = table.Column<long>(type: "INTEGER", nullable: true),
                    DELETED_BY = table.Column<string>(type: "TEXT", nullable: true),
                    DATE_DELETED = table.Column<long>(type: "INTEGER", nullable: true),
                    DELETED = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the listing number plus SEQ, so SEQ only has to be unique within
                    // one listing; two listings can each have a photo 1.
                    table.PrimaryKey("PK_photos", x => new { x.NO_INSCRIPTION, x.SEQ });
                    // Id is not the key, so this alternate key keeps it unique and lets other
                    // tables reference a photo by Id alone.
                    table.UniqueConstraint("AK_photos_Id", x => x.Id);
                    // Deleting a listing removes its photo rows outright, whatever their DELETED
                    // flag says.
                    table.ForeignKey(
                        name: "FK_photos_inscriptions_NO_INSCRIPTION",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every photo row, and running Up again does not bring
            // them back.
            migrationBuilder.DropTable(
                name: "photos");
        }
    }
}
