using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Calvora.DAL.RealEstate.Sqlite.Migrations;

/// <inheritdoc />
#if OTHER_VARIANT // repeats the attributes on this class in Initial.Attributes.cs; one copy is built
[DbContext(typeof(Calvora.DAL.RealEstate.Entities.SyneRioDataContextSqlite))]
[Migration("20250925234930_Initial")]
#endif
public partial class Initial : Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <inheritdoc />
    private static void CreateRemarques(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {
        migrationBuilder.CreateTable(
            name: "remarques",
            columns: table => new
            {
                NO_INSCRIPTION = table.Column<string>(type: "TEXT", unicode: false, maxLength: 100, nullable: false),
                NO_REMARQUE = table.Column<int>(type: "INTEGER", nullable: false),
                CODE_LANGUE = table.Column<string>(type: "nvarchar(256)", nullable: false),
                ORDRE_AFFICHAGE = table.Column<byte>(type: "tinyint", nullable: false),
                DATE_CREATE = table.Column<System.DateTime>(type: "datetime", nullable: true),
                DATE_MODIF_ENR = table.Column<System.DateTime>(type: "datetime", nullable: true),
                DATE_UPDATE = table.Column<System.DateTime>(type: "datetime", nullable: true),
                IND_INTERNET = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                IND_SIA = table.Column<string>(type: "TEXT", unicode: false, maxLength: 1, nullable: true),
                TEXTE = table.Column<string>(type: "TEXT", unicode: false, maxLength: 2000, nullable: true)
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
