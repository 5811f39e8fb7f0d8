/*
 * Persisted activation PIN for one player, at most eight characters, with a nullable used date and
 * generator id; it is marked never to be copied.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Products.Player
{
	[CopyRestrictions(restrictions: CopyRestriction.Never)]
	public class PlayerActivationPin : BaseEntity
	{
		public long PlayerId { get; set; }

		public DateTimeOffset CreationDate { get; set; }

		public DateTimeOffset? UsedDate { get; set; }

		[StringLength(8)]
		public string Pin { get; set; }

		public long? GeneratedBy { get; set; }
	}
}
