/*
 * One language version of a message: title, text and a media file path.
 */
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageContent
	{
		public string LanguageCode { get; set; }
      public string Title { get; set; }
      public string Text { get; set; }
		public string MediaFilePath { get; set; }
	}
}
