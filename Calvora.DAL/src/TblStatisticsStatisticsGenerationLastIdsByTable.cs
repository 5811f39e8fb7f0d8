/*
 * Keeps, for each statistics schema and table name, a nullable last generation log id and player
 * usage history id, plus a last-update time.
 */
namespace Calvora.DAL.Entities;

public partial class TblStatisticsStatisticsGenerationLastIdsByTable
{
    public byte TiId { get; set; }

    public string NvStatisticSchemaName { get; set; } = null!;

    public string NvStatisticTableName { get; set; } = null!;

    public long? BiLastStatisticGenerationLogId { get; set; }

    public long? BiLastStatisticGenerationPlayerUsageHistoryId { get; set; }

    public DateTime DtLastUpdate { get; set; }
}
