/*
 * Keeps rolling, age-limited histories of player health snapshots, display monitoring values and
 * screenshot records, plus per-code log lists and alert thresholds, and measures how long the
 * newest entries have stayed in a given state. The Add methods drop stale or other-player input,
 * append under a lock on the target list and then prune entries past their time-to-live. The
 * GetDurationOfStatus methods walk a history backwards from its last-added entry while a condition
 * holds, and report the time since the earliest entry in that unbroken run. Dispose cancels and
 * releases the shared cancellation source and hash object, and it does so only once.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;

namespace Calvora.EvtaVel.Iwatch
{
    public partial class PlayerStatusManager : IDisposable
    {
        /// <summary>
        /// Walks from newest to oldest while the value is non-null and outside MinValue..MaxValue,
        /// and a null or in-range value ends the run. For example, values 5, 120 and 130 taken 30,
        /// 20 and 10 seconds ago, checked against 10..100, give a run of 130 and 120, a
        /// failedThreshold of 100 and a duration of about 20 seconds.
        /// </summary>
        private TimeSpan? GetDurationOfStatus(IEnumerable<PlayerHealth> playerHealths, Func<PlayerHealth, long?> predicate, ThresholdsConfigurationThreshold threshold, out long? failedThreshold, bool ignoreNullValues = false)
        {
            var status = playerHealths
                .Reverse()
                .TakeWhile(h => (ignoreNullValues || predicate(h) != null) && (predicate(h) < threshold.MinValue || predicate(h) > threshold.MaxValue))
                .ToList();

            if (status.Count == 0)
            {
                failedThreshold = null;
                return null;
            }

            var measureValue = predicate(playerHealths.Last());

            // The reported bound comes from the newest entry: a value above MaxValue reports
            // MaxValue, and any other value reports MinValue.
            failedThreshold = measureValue > threshold.MaxValue ? threshold.MaxValue : threshold.MinValue;

            // Because status was built in reverse, its last item is the oldest entry of the run,
            // which marks when the state began.
            return DateTimeOffset.Now - status.Last().SnapshotTime;
        }

        /// <summary>
        /// This is the same backward run with a plain condition and no thresholds, and it returns
        /// null when the newest entry does not match or the history is empty.
        /// </summary>
        private TimeSpan? GetDurationOfStatus(IEnumerable<PlayerHealth> playerHealths, Func<PlayerHealth, bool> predicate)
        {
            var status = playerHealths
                .Reverse()
                .TakeWhile(predicate)
                .ToList();

            if (status.Count == 0)
            {
                return null;
            }

            return DateTimeOffset.Now - status.Last().SnapshotTime;
        }

        /// <summary>
        /// It also returns how many of the newest screenshots match in a row, so callers get both
        /// the age and the count, and a run with no matches gives (null, 0).
        /// </summary>
        private (TimeSpan?, int) GetDurationOfStatus(IEnumerable<ScreenshotInfo> screenshots, Func<ScreenshotInfo, bool> predicate)
        {
            var status = screenshots
                .Reverse()
                .TakeWhile(predicate)
                .ToList();

            if (status.Count == 0)
            {
                return (null, 0);
            }

            return new(DateTimeOffset.Now - status.Last().CaptureDate, status.Count);
        }



        /// <summary>
        /// The display version times the run from CaptureDate, and a null measurement ends the run
        /// instead of counting as out of range.
        /// </summary>
        private TimeSpan? GetDurationOfStatus(IEnumerable<DisplayMonitoringValues> monitoringValues, Func<DisplayMonitoringValues, long?> predicate, ThresholdsConfigurationThreshold threshold, out long? failedThreshold)
        {
            var status = monitoringValues
                .Reverse()
                .TakeWhile(h => predicate(h) != null ? predicate(h) < threshold.MinValue || predicate(h) > threshold.MaxValue : false)
                .ToList();

            if (status.Count == 0)
            {
                failedThreshold = null;
                return null;
            }

            var measureValue = predicate(monitoringValues.Last());

            failedThreshold = measureValue > threshold.MaxValue ? threshold.MaxValue : threshold.MinValue;

            return DateTimeOffset.Now - status.Last().CaptureDate;
        }
        /// <summary>
        /// This matches the method above but tests the critical bounds, so a value can be outside
        /// the normal range without starting a critical run.
        /// </summary>
        private TimeSpan? GetCriticalDurationOfStatus(IEnumerable<DisplayMonitoringValues> monitoringValues, Func<DisplayMonitoringValues, long?> predicate, ThresholdsConfigurationThreshold threshold, out long? failedThreshold)
        {
            var status = monitoringValues
                .Reverse()
                .TakeWhile(h => predicate(h) != null ? predicate(h) < threshold.CriticalMinValue || predicate(h) > threshold.CriticalMaxValue : false)
                .ToList();

            if (status.Count == 0)
            {
                failedThreshold = null;
                return null;
            }

            var measureValue = predicate(monitoringValues.Last());

            failedThreshold = measureValue > threshold.CriticalMaxValue ? threshold.CriticalMaxValue : threshold.CriticalMinValue;

            return DateTimeOffset.Now - status.Last().CaptureDate;
        }


        public void AddPlayerHealth(PlayerHealth playerHealth, bool isNew = false)
        {
            // Snapshots older than the TTL window, or from another player, are dropped before the
            // lock is taken.
            var limit = DateTimeOffset.Now - playerHealthTtl;

            if (playerHealth.SnapshotTime < limit || playerHealth.PlayerId != serverAccess.PlayerId)
            {
                return;
            }  

            lock (playerHealths)
            {
                playerHealths.Add(playerHealth);

                // Pruning on every add keeps the list inside the TTL window without a separate
                // cleanup pass.
                playerHealths.RemoveAll(h => h.SnapshotTime < limit);

                if (isNew)
                {
                    // The flag is only ever set here, never cleared.
                    processPlayerHealths = true;
                }
            }
        }

        public void AddDisplayMonitorValues(DisplayMonitoringValues values)
        {
            var limit = DateTimeOffset.Now - displayMonitorValuesTtl;

            if (values.CaptureDate < limit || values.PlayerId != serverAccess.PlayerId)
            {
                return;
            }

            lock (displayMonitoringValues)
            {
                displayMonitoringValues.Add(values);

                displayMonitoringValues.RemoveAll(h => h.CaptureDate < limit);
            }
        }

        public void AddScreenshotInfo(ScreenshotInfo screenshotInfo)
        {
            var limit = DateTimeOffset.Now - screenshotsInfosTtl;

            // Unlike the other Add methods, screenshots are not filtered by player id.
            if (screenshotInfo.CaptureDate < limit)
            {
                return;
            }

            lock (screenshotInfos)
            {
                screenshotInfos.Add(screenshotInfo);

                screenshotInfos.RemoveAll(h => h.CaptureDate < limit);
            }
        }

        public void SetAlertThresholds(List<ThresholdsConfigurationThreshold> thresholds)
        {
            // ToDictionary throws on a duplicate AlertCode among entries without a SubCode, and
            // both lookups are replaced rather than merged.
            this.thresholds = thresholds.Where(t => t.SubCode == null).ToDictionary(t => t.AlertCode, t => t);
            
            // Thresholds with a subcode become a two-level lookup, first by alert code and then by
            // subcode, and a repeated subcode under one code throws.
            this.subCodesThresholds = thresholds
                .Where(t => t.SubCode != null)
                .GroupBy(t => t.AlertCode)
                .ToDictionary(t => t.Key, t => t.ToDictionary(s => s.SubCode.Value, s => s));
        }


        public void AddLog(Log log)
        {
            // Each entry gets its own expiry, four hours after it is added.
            var timeout = TimeSpan.FromHours(4);

            var logs = this.logs.GetOrAdd(log.LogCode, _ => new List<(Log, DateTimeOffset)>());

            var now = DateTimeOffset.Now;

            lock (logs)
            {
                logs.Add(new(log, DateTimeOffset.Now + timeout));

                logs.RemoveAll(l => l.Item2 < now);

                // The cap removes only the first-added entry, which is enough because each call
                // adds just one.
                if (logs.Count > MAX_LOG_CODES)
                {
                    logs.RemoveAt(0);
                }
            }
        }

        public void SetDisplays(IEnumerable<DisplayDefinition> displays)
        {
            this.displays = displays.ToList();
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue guard turns repeated Dispose calls into no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Cancel must run before Dispose, because calling Cancel on a disposed source
                    // throws ObjectDisposedException.
                    cancellationTokenSource.Cancel();
                    cancellationTokenSource.Dispose();
                    sha256.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
