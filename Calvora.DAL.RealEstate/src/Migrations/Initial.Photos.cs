/*
 * Adds the photos table to the Initial migration. Rows are keyed by NO_INSCRIPTION plus SEQ, with
 * a separate identity Id. Each row must point at an inscriptions row and is removed along with it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.RealEstate.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Only queues the create-table operation on migrationBuilder; nothing reaches the database
        /// until the migration is applied.
        /// </summary>
        private static void CreatePhotos(MigrationBuilder migrationBuilder)
        {
            // The nchar columns are fixed-length, so shorter strings come back padded with spaces
            // (for example "AB" in NO_INSCRIPTION is stored as 10 characters).
            migrationBuilder.CreateTable(
                name: "photos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    NO_INSCRIPTION = table.Column<string>(type: "nchar(10)", nullable: false),
                    SEQ = table.Column<int>(type: "int", nullable: false),
                    TYPE_PHOTO = table.Column<byte>(type: "tinyint", nullable: false),
                    NOM = table.Column<string>(type: "nchar(255)", nullable: true),
                    LIBELLE = table.Column<string>(type: "nchar(255)", nullable: true),
                    CORRECTION = table.Column<byte>(type: "tinyint", nullable: false),
                    FORMAT = table.Column<byte>(type: "tinyint", nullable: false),
                    ETAT = table.Column<byte>(type: "tinyint", nullable: false),
                    AFFICHE = table.Column<byte>(type: "tinyint", nullable: false),
                    DISPO = table.Column<byte>(type: "tinyint", nullable: false),
                    SYNCH = table.Column<bool>(type: "bit", nullable: false),
                    DATE_ENVOIE = table.Column<int>(type: "int", nullable: false),
                    FICHIER = table.Column<string>(type: "nchar(256)", nullable: true),
                    GP_EXPORT = table.Column<string>(type: "nchar(256)", nullable: true),
                    GP_SORTIE = table.Column<bool>(type: "bit", nullable: false),
                    EXPORT_ETH = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    // With this composite key, one NO_INSCRIPTION can own many photos told apart
                    // by SEQ; a repeated (NO_INSCRIPTION, SEQ) pair is rejected.
                    table.PrimaryKey("PK_photos", x => new { x.NO_INSCRIPTION, x.SEQ });
                    // Id is an identity starting at 1 and rising by 1; this alternate key also
                    // requires each Id to be unique and lets it be referenced as a key.
                    table.UniqueConstraint("AK_photos_Id", x => x.Id);
                    // Each photo's NO_INSCRIPTION must exist in inscriptions, and deleting that
                    // inscriptions row also deletes its photos.
                    table.ForeignKey(
                        name: "FK_photos_inscriptions_NO_INSCRIPTION",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
