using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.RealEstate.Sqlite.Migrations;

/// <inheritdoc />
[DbContext(typeof(Calvora.DAL.RealEstate.Entities.SyneRioDataContextSqlite))]
[Migration("20250925234930_Initial")]
public partial class Initial : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <inheritdoc />
    protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "remarques",
            columns: table => new
            {
                NO_INSCRIPTION = table.Column<int>(type: "INTEGER", nullable: false),
                NO_REMARQUE = table.Column<int>(type: "INTEGER", nullable: false),
                CODE_LANGUE = table.Column<string>(type: "nvarchar(256)", nullable: false),
                ORDRE_AFFICHAGE = table.Column<byte>(type: "tinyint", nullable: false)
            },
            constraints: table =>
            {
                // The key spans all four columns, so one remark number can hold several rows that
                // differ by language or display position, and only an exact duplicate of all four
                // is rejected.
                table.PrimaryKey("PK_remarques", x => new { x.NO_INSCRIPTION, x.NO_REMARQUE, x.CODE_LANGUE, x.ORDRE_AFFICHAGE });
                // Deleting a row from inscriptions deletes all of its remarks with it.
                table.ForeignKey(
                    name: "FK_remarques_inscriptions_NO_INSCRIPTION",
                    column: x => x.NO_INSCRIPTION,
                    principalTable: "inscriptions",
                    principalColumn: "NO_INSCRIPTION",
                    onDelete: ReferentialAction.Cascade);
            })
            .Annotation("Relational:Collation", "NOCASE");
    }
}
