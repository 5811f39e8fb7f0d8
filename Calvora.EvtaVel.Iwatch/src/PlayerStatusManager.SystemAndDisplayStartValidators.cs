using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch;
using Calvora.EvtaVel.Products.Player;
using System.Collections.Concurrent;
using Calvora.EvtaVel.Products.Player.Alerts;

namespace Calvora.EvtaVel.Iwatch;

public partial class PlayerStatusManager : IDisposable
{
    #region Validadores
    /// <summary>
    /// Validador das notificações de sistema do Player.
    /// </summary>
    private void ValidateSystemNotifications(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
    {
        // Obtém o threshold do alerta de notificações de sistema
        var threshold = thresholds[AlertCode.HasSystemNotifications];

        // Valida o alerta com o threshold obtido
        var alert = ValidateAlertFromPlayerHealthWithBooleanThreshold<HasSystemNotifications>(playerHealths, threshold, health => 
        {
            // Notifications with no expiration stay active; expired ones are ignored.
            return health.Notifications.Any(n => n.Expiration == null || n.Expiration > DateTimeOffset.Now);
        }, alerts);

        // Caso tenha alerta
        if (alert != null)
        {
            // Adiciona as notificações no alerta
            alert.Notifications = last.Notifications.Where(n => n.Expiration == null || n.Expiration > DateTimeOffset.Now).Select(w => $"{w.App}: {w.Text}").ToList();
        }
    }

    /// <summary>
    /// Validador da divergência entre a quantidade de telas que o player possui e a quantidade que deveria estar reportando.
    /// </summary>
    private void ValidateDisplayCountMismatch(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
    {
        // Pega a quantidade atual de displays do player
        var currentCount = (last.DisplayMonitor1 != null ? 1 : 0) + (last.DisplayMonitor2 != null ? 1 : 0) + (last.DisplayMonitor3 != null ? 1 : 0) + (last.DisplayMonitor4 != null ? 1 : 0);

        // Obtém o threshold do alerta de divergência entre a quantidade de telas que o player possui e a quantidade que deveria estar reportando
        var threshold = thresholds[AlertCode.DisplayCountMismatch];

        // Obtém a quantidade de displays esperados
        var expectedDisplays = displays.Count(d => d.Active && !d.IsVirtual);

        // Valida o alerta com o threshold obtido
        var alert = ValidateAlertFromPlayerHealthWithBooleanThreshold<DisplayCountMismatchAlert>(playerHealths, threshold, health => 
        {
            // Only four monitor slots are counted, and only too few displays raises the alert.
            return expectedDisplays > (health.DisplayMonitor1 != null ? 1 : 0) + (health.DisplayMonitor2 != null ? 1 : 0) + (health.DisplayMonitor3 != null ? 1 : 0) + (health.DisplayMonitor4 != null ? 1 : 0);
        }, alerts);

        // Caso tenha alerta
        if (alert != null)
        {
            // Preenche o valor atual
            alert.Value = currentCount;
            // Threshold carries the expected display count, not a configured limit.
            alert.Threshold = expectedDisplays;
        }
    }

    /// <summary>
    /// Validador da diferença de hora do Player em relação ao servidor.
    /// </summary>
    private void ValidateTimeDifference(IEnumerable<PlayerHealth> playerHealths, List<PlayerAlert> alerts)
    {
        // Obtém o threshold do alerta de diferença de hora do Player em relação ao servidor
        var threshold = thresholds[AlertCode.TimeDifference];

        // Pega o último tempo de diferença do player
        var timeDifference = playerHealths.LastOrDefault(h => h.TimeDifference.HasValue)?.TimeDifference;

        // Valida o alerta com o threshold obtido
        var alert = ValidateAlertFromPlayerHealthWithNumericThreshold<TimeDifferenceAlert>(playerHealths, threshold, health =>
        {
            if (health.TimeDifference != null)
            {
                // Truncated to whole seconds toward negative infinity, so -1.5 s becomes -2.
                return (long)Math.Floor(health.TimeDifference!.Value.TotalSeconds);
            }
            // Null means this sample has no time difference to check.
            return null;
        }, alerts, true);

        // Caso tenha alerta
        if (alert != null)
        {
            // Preenche o valor atual
            alert.Value = Convert.ToInt64(Math.Round(timeDifference!.Value.TotalMilliseconds));

            // Preenche o valor máximo
            alert.Threshold = threshold.MaxValue * 1000;
        }
    }

    /// <summary>
    /// Valida se a quantidade de erros obtida ultrapassa o limite de algum dos thresholds.
    /// </summary>
    private bool ValidateThresholdByCount(int count, ThresholdsConfigurationThreshold threshold)
    {
        // A limit that is null compares as false, so an unset critical count never triggers on its
        // own.
        return (count >= threshold.MaxValue) || (count >= threshold.CriticalMaxValue);
    }

    /// <summary>
    /// Finds the earliest point of a run of failures for one subject by checking the subject's full
    /// log history, not only the current window. Each log sets a lower bound of its own date minus
    /// the duration and counts the logs from that bound up to its own date. When the count reaches a limit, the
    /// earliest of those logs can become the start date.
    /// </summary>
    private DateTimeOffset GetStartOfLogBaseAlert<KeyType>(ThresholdsConfigurationThreshold threshold, TimeSpan? thresholdDuration, IGrouping<KeyType, (Log Log, DateTimeOffset CachedDate)> group, Dictionary<KeyType, IGrouping<KeyType, (Log Log, DateTimeOffset CachedDate)>> allLogs) where KeyType : notnull
    {
        // The key is present because the windowed groups come from the same logs grouped the same
        // way.
        var list = allLogs[group.Key].ToList();

        // The groups are ordered by date, so this is the earliest failure inside the current
        // window.
        var startDate = group.First().Log.SourceDate;

        // The scan direction does not change the result because only the minimum date is kept.
        for (var i = list.Count - 1; i >= 0; i--)
        {
            var current = list.ElementAt(i);
            var subLimit = (current.Log.SourceDate - thresholdDuration);
            // The count includes only logs up to the current one. For example, with a
            // 10-minute duration and a limit of 3, logs at 10:00, 10:05, 10:08 and 10:30 checked
            // from 10:08 give a bound of 9:58 and a count of 3, so the start becomes 10:00.
            var locaLogs = list.Where(l => l.Log.SourceDate > subLimit && l.Log.SourceDate <= current.Log.SourceDate).ToList();

            if (ValidateThresholdByCount(locaLogs.Count, threshold) && startDate > locaLogs.First().Log.SourceDate)
            {
                startDate = locaLogs.First().Log.SourceDate;
            }
        }
        return startDate;
    }

    private DateTimeOffset GetStartOfLogBaseAlert(ThresholdsConfigurationThreshold threshold, TimeSpan? thresholdDuration, List<(Log Log, DateTimeOffset CachedDate)> logs, List<(Log Log, DateTimeOffset CachedDate)> allLogs)
    {
        var startDate = logs.First().Log.SourceDate;

        for (var i = allLogs.Count() - 1; i >= 0; i--)
        {
            var current = allLogs.ElementAt(i);
            var subLimit = (current.Log.SourceDate - thresholdDuration);
            var locaLogs = allLogs.Where(l => l.Log.SourceDate > subLimit && l.Log.SourceDate <= current.Log.SourceDate).ToList();

            if (ValidateThresholdByCount(locaLogs.Count, threshold) && startDate > locaLogs.First().Log.SourceDate)
            {
                startDate = locaLogs.First().Log.SourceDate;
            }
        }
        return startDate;
    }

    /// <summary>
    /// Validador de falhas no inicio de telas
    /// </summary>
    private void ValidateFailedDisplayStarts(List<PlayerAlert> alerts)
    {
        // Obtém o threshold do alerta de telas não inicializadas
        var threshold = thresholds[AlertCode.FailedDisplayStart];

        // Obtém a duração
        var duration = threshold.Duration ?? threshold.CriticalDuration;

        // Se não tiver logs nem duração
        if (!logs.TryGetValue(LogCode.Logs_Display_FetchError, out var displayLogs) || duration is null)
        {
            // No alert is raised without error logs or without either duration configured.
            return;
        }

        // Pega o inicio da request
        var limit = DateTimeOffset.Now - duration;

        // Filtra somente os logs dentro da duração
        var localLogs = displayLogs.Where(l => l.Item1.SourceDate > limit).OrderBy(l => l.Item1.SourceDate).GroupBy(d => d.Item1.SubjectEntityId).ToList();

        // Faz o grupo por logs
        var allLogs = displayLogs.OrderBy(l => l.Item1.SourceDate).GroupBy(d => d.Item1.SubjectEntityId).ToDictionary(l => l.Key, l => l);

        // Faz a criação do alerta
        foreach (var group in localLogs)
        {
            // Caso tenha alerta
            if (ValidateThresholdByCount(group.Count(), threshold))
            {
                // Pega o inicio do log, considerando se há logs anteriores no mesmo período
                var startDate = GetStartOfLogBaseAlert(threshold, duration, group, allLogs);

                var logDuration = DateTimeOffset.Now.Subtract(startDate);

                // The display may not be known, which gives DisplayId 0 and a null name.
                var display = displays.FirstOrDefault(d => d.Id == group.Key);

                // CriticalStartDate is the start plus the critical duration once that much time
                // has passed. Otherwise it is the date of the Nth failure in the window, where N
                // is the critical count; for example, a count of 5 skips 4 logs. It is null when
                // there are fewer logs than that.
                alerts.Add(new FailedDisplayStartAlert
                {
                    LocalStartDate = startDate,
                    Value = group.Count(),
                    Threshold = threshold.MaxValue,
                    DisplayId = display?.Id ?? 0L,
                    DisplayName = display?.Name,
                    CriticalThreshold = threshold.CriticalMaxValue,
                    CriticalStartDate = (threshold.CriticalDuration is not null && logDuration > threshold.CriticalDuration) ?
                                                startDate.Add(threshold.CriticalDuration.Value) :
                                                (threshold.CriticalMaxValue is null ?
                                                    null :
                                                    group.Skip((int)threshold.CriticalMaxValue.Value - 1).FirstOrDefault().Item1?.SourceDate),
                });
            }
        }
    }
    #endregion
}
