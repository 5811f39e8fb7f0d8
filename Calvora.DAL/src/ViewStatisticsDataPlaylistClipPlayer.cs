/*
 * Flat row of play and click counts for one player, playlist and clip within an account group,
 * covering a start and end date and a named periodicity; it has no Id property.
 */
using System;

namespace Calvora.DAL.Entities
{
    public class ViewStatisticsDataPlaylistClipPlayer
    {
        public DateTime DtStartDate { get; set; }
        public DateTime DtEndDate { get; set; }
        public int IAccountGroupId { get; set; }
        public string AccountGroupName { get; set; } = null!;
        public string NvPeriodicityName { get; set; } = null!;
        public long BiPlayerId { get; set; }
        public string NvPlaylistName { get; set; } = null!;
        public string NvClipName { get; set; } = null!;
        public string NvPlayerName { get; set; } = null!;
        public long BiPlays { get; set; }
        public long BiClicks { get; set; }
    }
}
