/*
 * Holds play and click counts for a clip in a playlist on a player over a date range and
 * periodicity. Account group, playlist, clip and player names are stored as long ids into the
 * normalized value table, and each id has a matching navigation property.
 */
namespace Calvora.DAL.Entities;

public partial class TblStatisticsDataPlaylistClipPlayer
{
    public DateTime DtStartDate { get; set; }

    public DateTime DtEndDate { get; set; }

    /// <summary>
    /// A plain int with no navigation, unlike the account group name id next to it.
    /// </summary>
    public int IAccountGroupId { get; set; }

    public long BiAccountGroupNameNvarchar256 { get; set; }

    public byte TiPeriodicity { get; set; }

    public long BiPlaylistNameNvarchar256 { get; set; }

    public long BiClipNameNvarchar256 { get; set; }

    public long BiPlayerId { get; set; }

    public long BiPlayerNameNvarchar256 { get; set; }

    public long BiPlays { get; set; }

    public long BiClicks { get; set; }

    public virtual TblStatisticsNormalizedValuesNvarchar256 BiAccountGroupNameNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsNormalizedValuesNvarchar256 BiClipNameNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsNormalizedValuesNvarchar256 BiPlayerNameNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsNormalizedValuesNvarchar256 BiPlaylistNameNvarchar256Navigation { get; set; } = null!;

    public virtual TblStatisticsPeriodicity TiPeriodicityNavigation { get; set; } = null!;
}
