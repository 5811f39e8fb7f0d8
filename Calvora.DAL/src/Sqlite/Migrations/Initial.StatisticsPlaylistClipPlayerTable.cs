/*
 * Builds the SQLite table that holds statistics counts for playlist, clip and player combinations,
 * as one private step of the Initial migration that Up calls. Each row is keyed by a date range,
 * an account group, a periodicity and four name references. Those references are integer ids that
 * point into a shared table of normalized 256-character values rather than storing text here.
 */
using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore.Infrastructure;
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
        private void CreateStatisticsPlaylistClipPlayerTable(MigrationBuilder migrationBuilder)
        {
            // All columns are non-nullable, so every key part and both counts must be supplied on
            // insert; the long-typed name columns hold ids of normalized values, not the names
            // themselves.
            migrationBuilder.CreateTable(
                name: "TBL_STATISTICS_DATA_Playlist_Clip_Player",
                columns: table => new
                {
                    dtStartDate = table.Column<long>(type: "INTEGER", nullable: false),
                    dtEndDate = table.Column<long>(type: "INTEGER", nullable: false),
                    iAccountGroupId = table.Column<long>(type: "INTEGER", nullable: false),
                    biAccountGroupName_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    tiPeriodicity = table.Column<int>(type: "INTEGER", nullable: false),
                    biPlaylistName_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    biPlayerId = table.Column<long>(type: "INTEGER", nullable: false),
                    biClipName_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    biPlayerName_nvarchar_256 = table.Column<long>(type: "INTEGER", nullable: false),
                    sAddedValue = table.Column<int>(type: "INTEGER", nullable: false),
                    sSkipValue = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The key covers nine columns, everything except sAddedValue and sSkipValue.
                    // So two rows with identical dates, group, periodicity, playlist, player id,
                    // clip and player name would collide, and an existing row's counts must be
                    // updated instead.
                    table.PrimaryKey("PK_TBL_STATISTICS_DATA_Playlist_Clip_Player", x => new { x.dtStartDate, x.dtEndDate, x.iAccountGroupId, x.biAccountGroupName_nvarchar_256, x.tiPeriodicity, x.biPlaylistName_nvarchar_256, x.biPlayerId, x.biClipName_nvarchar_256, x.biPlayerName_nvarchar_256 });
                    // Playlist name id must match a biID in the normalized values table; NoAction
                    // means deleting that value cascades nothing here.
                    table.ForeignKey(
                        name: "FK_TBL_STATISTICS_DATA_Playlist_Clip_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_1",
                        column: x => x.biPlaylistName_nvarchar_256,
                        principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                        principalColumn: "biID",
                        onDelete: ReferentialAction.NoAction);
                    // Clip name id points into the same normalized table, so one string can serve
                    // as both a playlist name and a clip name.
                    table.ForeignKey(
                        name: "FK_TBL_STATISTICS_DATA_Playlist_Clip_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_2",
                        column: x => x.biClipName_nvarchar_256,
                        principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                        principalColumn: "biID",
                        onDelete: ReferentialAction.NoAction);
                    // Player name id is checked against the same table, separately from
                    // biPlayerId, which has no foreign key.
                    table.ForeignKey(
                        name: "FK_TBL_STATISTICS_DATA_Playlist_Clip_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_3",
                        column: x => x.biPlayerName_nvarchar_256,
                        principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                        principalColumn: "biID",
                        onDelete: ReferentialAction.NoAction);
                    // Account group name id points into the same table, while iAccountGroupId has
                    // no foreign key.
                    table.ForeignKey(
                        name: "FK_TBL_STATISTICS_DATA_Playlist_Clip_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_4",
                        column: x => x.biAccountGroupName_nvarchar_256,
                        principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                        principalColumn: "biID",
                        onDelete: ReferentialAction.NoAction);
                    // Periodicity must match a tiID in TBL_STATISTICS_Periodicities, and no delete
                    // rule cascades from it.
                    table.ForeignKey(
                        name: "FK_TBL_STATISTICS_DATA_Playlist_Clip_Player_TBL_STATISTICS_Periodicities_1",
                        column: x => x.tiPeriodicity,
                        principalTable: "TBL_STATISTICS_Periodicities",
                        principalColumn: "tiID",
                        onDelete: ReferentialAction.NoAction);
                });
        }
    }
}
