/*
 * Turns the shared logs map into player alerts for four checks: WebClip_FailedToOpen,
 * SignalR_StatusChange, Iclient_FailedToStart and RenderProcessHasExited. Each validator reads its
 * threshold from the shared thresholds map and keeps only entries newer than now minus the window.
 * It then asks ValidateThresholdByCount whether that count trips the threshold. On a match it gets
 * the start date from GetStartOfLogBaseAlert, works out a critical start date and appends an alert
 * to the caller's list. The web clip check does this once per SubjectEntityId; the other three
 * count all their entries together.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Products.Player.Alerts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Calvora.EvtaVel.Iwatch
{
    public partial class PlayerStatusManager : IDisposable
    {
        /// <summary>
        /// Raises at most one WebClipFailedToOpenAlert per SubjectEntityId that has entries inside
        /// the window.
        /// </summary>
        private void ValidateWebClipFailedToOpen(List<PlayerAlert> alerts)
        {
            var threshold = thresholds[AlertCode.WebClipFailedToOpen];
            // The window falls back to CriticalDuration when Duration is unset. If both are unset,
            // the check is skipped.
            var duration = threshold.Duration ?? threshold.CriticalDuration;

            // No matching log code or no window means there is nothing to count, so no alert is
            // added.
            if (!logs.TryGetValue(LogCode.WebClip_FailedToOpen, out var webClipLogs) || !duration.HasValue)
            {
                return;
            }

            var now = DateTimeOffset.Now;
            // The early return leaves duration with a value, so limit is never null here. For
            // example, a 10 minute window at 12:00 gives 11:50, and a log stamped exactly 11:50 is
            // excluded by the strict comparison below.
            DateTimeOffset? limit = duration is null ? null : now - duration.GetValueOrDefault();
            // Filtering before grouping means an entity with no recent entries gets no group, and
            // so no alert. Ordering first leaves each group's entries oldest first.
            var orderedLogs = webClipLogs.Where(l => l.log.SourceDate > limit).OrderBy(l => l.log.SourceDate).GroupBy(d => d.log.SubjectEntityId).ToList();
            // These groups hold every entry for each entity, including those older than the
            // window. They let GetStartOfLogBaseAlert look back before the window.
            var groupedLogs = webClipLogs.OrderBy(l => l.log.SourceDate).GroupBy(d => d.log.SubjectEntityId).ToDictionary(l => l.Key, l => l);

            foreach (var logGroup in orderedLogs)
            {
                var count = logGroup.Count();
                // The count is per entity, so failures spread across several entities do not add
                // up to one alert.
                var validation = ValidateThresholdByCount(count, threshold);
                if (validation)
                {
                    var startDate = GetStartOfLogBaseAlert(threshold, duration, logGroup, groupedLogs);
                    // The clock is read again after GetStartOfLogBaseAlert, so actualDuration is
                    // measured at the moment the alert is built.
                    now = DateTimeOffset.Now;
                    var actualDuration = now.Subtract(startDate);
                    // Url and the identifier come from the group's oldest entry in the window. The
                    // identifier is the SHA-256 of its UTF-8 SubjectDetail as uppercase hex with
                    // dashes removed, which is 64 characters. For CriticalStartDate, if startDate
                    // is 11:20, CriticalDuration is 30 minutes and now is 12:00, the elapsed 40
                    // minutes exceeds 30 and the result is 11:50. Otherwise the date of the entry
                    // at 1-based position CriticalMaxValue is used, so a value of 3 takes the
                    // third entry.
                    alerts.Add(new WebClipFailedToOpenAlert
                    {
                        LocalStartDate = startDate,
                        Value = count,
                        Threshold = threshold.MaxValue,
                        Url = logGroup.First().log.SubjectDetail,
                        CriticalThreshold = threshold.CriticalMaxValue,
                        UniqueIdentifier = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(logGroup.First().log.SubjectDetail))).Replace("-", String.Empty),
                        CriticalStartDate = threshold.CriticalDuration is not null && actualDuration > threshold.CriticalDuration
                          ? startDate.Add(threshold.CriticalDuration.Value)
                          : threshold.CriticalMaxValue is null ? null
                          : logGroup.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().log is { } log
                              ? log.SourceDate
                              : null
                    });
                }
            }
        }


        /// <summary>
        /// Counts every SignalR status change in the window, across all sources, and raises at most
        /// one UnstableSignalConnectionAlert.
        /// </summary>
        private void ValidateSignalRStatusChange(List<PlayerAlert> alerts)
        {
            var threshold = thresholds[AlertCode.UnstableSignalConnection];
            var duration = threshold.Duration ?? threshold.CriticalDuration;
            if (!logs.TryGetValue(LogCode.SignalR_StatusChange, out var signalRConnectionLogs) || !duration.HasValue)
            {
                return;
            }

            var now = DateTimeOffset.Now;
            DateTimeOffset? limit = duration is null ? null : now - duration.GetValueOrDefault();
            var orderedLogs = signalRConnectionLogs.OrderBy(l => l.log.SourceDate).ToList();
            // orderedLogs keeps the full history, sorted, for GetStartOfLogBaseAlert. logsInRange
            // is the sorted window that is counted.
            var logsInRange = orderedLogs.Where(l => l.log.SourceDate > limit).ToList();

            if (ValidateThresholdByCount(logsInRange.Count, threshold))
            {
                var startDate = GetStartOfLogBaseAlert(threshold, duration, logsInRange, orderedLogs);
                now = DateTimeOffset.Now;
                var actualDuration = now.Subtract(startDate);
                // A CriticalMaxValue of 0 makes Skip receive -1, which skips nothing and picks the
                // oldest entry in the window.
                alerts.Add(new UnstableSignalConnectionAlert
                {
                    LocalStartDate = startDate,
                    Value = logsInRange.Count,
                    Threshold = threshold.MaxValue,
                    CriticalThreshold = threshold.CriticalMaxValue,
                    CriticalStartDate = threshold.CriticalDuration is not null && actualDuration > threshold.CriticalDuration
                          ? startDate.Add(threshold.CriticalDuration.Value)
                          : threshold.CriticalMaxValue is null ? null
                          : logsInRange.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().log is { } log
                              ? log.SourceDate
                              : null
                });
            }
        }

        /// <summary>
        /// Applies the same window-and-count rule to client start failures, and also reports the
        /// newest failure's exception detail.
        /// </summary>
        private void ValidateIClientFailedToStart(List<PlayerAlert> alerts)
        {
            var threshold = thresholds[AlertCode.IClientFailedToStart];
            var duration = threshold.Duration ?? threshold.CriticalDuration;
            if (!logs.TryGetValue(LogCode.Iclient_FailedToStart, out var iClientStartErrorLogs) || !duration.HasValue)
            {
                return;
            }

            var now = DateTimeOffset.Now;
            DateTimeOffset? limit = duration is null ? null : now - duration.GetValueOrDefault();
            var orderedLogs = iClientStartErrorLogs.OrderBy(l => l.log.SourceDate).ToList();
            var logsInRange = orderedLogs.Where(l => l.log.SourceDate > limit).ToList();


            if (ValidateThresholdByCount(logsInRange.Count, threshold))
            {
                var startDate = GetStartOfLogBaseAlert(threshold, duration, logsInRange, orderedLogs);
                now = DateTimeOffset.Now;
                var actualDuration = now.Subtract(startDate);
                // The Exception value comes from the last, newest, entry in the window. It is null
                // when that entry has no "Exception" key.
                alerts.Add(new IClientFailedToStart
                {
                    LocalStartDate = startDate,
                    Value = logsInRange.Count,
                    Threshold = threshold.MaxValue,
                    Exception = logsInRange.Last().log.DetailsDictionnary.ContainsKey("Exception") ? logsInRange.Last().log.DetailsDictionnary["Exception"] : null,
                    CriticalThreshold = threshold.CriticalMaxValue,
                    CriticalStartDate = threshold.CriticalDuration is not null && actualDuration > threshold.CriticalDuration
                          ? startDate.Add(threshold.CriticalDuration.Value)
                          : threshold.CriticalMaxValue is null ? null
                          : logsInRange.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().log is { } log
                              ? log.SourceDate
                              : null,
                });
            }
        }

        /// <summary>
        /// Applies the same window-and-count rule to render process exits and raises at most one
        /// RenderProcessCrashAlert.
        /// </summary>
        private void ValidateRenderProcessCrash(List<PlayerAlert> alerts)
        {
            var threshold = thresholds[AlertCode.RenderProcessCrash];
            var duration = threshold.Duration ?? threshold.CriticalDuration;
            if (!logs.TryGetValue(LogCode.RenderProcessHasExited, out var renderProcessCrashLogs) || !duration.HasValue)
            {
                return;
            }

            var now = DateTimeOffset.Now;
            DateTimeOffset? limit = duration is null ? null : now - duration.GetValueOrDefault();
            var orderedLogs = renderProcessCrashLogs.OrderBy(l => l.log.SourceDate).ToList();
            var logsInRange = orderedLogs.Where(l => l.log.SourceDate > limit).ToList();

            if (ValidateThresholdByCount(logsInRange.Count, threshold))
            {
                var startDate = GetStartOfLogBaseAlert(threshold, duration, logsInRange, orderedLogs);
                now = DateTimeOffset.Now;
                var actualDuration = now.Subtract(startDate);
                // CriticalStartDate is null when neither CriticalDuration has elapsed since
                // startDate nor CriticalMaxValue is set.
                alerts.Add(new RenderProcessCrashAlert
                {
                    LocalStartDate = startDate,
                    Value = logsInRange.Count,
                    Threshold = threshold.MaxValue,
                    CriticalThreshold = threshold.CriticalMaxValue,
                    CriticalStartDate = threshold.CriticalDuration is not null && actualDuration > threshold.CriticalDuration
                          ? startDate.Add(threshold.CriticalDuration.Value)
                          : threshold.CriticalMaxValue is null ? null
                          : logsInRange.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().log is { } log
                              ? log.SourceDate
                              : null
                });
            }
        }
    }
}
