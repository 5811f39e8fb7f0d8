/*
 * Holds the status of a conversion. The estimated time and file size are fixed when it is
 * constructed, and the IsDone flag can be set later.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion
{
    public class MediaConversionStatus
    {
        public MediaConversionStatus(TimeSpan estimateTime, long estimateFileSize)
        {
            EstimateTime = estimateTime;
            EstimateFileSize = estimateFileSize;
        }

        public TimeSpan EstimateTime { get; }

        public long EstimateFileSize { get; }

        /// <summary>
        /// This is the only settable member, and it stays false until a caller sets it.
        /// </summary>
        public bool IsDone { get; set; }
    }
}
