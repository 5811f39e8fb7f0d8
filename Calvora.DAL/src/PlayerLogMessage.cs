/*
 * Maps a message code to English and French descriptions; PlayerLogs starts out as an empty set.
 */
namespace Calvora.DAL.Entities;

public class PlayerLogMessage
{
    public PlayerLogMessage()
    {
        PlayerLogs = new HashSet<PlayerLog>();
    }
    public int MessageCode { get; set; }
    public string? DescriptionEn { get; set; }
    public string? DescriptionFr { get; set; }

    public ICollection<PlayerLog> PlayerLogs { get; set; }
}
