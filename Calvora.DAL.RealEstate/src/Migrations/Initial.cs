/*
 * Rolls back the database schema by dropping each table in a fixed sequence and then calling
 * DropListingSideTables for the remaining drops. Tables like groupes, inscriptions, membres,
 * bureaux, regions, firmes and dataproviders are dropped near the end, after tables whose names
 * suggest they link to them.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.RealEstate.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Runs when this migration is reverted and removes the tables one at a time; keep any
        /// newly added drop before every table it references, or the database can refuse the drop.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Detail, link and log tables come first, so nothing that might reference the core
            // tables is still present when those go.
            migrationBuilder.DropTable(
                name: "caracteristiques_inscription");

            migrationBuilder.DropTable(
                name: "ClientContactAddresses");

            migrationBuilder.DropTable(
                name: "ezmaxDepartments");

            migrationBuilder.DropTable(
                name: "FirmThirdPartyAPICall");

            migrationBuilder.DropTable(
                name: "genres_proprietes");

            migrationBuilder.DropTable(
                name: "groupes_bureaux");

            migrationBuilder.DropTable(
                name: "groupes_firmes");

            migrationBuilder.DropTable(
                name: "groupes_IDX");

            migrationBuilder.DropTable(
                name: "groupes_membres");

            migrationBuilder.DropTable(
                name: "ImmoClientCodes");

            migrationBuilder.DropTable(
                name: "ImmoLogs");

            migrationBuilder.DropTable(
                name: "iusers_ImmoGroups");

            migrationBuilder.DropTable(
                name: "ListingMedia");

            migrationBuilder.DropTable(
                name: "MembrePresence");

            migrationBuilder.DropTable(
                name: "photos");

            migrationBuilder.DropTable(
                name: "players_groupes");

            migrationBuilder.DropTable(
                name: "presence_log");

            migrationBuilder.DropTable(
                name: "remarques");

            migrationBuilder.DropTable(
                name: "valeurs_fixes");

            migrationBuilder.DropTable(
                name: "caracteristiques_dictionnaire_provider");

            migrationBuilder.DropTable(
                name: "ProviderAccount");

            migrationBuilder.DropTable(
                name: "updates");

            // From here on the drops move toward the core tables; groupes follows groupes_bureaux,
            // groupes_firmes, groupes_IDX, groupes_membres and players_groupes, which were already
            // removed above.
            migrationBuilder.DropTable(
                name: "groupes");

            migrationBuilder.DropTable(
                name: "inscriptions");

            migrationBuilder.DropTable(
                name: "caracteristiques_globales");

            migrationBuilder.DropTable(
                name: "Sellers");

            migrationBuilder.DropTable(
                name: "membres");

            migrationBuilder.DropTable(
                name: "municipalites");

            migrationBuilder.DropTable(
                name: "sous_regions");

            migrationBuilder.DropTable(
                name: "bureaux");

            migrationBuilder.DropTable(
                name: "regions");

            // firmes is dropped only after bureaux and groupes_firmes are gone.
            migrationBuilder.DropTable(
                name: "firmes");

            migrationBuilder.DropTable(
                name: "dataproviders");

            // Runs after every table above has been dropped, so these extra drops come last.
            DropListingSideTables(migrationBuilder);
        }
    }
}
