/*
 * Records the bandwidth a player used at a point in time, with LastUpdate flagged as the
 * modification date.
 */
namespace Calvora.DAL.Entities;

using System.ComponentModel.DataAnnotations;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;


public class PlayerUsageHistory : NorleTroEntity
{
	public long PlayerId { get; set; }
	public long InboundBandwidth { get; set; }
	public long OutboundBandwidth { get; set; }
	public long TotalBandwidth { get; set; }

	public DateTimeOffset DateTime { get; set; }

	[ModificationDate]
	public DateTimeOffset LastUpdate { get; set; }

	public Player Player { get; set; }

	public override Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
	{
		// The total is recomputed from its parts on every track, so a value set directly is
		// overwritten; for example, inbound 300 and outbound 200 give 500.
		TotalBandwidth = InboundBandwidth + OutboundBandwidth;
		return base.BeforeTrackAsync(context, changes);
	}
}
