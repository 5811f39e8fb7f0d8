/*
 * Defines the SQLite link tables for four many-to-many relations of the Initial migration:
 * playlist elements to font families, directory entries to directory categories, message items to
 * font families, and directory clips to directory entries. Each table holds only the two key
 * columns of a pair, plus a surrogate Id in one case. Each table protects the pair from duplicates
 * and uses foreign keys that cascade from the owning side and, for font families and categories,
 * restrict deletion of the shared record. Guid keys are stored as TEXT columns and int keys as
 * INTEGER.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Calvora.DAL.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <summary>
        /// Creates tables of this migration; called from <see cref="Up"/>.
        /// </summary>
        private void CreateFontFamilyAndDirectoryLinkTables(MigrationBuilder migrationBuilder)
        {
            // The composite primary key on both columns serves as the only uniqueness rule, so an
            // element can list a given font family once, and no separate Id column exists.
            migrationBuilder.CreateTable(
                name: "PlaylistElementsFontFamilies",
                columns: table => new
                {
                    PlaylistElementId = table.Column<int>(type: "INTEGER", nullable: false),
                    FontFamilyId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlaylistElementsFontFamilies", x => new { x.PlaylistElementId, x.FontFamilyId });
                    // Restrict makes SQLite refuse to delete a font family while any playlist
                    // element still links to it, so the link rows must be removed first.
                    table.ForeignKey(
                        name: "FK_PlaylistElementsFontFamilies_FontFamilies",
                        column: x => x.FontFamilyId,
                        principalTable: "FontFamilies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade removes an element's font links automatically when the playlist
                    // element row is deleted.
                    table.ForeignKey(
                        name: "FK_PlaylistElementsFontFamilies_PlaylistElements",
                        column: x => x.PlaylistElementId,
                        principalTable: "PlaylistElements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table has an autoincrement integer Id as its primary key, so the entry and
            // category pair needs its own unique constraint.
            migrationBuilder.CreateTable(
                name: "DirectoryEntryCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DirectoryEntryId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DirectoryCategoryId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DirectoryEntryCategories", x => x.Id);
                    // The alternate key keeps each entry and category pair unique; inserting entry
                    // G with category 3 a second time fails even though it would get a new Id.
                    table.UniqueConstraint("AK_DirectoryEntryCategories", x => new { x.DirectoryEntryId, x.DirectoryCategoryId });
                    // A category still assigned to any entry cannot be deleted because of
                    // Restrict.
                    table.ForeignKey(
                        name: "FK_DirectoryEntryCategories_DirectoryCategories",
                        column: x => x.DirectoryCategoryId,
                        principalTable: "DirectoryCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Deleting a directory entry removes its category assignments with it.
                    table.ForeignKey(
                        name: "FK_DirectoryEntryCategories_DirectoryEntries",
                        column: x => x.DirectoryEntryId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The MessageItemId column is a Guid stored as TEXT, matching the Id of the
            // "MessageItem" table named here.
            migrationBuilder.CreateTable(
                name: "MessageItemFontFamilies",
                columns: table => new
                {
                    MessageItemId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FontFamilyId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MessageItemFontFamilies", x => new { x.MessageItemId, x.FontFamilyId });
                    table.ForeignKey(
                        name: "FK_MessageItemFontFamilies_FontFamilies",
                        column: x => x.FontFamilyId,
                        principalTable: "FontFamilies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The link rows follow the message item on delete, while font families are
                    // protected by the Restrict key above.
                    table.ForeignKey(
                        name: "FK_MessageItemFontFamilies_MessageItem",
                        column: x => x.MessageItemId,
                        principalTable: "MessageItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Both foreign keys of this table cascade, so deleting either the clip or the
            // referenced directory entry removes the filter row.
            migrationBuilder.CreateTable(
                name: "DirectoryClipCategoryFilters",
                columns: table => new
                {
                    DirectoryClipId = table.Column<Guid>(type: "TEXT", nullable: false),
                    DirectoryEntryId = table.Column<Guid>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets a clip reference each directory entry at most once.
                    table.PrimaryKey("PK_DirectoryClipCategoryFilters", x => new { x.DirectoryClipId, x.DirectoryEntryId });
                    table.ForeignKey(
                        name: "FK_DirectoryClipCategoryFilters_DirectoryClips",
                        column: x => x.DirectoryClipId,
                        principalTable: "DirectoryClips",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DirectoryClipCategoryFilters_DirectoryEntries",
                        column: x => x.DirectoryEntryId,
                        principalTable: "DirectoryEntries",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
