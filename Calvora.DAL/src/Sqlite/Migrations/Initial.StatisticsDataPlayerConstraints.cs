/*
 * Declares the primary key and foreign keys for the player statistics table as part of the Initial
 * migration. ConfigurePlayerDataConstraints receives the table builder typed on
 * TblStatisticsDataPlayerColumns, whose properties are the per-column builders. Its lambdas pick
 * those properties to name the columns each constraint covers. The method adds only constraint
 * operations and creates no columns, so every property it names must already be a declared column
 * of the same table.
 */
#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace Calvora.DAL.Sqlite.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        private sealed partial class TableConstraints
        {
            /// <summary>
            /// Adds one composite primary key and four foreign keys to the given builder, in that
            /// order. Each lambda selects properties of the column class instead of passing
            /// column-name strings.
            /// </summary>
            internal void ConfigurePlayerDataConstraints(Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.CreateTableBuilder<TblStatisticsDataPlayerColumns> table)
            {
                // All eight columns together form the key, so two rows clash only when every one
                // of them matches. For example, rows equal in dates, group, periodicity and player
                // id but with different biPlayerName_nvarchar_256 values are both allowed. The
                // three bandwidth columns stay out of the key and can differ freely.
                table.PrimaryKey(
                    name: "PK_TBL_STATISTICS_DATA_Player",
                    columns: x => new
                    {
                        x.dtStartDate,
                        x.dtEndDate,
                        x.iAccountGroupId,
                        x.biAccountGroupName_nvarchar_256,
                        x.tiPeriodicity,
                        x.biPlayerId,
                        x.biPlayerName_nvarchar_256,
                        x.biPlayerReference_nvarchar_256
                    });
                // Three foreign keys point at the same principal column biID, each from a
                // different column. The trailing _1, _2 and _3 keep their constraint names
                // distinct. With NoAction on update and delete, the database performs no cascade
                // or null-setting when a referenced biID changes or is removed.
                table.ForeignKey(
                    name: "FK_TBL_STATISTICS_DATA_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_1",
                    column: x => x.biPlayerName_nvarchar_256,
                    principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                    principalColumn: "biID",
                    principalSchema: null,
                    onUpdate: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction,
                    onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction);
                // This one checks biPlayerReference_nvarchar_256, so a player reference value must
                // exist as a biID in the same table used for player names.
                table.ForeignKey(
                    name: "FK_TBL_STATISTICS_DATA_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_2",
                    column: x => x.biPlayerReference_nvarchar_256,
                    principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                    principalColumn: "biID",
                    principalSchema: null,
                    onUpdate: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction,
                    onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction);
                // Here the account group name column is tied to the same biID values, while
                // iAccountGroupId carries no foreign key of its own.
                table.ForeignKey(
                    name: "FK_TBL_STATISTICS_DATA_Player_TBL_STATISTICS_Normalized_Values_nvarchar_256_3",
                    column: x => x.biAccountGroupName_nvarchar_256,
                    principalTable: "TBL_STATISTICS_Normalized_Values_nvarchar_256",
                    principalColumn: "biID",
                    principalSchema: null,
                    onUpdate: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction,
                    onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction);
                // Periodicity references a separate table through its tiID column, again without
                // cascading on update or delete.
                table.ForeignKey(
                    name: "FK_TBL_STATISTICS_DATA_Player_TBL_STATISTICS_Periodicities_1",
                    column: x => x.tiPeriodicity,
                    principalTable: "TBL_STATISTICS_Periodicities",
                    principalColumn: "tiID",
                    principalSchema: null,
                    onUpdate: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction,
                    onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction);
            }
        }

        /// <summary>
        /// Column shape for the player statistics table: each property holds the builder returned
        /// when that column was added, so the constraint lambdas can refer to columns by property.
        /// </summary>
        private sealed class TblStatisticsDataPlayerColumns
        {
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> dtStartDate { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> dtEndDate { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> iAccountGroupId { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> biAccountGroupName_nvarchar_256 { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> tiPeriodicity { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> biPlayerId { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> biPlayerName_nvarchar_256 { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> biPlayerReference_nvarchar_256 { get; set; }
            /// <summary>
            /// The three bandwidth columns appear in no key or foreign key here, so their values
            /// are not limited by any of these constraints.
            /// </summary>
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> BiBandwidthInboundKb { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> BiBandwidthOutboundKb { get; set; }
            public Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation> BiBandwidthTotalKb { get; set; }
        }
    }
}

#pragma warning restore CA1814 // Prefer jagged arrays over multidimensional
