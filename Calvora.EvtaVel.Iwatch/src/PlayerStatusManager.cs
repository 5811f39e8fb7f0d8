/*
 * Watches a player's health history and turns threshold breaches into alerts for the server.
 * StartLoop runs a background pass every five seconds; each pass calls ValidatePlayerHealthsAsync
 * only after processPlayerHealths has been set. A pass copies the health list, runs only the
 * checks that have an entry in the threshold dictionaries, and adds any alerts to one list. It
 * then compares that list with previouslyActiveAlerts to find resolved alerts. Each alert key is
 * sent at most once per five minutes, using lastAlertsSent.
 */
using Microsoft.Extensions.Logging;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.Common.Hardware.Display;
using Calvora.Common.Logging;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using Calvora.EvtaVel.Display;
using System.Security.Cryptography;

namespace Calvora.EvtaVel.Iwatch;

public partial class PlayerStatusManager : IDisposable
{
  private const int MAX_LOG_CODES = 100;
  private readonly IServerAccess serverAccess;
  private readonly ILogger logger;
  private List<PlayerHealth> playerHealths = [];
  private List<DisplayMonitoringValues> displayMonitoringValues = [];
  private List<ScreenshotInfo> screenshotInfos = [];
  private Task? task = null;
  private bool processPlayerHealths = false;
  private TimeSpan playerHealthTtl = TimeSpan.FromDays(3);
  private TimeSpan displayMonitorValuesTtl = TimeSpan.FromDays(3);
  private TimeSpan screenshotsInfosTtl = TimeSpan.FromDays(3);
  /// <summary>
  /// Both dictionaries are keyed by alert code and may be null or empty; a pass does nothing unless
  /// at least one of them has entries. subCodesThresholds adds an inner key per sub-code, used here
  /// for display sensors.
  /// </summary>
  private Dictionary<AlertCode, ThresholdsConfigurationThreshold>? thresholds; private Dictionary<AlertCode, Dictionary<int, ThresholdsConfigurationThreshold>>? subCodesThresholds;
  private List<EvtaVel.Display.DisplayDefinition>? displays;
  /// <summary>
  /// Alerts reported to the server and not yet reported as resolved, keyed by code and unique
  /// identifier so that one code can be active for several displays at once.
  /// </summary>
  private HashSet<(AlertCode, string)> previouslyActiveAlerts = [];
  private ConcurrentDictionary<LogCode, List<(Log log, DateTimeOffset)>> logs = [];
  private bool disposedValue;
  private readonly SHA256 sha256;
  private readonly CancellationTokenSource cancellationTokenSource = new();
  /// <summary>
  /// Time each alert key, from GetKey, was last sent. Entries are overwritten after each send and
  /// are never removed here.
  /// </summary>
  private readonly Dictionary<string, DateTimeOffset> lastAlertsSent = new();


  public PlayerStatusManager(IServerAccess serverAccess, ILogger logger)
  {
    this.serverAccess = serverAccess;
    this.logger = logger;
    sha256 = SHA256.Create();
  }

  public void StartLoop()
  {
    // Calling StartLoop twice starts only one loop.
    if (task is not null)
    {
      return;
    }

    task = Task.Run(async () =>
    {
      while (!cancellationTokenSource.IsCancellationRequested)
      {
        try
        {
          // The flag gates the work, so a pass only happens after new data has arrived; otherwise
          // the loop just waits another five seconds.
          if (processPlayerHealths)
          {
            await ValidatePlayerHealthsAsync().ConfigureAwait(false);
          }
        }
        catch (Exception ex)
        {
          // A failure while logging is swallowed so that the loop keeps running after any
          // exception.
          try
          {
            logger.LogError(ex.Message + Environment.NewLine + ex.StackTrace);
          }
          catch (Exception) { }
        }
        await Task.Delay(5_000).ConfigureAwait(false);
      }
    });
  }

