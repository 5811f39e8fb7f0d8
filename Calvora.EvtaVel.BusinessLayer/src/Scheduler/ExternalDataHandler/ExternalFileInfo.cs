/*
 * Carries one download's state between the handlers: the request URI, headers, provider and store
 * file name, the resulting status, whether new content arrived, the output stream, and the remote
 * date and version.
 */
using Calvora.EvtaVel.BusinessLayer.Data;
using Calvora.EvtaVel.Data;
using System;
using System.IO;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler
{
    public class ExternalFileInfo
    {
        public Uri Uri { get; set; }
        public string RequestHeaders { get; set; }
        public BaseExternalProvider Provider { get; set; }
        public string FileName { get; set; }
        public DataSourceStatus DataSourceStatus { get; set; }
        public bool ContentChanged { get; set; }
        public Stream Stream { get; set; }
        public DateTimeOffset? LastModificationDate { get; set; }
        public string Version { get; set; }
    }
}
