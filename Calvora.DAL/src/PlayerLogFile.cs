/*
 * Records a player log file name, an optional player id, a storage instance id, and creation and
 * update timestamps.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class PlayerLogFile : NorleTroEntity, INorleTroEntityWithDates
{
	#region Properties
	public string? Filename { get; set; }
	public long? PlayerId { get; set; }
	public byte StorageInstanceId { get; set; }
	[CreationDate]
	public DateTimeOffset CreationDate { get; set; }
	[ModificationDate]
	public DateTimeOffset LastUpdate { get; set; }
	#endregion Properties
}
