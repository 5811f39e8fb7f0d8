/*
 * Creates the initial SQLite schema. Helper methods on the partial class build most tables, and
 * this method creates the lookup table valeurs_fixes and the link table
 * caracteristiques_inscription inline between those calls. The calls run in order, so
 * CreateIndexes runs only after every table this method creates exists.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            CreateRemainingTables(migrationBuilder);

            // DOMAINE and VALEUR use SQLite NOCASE collation, so the composite key compares them
            // ignoring ASCII case. For example, inserting ('Type', 'a') after ('TYPE', 'A')
            // violates PK_valeurs_fixes.
            migrationBuilder.CreateTable(
                name: "valeurs_fixes",
                columns: table => new
                {
                    DOMAINE = table.Column<string>(type: "text", maxLength: 60, nullable: false, collation: "NOCASE"),
                    VALEUR = table.Column<string>(type: "text", maxLength: 60, nullable: false, collation: "NOCASE"),
                    DATE_CREATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_MODIF_ENR = table.Column<DateTime>(type: "datetime", nullable: true),
                    DATE_UPDATE = table.Column<DateTime>(type: "datetime", nullable: true),
                    DESCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true),
                    DESCRIPTION_ABREGEE_ANGLAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DESCRIPTION_ABREGEE_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 15, nullable: true),
                    DESCRIPTION_FRANCAISE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 150, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_valeurs_fixes", x => new { x.DOMAINE, x.VALEUR });
                });

            migrationBuilder.CreateTable(
                name: "caracteristiques_inscription",
                columns: table => new
                {
                    NO_INSCRIPTION = table.Column<string>(type: "nvarchar(20)", maxLength: 20, nullable: false),
                    CARACTERISTIQUE_ID = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets one inscription link to many characteristics but to
                    // each only once, so inserting ('X1', 5) twice fails.
                    table.PrimaryKey("PK_caracteristiques_inscription", x => new { x.NO_INSCRIPTION, x.CARACTERISTIQUE_ID });
                    // With cascade, deleting a row in caracteristiques_dictionnaire_provider also
                    // removes its link rows here when SQLite foreign key enforcement is on.
                    table.ForeignKey(
                        name: "FK_caracteristiques_inscription_caracteristiques_dictionnaire_provider_CARACTERISTIQUE_ID",
                        column: x => x.CARACTERISTIQUE_ID,
                        principalTable: "caracteristiques_dictionnaire_provider",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an inscription likewise cascades to its link rows, so no link
                    // outlives either side.
                    table.ForeignKey(
                        name: "FK_caracteristiques_inscription_inscriptions_NO_INSCRIPTION",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });

            CreateListingMedia(migrationBuilder);
            CreatePhotos(migrationBuilder);
            CreateRemarques(migrationBuilder);
            // This runs last, after both inline tables and the helper-created tables exist.
            CreateIndexes(migrationBuilder);
        }
    }
}
