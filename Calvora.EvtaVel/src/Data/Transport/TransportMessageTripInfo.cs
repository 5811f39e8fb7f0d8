/*
 * Trip description on a message; only TripId feeds TransportMessage's trip text.
 */
namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageTripInfo
	{
		public string TripId { get; set; }
		public string TripLabel { get; set; }
      public string TripShortName { get; set; }
	}
}
