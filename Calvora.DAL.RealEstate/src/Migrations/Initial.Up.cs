using System;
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
        /// <summary>
        /// The migration id in the attribute above is what EF Core records in its history table, so
        /// changing it makes an already migrated database look unmigrated. Tables without foreign
        /// keys are created first, so the principal tables exist before
        /// caracteristiques_inscription refers to them.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
           
            // No int key in this migration is declared as identity, so every insert must supply
            // its own key value.
            migrationBuilder.CreateTable(
                name: "fiches_production",
                columns: table => new
                {
                    FICHE_PRODUCTION_ID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_fiches_production", x => x.FICHE_PRODUCTION_ID);
                });

            // Keyed on DOMAINE plus VALEUR, so a value may repeat across domains but only once
            // within a domain. Columns with unicode false map to varchar and hold only what the
            // collation's code page allows. The datetime columns keep SQL Server's datetime range
            // and precision.
            migrationBuilder.CreateTable(
                name: "valeurs_fixes",
                columns: table => new
                {
                    DOMAINE = table.Column<string>(unicode: false, maxLength: 20, nullable: false),
                    VALEUR = table.Column<string>(unicode: false, maxLength: 20, nullable: false),
                    DESCRIPTION = table.Column<string>(unicode: false, maxLength: 60, nullable: false),
                    DESCRIPTION_COURTE = table.Column<string>(unicode: false, maxLength: 20, nullable: true),
                    SEQUENCE = table.Column<int>(nullable: true),
                    ACTIF = table.Column<bool>(nullable: false),
                    MODIFICATEUR = table.Column<string>(unicode: false, maxLength: 15, nullable: true),
                    DERNIERE_MODIFICATION = table.Column<DateTime>(type: "datetime", nullable: true),
                    C_ADMIN = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_valeurs_fixes", x => new { x.DOMAINE, x.VALEUR });
                });

            migrationBuilder.CreateTable(
                name: "caracteristiques_dictionnaire_provider",
                columns: table => new
                {
                    ID = table.Column<int>(nullable: false),
                    LIBELLE = table.Column<string>(unicode: false, maxLength: 30, nullable: false),
                    ENABLED = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_caracteristiques_dictionnaire_provider", x => x.ID);
                });

            migrationBuilder.CreateTable(
                name: "composition_inscriptions",
                columns: table => new
                {
                    COMPO_ID = table.Column<int>(nullable: false),
                    NO_INSCRIPTION = table.Column<string>(unicode: false, maxLength: 15, nullable: false),
                    TYPE_EMPLACEMENT = table.Column<string>(unicode: false, maxLength: 1, nullable: false),
                    COMPO_GENERE = table.Column<bool>(nullable: false),
                    MODIFICATEUR = table.Column<string>(unicode: false, maxLength: 15, nullable: true),
                    DERNIERE_MODIFICATION = table.Column<DateTime>(type: "datetime", nullable: true)
                },
                constraints: table =>
                {
                    // One row per composition, listing and one-character placement type, so the
                    // same listing can appear once for each placement type.
                    table.PrimaryKey("PK_composition_inscriptions", x => new { x.COMPO_ID, x.NO_INSCRIPTION, x.TYPE_EMPLACEMENT });
                });

            migrationBuilder.CreateTable(
                name: "errata_inscription",
                columns: table => new
                {
                    INSCRIPTION_ERRATA_ID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_errata_inscription", x => x.INSCRIPTION_ERRATA_ID);
                });

            migrationBuilder.CreateTable(
                name: "files_attente",
                columns: table => new
                {
                    QUEUE_ID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_files_attente", x => x.QUEUE_ID);
                });

            migrationBuilder.CreateTable(
                name: "province_ville_v2",
                columns: table => new
                {
                    PROVINCE_ID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_province_ville_v2", x => x.PROVINCE_ID);
                });

            migrationBuilder.CreateTable(
                name: "caracteristiques_inscription",
                columns: table => new
                {
                    NO_INSCRIPTION = table.Column<string>(unicode: false, maxLength: 15, nullable: false),
                    CARACTERISTIQUE_ID = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_caracteristiques_inscription", x => new { x.NO_INSCRIPTION, x.CARACTERISTIQUE_ID });
                    // Deleting a dictionary entry also deletes every listing feature that uses it.
                    table.ForeignKey(
                        name: "FK_caracteristiques_inscription_caracteristiques_dictionnaire_provider_CARACTERISTIQUE_ID",
                        column: x => x.CARACTERISTIQUE_ID,
                        principalTable: "caracteristiques_dictionnaire_provider",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // A table named inscriptions with a NO_INSCRIPTION key must already exist when
                    // this runs. Deleting a listing removes its features.
                    table.ForeignKey(
                        name: "FK_caracteristiques_inscription_inscriptions_NO_INSCRIPTION",
                        column: x => x.NO_INSCRIPTION,
                        principalTable: "inscriptions",
                        principalColumn: "NO_INSCRIPTION",
                        onDelete: ReferentialAction.Cascade);
                });

            // The primary key starts with NO_INSCRIPTION, so lookups and cascade deletes by
            // CARACTERISTIQUE_ID alone depend on this index.
            migrationBuilder.CreateIndex(
                name: "IX_caracteristiques_inscription_CARACTERISTIQUE_ID",
                table: "caracteristiques_inscription",
                column: "CARACTERISTIQUE_ID");

            migrationBuilder.CreateIndex(
                name: "IX_caracteristiques_inscription_NO_INSCRIPTION",
                table: "caracteristiques_inscription",
                column: "NO_INSCRIPTION");

            CreateListingMedia(migrationBuilder);
            CreatePhotos(migrationBuilder);
        }

        private static void DropListingSideTables(MigrationBuilder migrationBuilder)
        {
#if OTHER_VARIANT // a repeat of this drop in Initial.cs's Down; one copy is built
            // This table is dropped first because it holds the foreign key to
            // caracteristiques_dictionnaire_provider, which is dropped last. Reversing that order
            // fails on the constraint. Down leaves inscriptions in place.
            migrationBuilder.DropTable(
                name: "caracteristiques_inscription");

#endif
            migrationBuilder.DropTable(
                name: "composition_inscriptions");

            migrationBuilder.DropTable(
                name: "errata_inscription");

            migrationBuilder.DropTable(
                name: "fiches_production");

            migrationBuilder.DropTable(
                name: "files_attente");

            migrationBuilder.DropTable(
                name: "province_ville_v2");
#if OTHER_VARIANT // repeats of these drops in Initial.cs's Down; one copy is built

            migrationBuilder.DropTable(
                name: "valeurs_fixes");

            migrationBuilder.DropTable(
                name: "caracteristiques_dictionnaire_provider");
#endif
        }
    }
}
