/*
 * Adapts a DotNetBrowser UrlRequestJob to a TextWriter. Every character, character range or string
 * written is encoded as UTF-8 and passed straight to the job as bytes, with no buffering.
 */
using System.IO;
using System.Text;
using DotNetBrowser.Net;

namespace Calvora.EvtaVel.Iclient.DisplayForm
{
	public class UrlRequestJobTextWriter : TextWriter
	{
		private readonly UrlRequestJob job;

		public UrlRequestJobTextWriter()
		{

		}

		public override Encoding Encoding => Encoding.UTF8;

		public UrlRequestJobTextWriter(UrlRequestJob job)
			: this()
		{
			this.job = job;
		}

		public override void Write(char value)
		{
			job.Write(Encoding.UTF8.GetBytes(value.ToString()));
		}

		public override void Write(char[] buffer, int index, int count)
		{
			job.Write(Encoding.UTF8.GetBytes(buffer, index, count));
		}

		public override void Write(string? value)
		{
			job.Write(Encoding.UTF8.GetBytes(value));
		}
	}
}
