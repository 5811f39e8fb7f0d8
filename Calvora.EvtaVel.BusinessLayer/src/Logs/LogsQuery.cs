/*
 * Holds the criteria for a log search: code, subject type, id and details.
 */
using Calvora.Common.Logging;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Logs
{
    public class LogsQuery
    {
        public LogCode LogCode { get; set; }
        public Type SubjectType { get; set; }
        public long SubjectId { get; set; } = -1;
        public string SubjectDetails { get; set; }
    }
}
