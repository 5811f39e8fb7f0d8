/*
 * Holds one clip's scheduling values and the keys of the scheduler jobs registered for it. The
 * tracker compares these values with the clip, and it rebuilds or clears the jobs through JobKeys.
 */
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class ClipUpdateInfo
    {
        public long ClipId { get; set; }
        public int RefreshRate { get; set; }
        public bool RefreshOnDateChange { get; set; }
        public int? ExpectedRefreshRate { get; set; }

        /// <summary>
        /// Any ExpectedRefreshRate value, even 0, forces a 30-second interval. For example,
        /// RefreshRate 600 with ExpectedRefreshRate 0 gives 30 seconds, and RefreshRate 600 with no
        /// expected rate gives 600 seconds.
        /// </summary>
        public TimeSpan TimeSpan =>  TimeSpan.FromSeconds(ExpectedRefreshRate.HasValue ? 30 : RefreshRate);

        public List<string> JobKeys { get; set; } = new();

        public ClipUpdateInfo(long clipId, int refreshRate, int? expectedRefreshRate = null, bool refreshOnDateChange = false)
        {
            ClipId = clipId;
            RefreshRate = refreshRate;
            ExpectedRefreshRate = expectedRefreshRate;
            RefreshOnDateChange = refreshOnDateChange;
        }
    }
}
