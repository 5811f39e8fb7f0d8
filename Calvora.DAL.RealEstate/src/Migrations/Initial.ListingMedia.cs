using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.RealEstate.Migrations
{
#if OTHER_VARIANT // repeats the attributes on this class in Initial.Attributes.cs; one copy is built
    [DbContext(typeof(SyneRioDataContext))]
    [Migration("20190315132535_Initial")]
#endif
    public partial class Initial : Migration
    {
        public Initial()
        {
        }

        private static void CreateListingMedia(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ListingMedia",
                columns: table => new
                {
                    NO_INSCRIPTION = table.Column<long>(type: "bigint", nullable: false),
                    SEQ = table.Column<short>(type: "smallint", nullable: false),
                    Id = table.Column<string>(type: "varchar(100)", unicode: false, maxLength: 100, nullable: true),
                    AttachmentId = table.Column<string>(type: "varchar(100)", unicode: false, maxLength: 100, nullable: true),
                    DESIGN_PLAN = table.Column<string>(type: "nvarchar(100)", nullable: true),
                    GEN_PLAN = table.Column<string>(type: "nvarchar(100)", nullable: true),
                    TEC_PLAN = table.Column<string>(type: "nvarchar(100)", nullable: true)
                },
                constraints: table =>
                {
                    // One row per listing and sequence, and smallint caps SEQ at 32767.
                    table.PrimaryKey("PK_ListingMedia", x => new { x.NO_INSCRIPTION, x.SEQ });
                    // SQL Server lets a unique constraint hold only one NULL, so at most one row
                    // may have no Id.
                    table.UniqueConstraint("AK_ListingMedia_Id", x => x.Id);
                    // Deleting a listing in inscriptions deletes its media rows, and that table
                    // with NO_INSCRIPTION must exist before this runs.
                    table.ForeignKey(
                        name: "FK_ListingMedia_Inscriptions",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });
        }

#if OTHER_VARIANT // a repeat of this drop in Initial.cs's Down; one copy is built
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes the table, its keys and constraints, and every stored media row.
            migrationBuilder.DropTable(name: "ListingMedia");
        }
#endif
    }
}
