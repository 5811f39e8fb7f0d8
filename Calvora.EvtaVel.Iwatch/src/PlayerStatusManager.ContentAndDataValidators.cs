/*
 * Turns buffered logs and player health snapshots into player alerts, each appended to a list the
 * caller supplies. Three log-based validators take a threshold from `thresholds` and a time window
 * from `Duration`, or `CriticalDuration` when `Duration` is null. They count the `(Log,
 * DateTimeOffset)` entries in `logs` under their `LogCode` that fall inside the window: all
 * together, per `SubjectDetail`, or per `SubjectEntityId`. When `ValidateThresholdByCount` accepts
 * a count, they take a start date from `GetStartOfLogBaseAlert` and derive a critical start date.
 * Health-based checks either delegate to a boolean helper or measure how long the latest snapshots
 * have stayed outside critical bounds.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using System.Security.Cryptography;
using System.Text;

namespace Calvora.EvtaVel.Iwatch
{
    public partial class PlayerStatusManager : IDisposable
    {
        /// <summary>
        /// Produces at most one alert, built from every failed entity-update log in the window
        /// without grouping, and returns silently when there are no such logs or no window length.
        /// </summary>
        private void ValidateFailedContentUpdates(List<PlayerAlert> alerts)
        {
            ThresholdsConfigurationThreshold? threshold = this.thresholds[AlertCode.FailedContentUpdates];
            TimeSpan? intervalDuration = threshold.Duration ?? threshold.CriticalDuration;

            if (!logs.TryGetValue(LogCode.Iclient_Failed_EntityUpdate, out List<(Log, DateTimeOffset)>? values)
                || !intervalDuration.HasValue)
            {
                return;
            }

            DateTimeOffset now = DateTimeOffset.Now;
            // Example: a 30-minute window read at 12:00 gives a limit of 11:30, and an entry dated
            // exactly 11:30 is left out because the comparison below is strict.
            DateTimeOffset? limit = intervalDuration != null ? now - intervalDuration.Value : null;

            // `ordered` keeps entries of any age and is passed with the windowed list to
            // `GetStartOfLogBaseAlert`; the windowed list stays in date order, which the `Skip`
            // for the critical start date relies on.
            var ordered = values.OrderBy(l => l.Item1.SourceDate).ToList();
            var filtered = ordered.Where(l => (limit != null ? l.Item1.SourceDate > limit.Value : false)).ToList();

            if (ValidateThresholdByCount(filtered.Count, threshold))
            {
                DateTimeOffset startDate = GetStartOfLogBaseAlert(threshold, intervalDuration, filtered, ordered);

                now = DateTimeOffset.Now;
                TimeSpan duration = now.Subtract(startDate);

                // Each `ContentUpdates` key is the last dot-separated segment of the entity class
                // name plus the entity id, and its value is the `Exception` detail, else `Reason`,
                // else "Unknown reason". `CriticalStartDate` is start plus `CriticalDuration` once
                // that long has passed. Otherwise it is the date of the `CriticalMaxValue`-th
                // windowed entry: for 3, `Skip(2)` picks the third. With fewer entries,
                // `FirstOrDefault` yields a default tuple whose null `Item1` makes the date null.
                alerts.Add(new FailedContentUpdatesAlert
                {
                    LocalStartDate = startDate,
                    Value = filtered.Count,
                    Threshold = threshold.MaxValue,
                    ContentUpdates = filtered.TakeLast(10).Select(l =>
                        new KeyValuePair<string, string>($"{l.Item1.SubjectEntityType.ClassName.Split(".").Last()} {l.Item1.SubjectEntityId}",
                            l.Item1.DetailsDictionnary.ContainsKey("Exception") ? l.Item1.DetailsDictionnary["Exception"] :
                                l.Item1.DetailsDictionnary.ContainsKey("Reason") ? l.Item1.DetailsDictionnary["Reason"] : "Unknown reason")
                    ).ToList(),
                    CriticalThreshold = threshold.CriticalMaxValue,

                    CriticalStartDate = threshold.CriticalDuration != null && duration > threshold.CriticalDuration.Value ? startDate.Add(threshold.CriticalDuration.Value) :
                        (threshold.CriticalMaxValue != null ? filtered.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().Item1?.SourceDate : null)
                });
            }
        }

        /// <summary>
        /// Raises one alert per distinct `SubjectDetail` among windowed download failures, so each
        /// group's count is checked against the threshold on its own.
        /// </summary>
        private void ValidateExternalDataDownloadFailed(List<PlayerAlert> alerts)
        {
            ThresholdsConfigurationThreshold? threshold = this.thresholds[AlertCode.ExternalDataDownloadFailed];
            TimeSpan? intervalDuration = threshold.Duration ?? threshold.CriticalDuration;

            if (!logs.TryGetValue(LogCode.ExternalData_DownloadFailed, out var values) || !intervalDuration.HasValue)
            {
                return;
            }

            var success = logs.ContainsKey(LogCode.ExternalData_DownloadSuccess) ?
                logs[LogCode.ExternalData_DownloadSuccess].GroupBy(log => log.Item1.SubjectDetail)
                .ToDictionary(l => l.Key, l => l.First()) : new Dictionary<string, (Log, DateTimeOffset)>();

            // `intervalDuration` has a value past the early return, so `limit` is never null here.
            var limit = DateTimeOffset.Now - intervalDuration;

            // These are all failures regardless of age, grouped by SubjectDetail; this dictionary
            // is what GetStartOfLogBaseAlert receives.
            var allFailuresByUrl = values.OrderBy(l => l.Item1.SourceDate)
                .GroupBy(l => l.Item1.SubjectDetail).ToDictionary(l => l.Key, l => l);

            // Ordering before grouping keeps each group's entries in `SourceDate` order, which
            // `First` and the `Skip` for the critical start date depend on.
            var filteredAndGrouped = values.Where(l => l.Item1.SourceDate > limit).OrderBy(l => l.Item1.SourceDate)
                .GroupBy(l => l.Item1.SubjectDetail).ToList();

            foreach (var g in filteredAndGrouped)
            {
                int count = g.Count();

                if (ValidateThresholdByCount(count, threshold))
                {
                    DateTimeOffset startDate = this.GetStartOfLogBaseAlert(threshold,
                        intervalDuration, g, allFailuresByUrl);

                    DateTimeOffset now = DateTimeOffset.Now;
                    TimeSpan duration = now.Subtract(startDate);

                    // `UniqueIdentifier` is the SHA-256 of the UTF-8 `SubjectDetail`, written as
                    // 64 uppercase hex characters with the dashes removed, so the same detail
                    // always yields the same identifier.
                    alerts.Add(new ExternalDataDownloadFailedAlert()
                    {
                        LocalStartDate = startDate,
                        Value = count,
                        Threshold = threshold.MaxValue,
                        UniqueIdentifier = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(g.First().Item1.SubjectDetail))).Replace("-", string.Empty),
                        Url = g.First().Item1.SubjectDetail,
                        CriticalThreshold = threshold.CriticalMaxValue,
                        CriticalStartDate = threshold.CriticalDuration != null && duration > threshold.CriticalDuration.Value ? startDate.Add(threshold.CriticalDuration.Value) :
                        (threshold.CriticalMaxValue != null ? g.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().Item1?.SourceDate : null)
                    });
                }
            }
        }

        /// <summary>
        /// Follows the download-failure pattern, but groups fallback logs by `SubjectEntityId`,
        /// uses that id as text for the identifier, and names the alert from the first entry's
        /// `SubjectDetail`.
        /// </summary>
        private void ValidateDataProviderFallback(List<PlayerAlert> alerts)
        {
            ThresholdsConfigurationThreshold? threshold = this.thresholds[AlertCode.DataProviderFallback];
            TimeSpan? intervalDuration = threshold.Duration ?? threshold.CriticalDuration;

            if (!logs.TryGetValue(LogCode.DataProvider_GatheringFallback, out var values) || !intervalDuration.HasValue)
            {
                return;
            }

            DateTimeOffset now = DateTimeOffset.Now;
            var limit = intervalDuration != null ? now - intervalDuration.Value : (DateTimeOffset?)null;

            var filteredAndGrouped = values.Where(l => l.Item1.SourceDate > limit).OrderBy(l => l.Item1.SourceDate)
                .GroupBy(l => l.Item1.SubjectEntityId).ToList();

            // Unfiltered per-entity groups of every age; `GetStartOfLogBaseAlert` receives this
            // dictionary along with the windowed group.
            var ordered = values.OrderBy(l => l.Item1.SourceDate)
                .GroupBy(l => l.Item1.SubjectEntityId).ToDictionary(l => l.Key, l => l);

            foreach (var g in filteredAndGrouped)
            {
                int count = g.Count();

                if (ValidateThresholdByCount(count, threshold))
                {
                    DateTimeOffset startDate = this.GetStartOfLogBaseAlert(threshold,
                        intervalDuration, g, ordered);

                    now = DateTimeOffset.Now;
                    TimeSpan duration = now.Subtract(startDate);

                    alerts.Add(new DataProviderFallbackAlert()
                    {
                        LocalStartDate = startDate,
                        Value = count,
                        Threshold = threshold.MaxValue,
                        UniqueIdentifier = $"{g.First().Item1.SubjectEntityId}",
                        Name = g.First().Item1.SubjectDetail,
                        CriticalThreshold = threshold.CriticalMaxValue,
                        CriticalStartDate = threshold.CriticalDuration != null && duration > threshold.CriticalDuration.Value ? startDate.Add(threshold.CriticalDuration.Value) :
                        (threshold.CriticalMaxValue != null ? g.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().Item1?.SourceDate : null)
                    });
                }
            }
        }

        private void ValidateSystemUpgradePending(IEnumerable<PlayerHealth> playerHealths, PlayerHealth? last, List<PlayerAlert> alerts)
        {
            ThresholdsConfigurationThreshold? threshold = this.thresholds[AlertCode.SystemUpgradePending];
            // `GetValueOrDefault` counts a snapshot with no `RebootPendingForOsUpdates` value as
            // false.
            this.ValidateAlertFromPlayerHealthWithBooleanThreshold<SystemUpgradePendingPlayerAlert>(playerHealths, threshold,
                (h) => h.RebootPendingForOsUpdates.GetValueOrDefault(), alerts);
        }

        /// <summary>
        /// Measures how long the trailing run of snapshots has stayed outside the critical bounds,
        /// and reports which bound the final snapshot broke. Example: values 5, 120, 130, 140 with
        /// `CriticalMaxValue` 100 give a run of 140, 130, 120. The result is the time since the 120
        /// snapshot, with `failedThreshold` 100.
        /// </summary>
        private TimeSpan? GetCriticalDurationOfStatus(IEnumerable<PlayerHealth> playerHealths, Func<PlayerHealth, long?> predicate,
            ThresholdsConfigurationThreshold? threshold, out long? failedThreshold, bool ignoreNullValues = false)
        {
            // Walks backwards from the final element and stops at the first value inside the
            // bounds. The lifted comparisons are false for a null value or a null bound, so such a
            // snapshot also ends the run.
            List<PlayerHealth> invalids = playerHealths.Reverse().TakeWhile(h => ((ignoreNullValues || predicate(h) != null)
                && (predicate(h) < threshold.CriticalMinValue || predicate(h) > threshold.CriticalMaxValue))).ToList();

            if (invalids.Count == 0)
            {
                failedThreshold = null;
                return null;
            }

            // The final snapshot is the first member of the run, so its value lies beyond one
            // bound; the maximum is reported when it is above it, the minimum otherwise.
            long? check = predicate(playerHealths.Last());
            failedThreshold = check > threshold.CriticalMaxValue ? threshold.CriticalMaxValue : threshold.CriticalMinValue;
            // Because the list was built from the reversed sequence, its last element is the
            // earliest snapshot of the run, and the duration is measured from that snapshot's
            // time.
            return DateTimeOffset.Now - invalids.Last().SnapshotTime;
        }
    }
}
