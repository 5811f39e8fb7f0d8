/*
 * Plain notification record holding an id, app name, text and optional creation and expiry times.
 */
namespace Calvora.EvtaVel.Products.Player
{
	public class Notification
	{
		public uint Id { get; set; }

		public string App { get; set; }

		public string Text { get; set; }

		public DateTimeOffset? CreationTime { get; set; }

		public DateTimeOffset? Expiration { get; set; }
	}
}
