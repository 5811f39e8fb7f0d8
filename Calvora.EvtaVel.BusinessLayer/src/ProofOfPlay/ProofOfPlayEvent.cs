/*
 * Plain data holder for one proof-of-play log entry, filled row by row from the daily analytics
 * CSV files read by ServerFileStoreProofOfPlayProvider.
 */
using System;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.BusinessLayer.ProofOfPlay
{
    public class ProofOfPlayEvent
    {
        /// <summary>
        /// The provider only yields entries whose timestamp falls in the requested range.
        /// </summary>
        public DateTimeOffset Timestamp { get; set; }

        public EntityTypeCode SourceEntityType { get; set; }

        public long SourceId { get; set; }

        public Guid? SessionGuid { get; set; }

        public AnalyticsLogCode LogCode { get; set; }

        public string? Subject { get; set; }

        public string? Value { get; set; }
    }
}
