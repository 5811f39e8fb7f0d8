/*
 * Stores one string value under a long id, so statistics rows can refer to repeated names by
 * number. Each of the seven collections is the inverse side of one navigation on the player or
 * playlist-clip data rows. One value row can therefore serve as an account group name, player
 * name, clip name and more at once.
 */
namespace Calvora.DAL.Entities;

public partial class TblStatisticsNormalizedValuesNvarchar256
{
    public long BiId { get; set; }

    public string NvValue { get; set; } = null!;

    /// <summary>
    /// Unlike NvValue, this has no initializer, so it is null on a new instance until set.
    /// </summary>
    public byte[] VbValue { get; set; }

    /// <summary>
    /// All collections start as empty lists, so a new instance needs no null check before adding.
    /// </summary>
    public virtual ICollection<TblStatisticsDataPlayer> TblStatisticsDataPlayerBiAccountGroupNameNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlayer>();

    public virtual ICollection<TblStatisticsDataPlayer> TblStatisticsDataPlayerBiPlayerNameNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlayer>();

    public virtual ICollection<TblStatisticsDataPlayer> TblStatisticsDataPlayerBiPlayerReferenceNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlayer>();

    public virtual ICollection<TblStatisticsDataPlaylistClipPlayer> TblStatisticsDataPlaylistClipPlayerBiAccountGroupNameNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlaylistClipPlayer>();

    public virtual ICollection<TblStatisticsDataPlaylistClipPlayer> TblStatisticsDataPlaylistClipPlayerBiClipNameNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlaylistClipPlayer>();

    public virtual ICollection<TblStatisticsDataPlaylistClipPlayer> TblStatisticsDataPlaylistClipPlayerBiPlayerNameNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlaylistClipPlayer>();

    public virtual ICollection<TblStatisticsDataPlaylistClipPlayer> TblStatisticsDataPlaylistClipPlayerBiPlaylistNameNvarchar256Navigations { get; set; } = new List<TblStatisticsDataPlaylistClipPlayer>();
}
