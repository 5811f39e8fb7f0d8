/*
 * Read-only description of an external data source: its location, request headers and data type.
 * It is built from explicit values or copied from external data settings.
 */
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class ExternalDataUpdateInfo
    {
        public string UrlOrPath { get; }
        public string RequestHeaders { get; }
        public ExternalDataTypes ExternalDataType { get; }

        /// <summary>
        /// Headers default to null and the data type defaults to Json.
        /// </summary>
        public ExternalDataUpdateInfo(string urlOrPath, string requestHeaders = null, ExternalDataTypes externalDataType = ExternalDataTypes.Json)
        {
            UrlOrPath = urlOrPath;
            RequestHeaders = requestHeaders;
            ExternalDataType = externalDataType;
        }

        /// <summary>
        /// Copies only the URL, headers and data type; the other settings values such as refresh
        /// rate are not kept.
        /// </summary>
        public ExternalDataUpdateInfo(ExternalDataSettings settings)
        {
            UrlOrPath = settings.Url;
            RequestHeaders = settings.RequestHeaders;
            ExternalDataType = settings.DataType;
        }
    }
}
