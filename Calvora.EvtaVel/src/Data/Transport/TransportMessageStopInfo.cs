/*
 * Stop description on a message; its id, code and label feed TransportMessage texts.
 */
namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageStopInfo
	{
		public string StopId { get; set; }
		public string StopCode { get; set; }
      public string StopLabel { get; set; }
      public string StopPlatform { get; set; }
	}
}
