/*
 * A plain log record for one player. It stores source, category and level as bytes, a message
 * code, an optional exception, optional English and French texts, and source, creation, local and
 * server times.
 */
namespace Calvora.DAL.Entities;

public class PlayerLog
{
	public long Id { get; set; }
	public long PlayerId { get; set; }
	public byte LogSource { get; set; }
	public byte LogCategory { get; set; }
	public int LogMessageCode { get; set; }
	public byte LogLevel { get; set; }
	public string? Exception { get; set; }
	public string? MessageEn { get; set; }
	public string? MessageFr { get; set; }
	public DateTime SourceDate { get; set; }
	public DateTime DateCreated { get; set; }
	public DateTimeOffset? LocalTime { get; set; }
	public DateTimeOffset? ServerTime { get; set; }

	#region Relations
	/// <summary>
	/// null! only silences the nullable warning; the property stays null until something assigns
	/// it.
	/// </summary>
	public PlayerLogMessage PlayerLogMessage { get; set; } = null!;
	public Player Player { get; set; }

	#endregion Relations
}