  public async Task ValidatePlayerHealthsAsync()
  {
    // The flag is cleared before validating, so data that arrives during this pass sets it again
    // and triggers the next pass.
    processPlayerHealths = false;
    if (!(thresholds?.Count > 0) && !(subCodesThresholds?.Count > 0))
    {
      return;
    }

    // Checks read this copy rather than the shared field, so the list can change during the awaits
    // below. With fewer than two entries lastSynced is null; with none, last is null too.
    var playerHealthsSnapshot = playerHealths.ToList();
    var last = playerHealthsSnapshot.LastOrDefault();

    PlayerHealth? lastSynced = playerHealthsSnapshot.SkipLast(1).LastOrDefault();

    List<PlayerAlert> alerts = [];
    List<(AlertCode, string)> resolvedAlerts = [];

    if (thresholds?.ContainsKey(AlertCode.CpuLoad) == true)
    {
      ValidateCpuLoad(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.CpuTemp) == true)
    {
      ValidateCpuTemp(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.InputVoltage) == true)
    {
      ValidateInputVoltage(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.FreeMemory) == true)
    {
      ValidateMemoryUsage(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.FreeHardDisk) == true)
    {
      ValidateHardDiskSpace(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.HasSystemNotifications) == true)
    {
      ValidateSystemNotifications(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.SystemUpgradePending) == true)
    {
      ValidateSystemUpgradePending(playerHealthsSnapshot, last, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.TimeDifference) == true)
    {
      ValidateTimeDifference(playerHealthsSnapshot, alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.DataProviderFallback) == true)
    {
      ValidateDataProviderFallback(alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.ExternalDataDownloadFailed) == true)
    {
      ValidateExternalDataDownloadFailed(alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.FailedContentUpdates) == true)
    {
      ValidateFailedContentUpdates(alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.RenderProcessCrash) == true)
    {
      ValidateRenderProcessCrash(alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.IClientFailedToStart) == true)
    {
      ValidateIClientFailedToStart(alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.UnstableSignalConnection) == true)
    {
      ValidateSignalRStatusChange(alerts);
    }

    if (thresholds?.ContainsKey(AlertCode.WebClipFailedToOpen) == true)
    {
      ValidateWebClipFailedToOpen(alerts);
    }

    if (displays is not null)
    {
      if (thresholds?.ContainsKey(AlertCode.FailedDisplayStart) == true)
      {
        ValidateFailedDisplayStarts(alerts);
      }

      if (thresholds?.ContainsKey(AlertCode.DisplayCountMismatch) == true)
      {
        ValidateDisplayCountMismatch(playerHealthsSnapshot, last, alerts);
      }

      foreach (var display in displays)
      {
        // Only this display's screenshot entries are kept, in their stored order, so the last one
        // is taken as the newest.
        var displayViewsScreenshotInfos = screenshotInfos.Where(s => s.DisplayId == display.Id).ToList();
        var lastScreenshotInfo = displayViewsScreenshotInfos.LastOrDefault();
        if (thresholds?.ContainsKey(AlertCode.AppNotVisible) == true)
        {
          ValidateAppNotVisible(playerHealthsSnapshot, last, alerts, display);
        }

        if (thresholds?.ContainsKey(AlertCode.DisplayFrozen) == true && lastScreenshotInfo is not null)
        {
          ValidateDisplayFrozen(alerts, display, displayViewsScreenshotInfos, lastScreenshotInfo);
        }

        // Unlike the other checks, this one looks in subCodesThresholds and only applies to
        // displays with a ComConfig model other than None.
        if (display.ComConfig != EDisplayModel.None && subCodesThresholds.ContainsKey(AlertCode.DisplaySensors))
        {
          ValidateDisplayMonitoring(alerts, display, playerHealthsSnapshot);
        }
      }
    }

    // The newest health entry is sent straight away when the upgrade schedule differs from the
    // entry before it, whether or not any alerts follow.
    if (lastSynced != null && last.UpgradeScheduledAt != lastSynced.UpgradeScheduledAt)
    {
      await serverAccess.SendPlayerHealthAsync(last).ConfigureAwait(false);
    }

    // Iterates over a copy because entries are removed from the set inside the loop. An alert that
    // no check raised in this pass counts as resolved.
    foreach (var key in previouslyActiveAlerts.ToList())
    {
      if (!alerts.Any(a => a.AlertCode == key.Item1 && a.UniqueIdentifier == key.Item2))
      {
        resolvedAlerts.Add(key);
        previouslyActiveAlerts.Remove(key);
      }
    }

    if (!alerts.Any() && !resolvedAlerts.Any())
    {
      return;
    }

    logger.LogInformation("Active alerts: " + JsonConvert.SerializeObject(alerts));
    logger.LogInformation("Resolved alerts: " + JsonConvert.SerializeObject(resolvedAlerts));

    var now = DateTimeOffset.Now;
    var fiveMinutesAgo = now.AddSeconds(-300);

    // Throttle per alert key: an alert sent at t=0 s is skipped at t=120 s, because fiveMinutesAgo
    // is t=-180 s and 0 is not earlier. At t=305 s, fiveMinutesAgo is t=5 s, 0 < 5, so it is sent
    // again. Keys never sent always pass.
    var alertsToSend = alerts.Where(a => !lastAlertsSent.TryGetValue(a.GetKey(), out var lastSent) || lastSent < fiveMinutesAgo).ToList();

    if (!alertsToSend.Any() && !resolvedAlerts.Any())
    {
      return;
    }

    logger.LogInformation("Sending alerts: " + JsonConvert.SerializeObject(alertsToSend));
    logger.LogInformation("Sending resolved alerts: " + JsonConvert.SerializeObject(resolvedAlerts));
    // Resolved alerts are never throttled. All active and resolved alerts go in one payload.
    await serverAccess.SendAlertsAsync(new AlertPayload
    {
      ActiveAlerts = alertsToSend,
      ResolvedAlerts = resolvedAlerts.Select(a => new KeyValuePair<AlertCode, string>(a.Item1, a.Item2)).ToList()
    }).ConfigureAwait(false);


    // Send times are recorded only after SendAlertsAsync returns, so if the send throws, the
    // alerts stay eligible on the next pass.
    foreach (var a in alertsToSend)
    {
      lastAlertsSent[a.GetKey()] = now;
    }

    foreach (var alertMessage in alertsToSend)
    {
      // Only alerts that were actually sent become tracked. An alert that is active but throttled
      // is not added here.
      var key = (alertMessage.AlertCode, alertMessage.UniqueIdentifier);
      if (!previouslyActiveAlerts.Contains(key))
      {
        previouslyActiveAlerts.Add(key);
      }
    }
  }

