/*
 * Rolls back the initial SQLite schema by dropping 35 tables in a fixed sequence; Entity Framework
 * Core runs Down when this migration is reverted. The first run of drops is in case-insensitive
 * alphabetical order, and the rest come in an order that puts tables such as groupes, membres,
 * regions, firmes and dataproviders last.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.RealEstate.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable removes the table and every row in it, so reverting this migration
            // deletes the stored data and does not just change the schema.
            migrationBuilder.DropTable(
                name: "BridgeStatus");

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
                name: "GetNumberOfInscriptions");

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
                name: "ProviderAccount");

            migrationBuilder.DropTable(
                name: "remarques");

            migrationBuilder.DropTable(
                name: "valeurs_fixes");

            // From here the alphabetical order stops: tables like groupes, inscriptions and
            // membres are dropped after tables whose names build on theirs, such as
            // groupes_membres and caracteristiques_inscription. If those tables hold foreign keys
            // to these ones, this order keeps SQLite's key checks from blocking a drop, and moving
            // one of these earlier could make the rollback fail.
            migrationBuilder.DropTable(
                name: "caracteristiques_dictionnaire_provider");

            migrationBuilder.DropTable(
                name: "updates");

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

            migrationBuilder.DropTable(
                name: "firmes");

            // dataproviders is dropped last, after firmes, bureaux and regions, so once this step
            // succeeds none of the 35 tables listed in Down remain.
            migrationBuilder.DropTable(
                name: "dataproviders");
        }
    }
}
