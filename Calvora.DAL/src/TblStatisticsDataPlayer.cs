/*
 * Holds one bandwidth statistics row for a player over a date range and periodicity. Names and
 * references are not kept as text: each Bi...Nvarchar256 column holds a long id paired with a
 * navigation to a shared normalized-value row, and TiPeriodicity pairs with a periodicity row.
 */
namespace Calvora.DAL.Entities;

public partial class TblStatisticsDataPlayer
{
    public DateTime DtStartDate { get; set; }

    public DateTime DtEndDate { get; set; }

    public int IAccountGroupId { get; set; }

    public long BiAccountGroupNameNvarchar256 { get; set; }

    public byte TiPeriodicity { get; set; }

    public long BiPlayerId { get; set; }

    public long BiPlayerNameNvarchar256 { get; set; }

    public long BiPlayerReferenceNvarchar256 { get; set; }

    public long BiBandwidthInboundKb { get; set; }

    public long BiBandwidthOutboundKb { get; set; }

    public long BiBandwidthTotalKb { get; set; }

    /// <summary>
    /// The null! initializer only silences nullable warnings, and the property stays null until
    /// assigned.
    /// </summary>
    public virtual TblStatisticsNormalizedValuesNvarchar256 BiAccountGroupNameNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsNormalizedValuesNvarchar256 BiPlayerNameNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsNormalizedValuesNvarchar256 BiPlayerReferenceNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsPeriodicity TiPeriodicityNavigation { get; set; } = null!;
}
