/*
 * Persisted activation serial number for one player, at most 20 characters, with a nullable used
 * date and generator id; it is marked never to be copied, and its display label comes from a
 * shared resource.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Products.Player
{
	[CopyRestrictions(restrictions: CopyRestriction.Never)]
	public class PlayerActivationSerial : BaseEntity
	{
		public long PlayerId { get; set; }

		public DateTimeOffset CreationDate { get; set; }

		public DateTimeOffset? UsedDate { get; set; }

		[StringLength(20)]
		[Display(ResourceType = typeof(Calvora.Common.Resources), Name = "SerialNumber")]
		public string Serial { get; set; }

		public long? GeneratedBy { get; set; }
	}
}