  #region Validation methods

  /// <summary>
  /// Raises an alert when GetCriticalDurationOfStatus returns a value, or when GetDurationOfStatus
  /// returns a duration that reaches threshold.Duration (a null Duration accepts any duration). The
  /// new alert is added to alerts and also returned, so the caller can fill in values that depend
  /// on its type.
  /// </summary>
  private AlertType? ValidateAlertFromPlayerHealthWithNumericThreshold<AlertType>(IEnumerable<PlayerHealth> playerHealths, ThresholdsConfigurationThreshold threshold, Func<PlayerHealth, long?> predicate, List<PlayerAlert> alerts, bool ignoreNullValues = false) where AlertType : PlayerAlert, new()
  {
    var codeDuration = GetDurationOfStatus(playerHealths, predicate, threshold, out var thresholdValue, ignoreNullValues);
    var codeCriticalDuration = GetCriticalDurationOfStatus(playerHealths, predicate, threshold, out var criticalThreshold, ignoreNullValues);
    if (codeCriticalDuration is not null || (codeDuration is not null && (threshold.Duration == null || (codeDuration >= threshold.Duration))))
    {
      // The start date comes from the normal duration and falls back to the critical one when the
      // normal duration is null.
      var date = DateTimeOffset.Now.Subtract(codeDuration ?? codeCriticalDuration!.Value);
      // Example: duration 20 min with CriticalDuration 15 min puts the critical start 15 min after
      // the start, i.e. now minus 5 min. If CriticalDuration is null the lifted comparison is
      // false, so the critical duration is used if present, else null.
      var alert = new AlertType
      {
        LocalStartDate = date,
        Threshold = thresholdValue,
        CriticalStartDate = codeDuration > threshold.CriticalDuration
               ? date.Add(threshold.CriticalDuration!.Value)
               : codeCriticalDuration is not null ? DateTimeOffset.Now.Subtract(codeCriticalDuration.Value) : null,
        CriticalThreshold = criticalThreshold,
      };
      alerts.Add(alert);
      return alert;
    }

    return default;
  }

