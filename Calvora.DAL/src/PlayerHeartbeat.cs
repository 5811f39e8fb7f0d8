/*
 * A plain class with no entity base, holding a player id, a check flag and nullable timestamps.
 */
namespace Calvora.DAL.Entities;

public class PlayerHeartbeat
{
	public long PlayerId { get; set; }
	public int CheckedFlag { get; set; }
	public DateTime? LastUpdate { get; set; }
	public DateTimeOffset? ModificationDate { get; set; }
	public DateTimeOffset? CreationDate { get; set; }
}
