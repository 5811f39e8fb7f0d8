/*
 * Maps periodicity names keyed by a byte id, which both statistics data tables reference through
 * TiPeriodicity and which lists them here as inverse collections.
 */
namespace Calvora.DAL.Entities;

public partial class TblStatisticsPeriodicity
{
    public byte TiId { get; set; }

    public string NvPeriodicityName { get; set; } = null!;

    public virtual ICollection<TblStatisticsDataPlayer> TblStatisticsDataPlayers { get; set; } = new List<TblStatisticsDataPlayer>();

    public virtual ICollection<TblStatisticsDataPlaylistClipPlayer> TblStatisticsDataPlaylistClipPlayers { get; set; } = new List<TblStatisticsDataPlaylistClipPlayer>();
}