  /// <summary>
  /// Works like the numeric variant but only calls the single-argument GetDurationOfStatus, so the
  /// alert carries no threshold values. The critical start is set only when the duration exceeds
  /// CriticalDuration.
  /// </summary>
  private AlertType? ValidateAlertFromPlayerHealthWithBooleanThreshold<AlertType>(IEnumerable<PlayerHealth> playerHealths, ThresholdsConfigurationThreshold threshold, Func<PlayerHealth, bool> predicate, List<PlayerAlert> alerts) where AlertType : PlayerAlert, new()
  {
    var codeDuration = GetDurationOfStatus(playerHealths, predicate);
    if (codeDuration is not null && (threshold.Duration == null || (codeDuration >= threshold.Duration)))
    {
      var date = DateTimeOffset.Now.Subtract(codeDuration.Value);
      var alert = new AlertType
      {
        LocalStartDate = date,
        CriticalStartDate = codeDuration > threshold.CriticalDuration ? date.Add(threshold.CriticalDuration!.Value) : null,
      };
      alerts.Add(alert);
      return alert;
    }

    return default;
  }

  private void ValidateCpuLoad(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
  {
    var threshold = thresholds![AlertCode.CpuLoad];
    // Load averages are rounded to whole numbers before comparison, and a missing reading yields
    // null. ignoreNullValues is left at false.
    var calert = ValidateAlertFromPlayerHealthWithNumericThreshold<CpuLoadPlayerAlert>(playerHealths, threshold, (h) =>
    {
      if (h.LoadAverageCpu == null)
      {
        return null;
      }

      return (long)Math.Round(h.LoadAverageCpu.Value);
    }, alerts);
    if (calert != null)
    {
      // The reported value is the latest reading rounded the same way, and that reading must not
      // be null.
      calert.Value = (long)Math.Round(last.LoadAverageCpu!.Value);
    }
  }

  private void ValidateCpuTemp(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
  {
    var threshold = thresholds![AlertCode.CpuTemp];
    var calert = ValidateAlertFromPlayerHealthWithNumericThreshold<CpuTempPlayerAlert>(playerHealths, threshold, (h) =>
    {
      if (h.CPUTemperature == null)
      {
        return null;
      }

      // Temperature is floored, not rounded: 71.9 compares as 71.
      return (long)Math.Floor(h.CPUTemperature.Value);
    }, alerts);
    if (calert != null)
    {
      calert.Value = (long)Math.Floor(last.CPUTemperature!.Value);
    }
  }

  private void ValidateInputVoltage(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
  {
    var threshold = thresholds![AlertCode.InputVoltage];
    var calert = ValidateAlertFromPlayerHealthWithNumericThreshold<InputVoltagePlayerAlert>(playerHealths, threshold, (h) =>
    {

      if (h.InputVoltage == null)
      {
        return null;
      }

      // Voltage is compared in hundredths: 12.345 floors to 1234, so thresholds for this code are
      // in the same scaled unit.
      return (long)Math.Floor(h.InputVoltage.Value * 100);
    }, alerts);
    if (calert != null)
    {
      calert.Value = (long)Math.Floor(last.InputVoltage!.Value * 100);
    }
  }

  private void ValidateMemoryUsage(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
  {
    var threshold = thresholds![AlertCode.FreeMemory];
    var calert = ValidateAlertFromPlayerHealthWithNumericThreshold<FreeMemoryPlayerAlert>(playerHealths, threshold, (h) =>
    {
      // Usage percent comes from GetRamUsageInPercent on each health entry, but the alert value
      // below reports the latest free RAM, not the percentage.
      return h.GetRamUsageInPercent();
    }, alerts);
    if (calert != null)
    {
      // FreeRam and TotalRam are multiplied by 1024 and rounded to whole numbers for the alert.
      calert.Value = (long)Math.Round(last.FreeRam * 1024);
      calert.TotalMemory = (long)Math.Round(last.TotalRam * 1024);
      // Keeps the five processes with the highest usage from the latest entry, largest first, or
      // fewer if fewer are listed.
      calert.MemoryUsagePerProcess = last.MemoryUsagePerProcess.OrderByDescending(p => p.Item2).Take(5).Select(p => KeyValuePair.Create(p.Item1, p.Item2)).ToList();
    }
  }
  #endregion
}
