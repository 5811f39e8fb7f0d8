/*
 * Decodes HTML character references, e.g. "Tom &amp; Jerry" becomes "Tom & Jerry". It has no
 * string constructor, so it must be requested with empty parameters.
 */
using Calvora.Common;
using System.Web;
using Calvora.Common.Scheduler;
using System.Net;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.Data
{
    public class DecodeHtmlEntitiesDataProcessor : DataProcessor
    {
        public override string ProcessString(string data)
        {
            return WebUtility.HtmlDecode(data);
        }
    }
}
