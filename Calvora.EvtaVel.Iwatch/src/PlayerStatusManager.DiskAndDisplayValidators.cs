/*
 * Raises player alerts for low free disk space, out-of-range display sensors, a frozen display
 * picture and a display window that is minimized or covered. Each validator reads its limits from
 * this.thresholds or this.subCodesThresholds and walks a history of health snapshots, screenshots
 * or display monitoring values, where the last element is treated as the newest reading.
 * Out-of-range durations from the GetDurationOfStatus overloads become start dates by subtracting
 * them from DateTimeOffset.Now, and critical start dates come from CriticalDuration. Alerts end up
 * in the caller's alerts list, either added here or through the shared
 * ValidateAlertFromPlayerHealth helpers that receive that list.
 */
using Calvora.Common.Extensions;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Calvora.EvtaVel.Iwatch
{
    public partial class PlayerStatusManager : IDisposable
    {
        /// <summary>
        /// Looks at most at the first two drives, and only those present in the newest snapshot;
        /// each checked drive can yield its own alert, told apart by UniqueIdentifier.
        /// </summary>
        private void ValidateHardDiskSpace(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts)
        {
            ThresholdsConfigurationThreshold threshold = this.thresholds[AlertCode.FreeHardDisk];

            // The history is narrowed to snapshots that have a drive at this index, so older
            // snapshots that reported fewer drives are left out instead of failing on the index.
            void ValidateHardDisk(int index)
            {
                // The selector reads the same index in every snapshot, so the check relies on
                // drives keeping their order between snapshots.
                FreeHardDiskPlayerAlert alert = this.ValidateAlertFromPlayerHealthWithNumericThreshold<FreeHardDiskPlayerAlert>(playerHealths.Where(h => h.DrivesInfo?.Count > index), threshold, h => h.DrivesInfo[index].AvailableFreeSpace, alerts, false);
                if (alert != null)
                {
                    // Value and the drive details are overwritten with the newest snapshot's
                    // readings for this index.
                    alert.Value = last.DrivesInfo[index].AvailableFreeSpace;
                    alert.TotalSpace = last.DrivesInfo[index].TotalSize;
                    // Index 0 gives "Hdd1" and index 1 gives "Hdd2".
                    alert.UniqueIdentifier = $"Hdd{index + 1}";
                    alert.DiskName = last.DrivesInfo[index].Name;
                    alert.DiskLabel = last.DrivesInfo[index].VolumeLabel;
                }
            }

            // The index must exist in the newest snapshot because the alert details read
            // last.DrivesInfo[index]; a null DrivesInfo makes the lifted comparison false, so no
            // drive is checked.
            if (last.DrivesInfo?.Count > 0) ValidateHardDisk(0);
            if (last.DrivesInfo?.Count > 1) ValidateHardDisk(1);
        }

        /// <summary>
        /// Builds at most one DisplaySensorsAlert for the display, listing every sensor subcode
        /// whose readings stayed out of range long enough or reached critical.
        /// </summary>
        private void ValidateDisplayMonitoring(List<PlayerAlert> alerts, DisplayDefinition display, IEnumerable<PlayerHealth> playerHealths)
        {
            IEnumerable<DisplayMonitoringValues> displayMonitoringValues;
            if (display.ComConfig == Calvora.Common.Hardware.Display.EDisplayModel.RoomAlert)
            {
                // This query is lazy, so each later Any, Where or Last runs it again over
                // playerHealths and builds new objects.
                displayMonitoringValues = playerHealths
                    .Where(h => h.DisplaySensorStatus.HasValue)
                    .Select(h =>
                    {
                        return new DisplayMonitoringValues()
                        {
                            OperationStatus = h.DisplaySensorStatus.Value,
                            Type = Calvora.Common.Hardware.Display.EDisplayModel.RoomAlert,
                            InternalTemperature = h.InternalTemperature,
                            ExternalTemperature = h.AmbientTemperature,
                            Humidity = h.AmbientHumidity,
                            Dewpoint = h.AmbientDewPoint,
                            BatteryChargeLevel = h.BatteryChargeLevel,
                            CaptureDate = h.SnapshotTime,
                        };
                    });
            }
            else
            {
                // Non-RoomAlert displays use the monitoring values already stored on this instance
                // for this display id.
                displayMonitoringValues = this.displayMonitoringValues.Where(v => v.DisplayId == display.Id);
            }

            // With no readings at all, nothing is evaluated and no alert is added.
            if (!displayMonitoringValues.Any()) return;

            //Només els que hem pogut connectar amb el Display, si no, no els comparem
            List<DisplayMonitoringValues> displaysWithoutUnknowns = displayMonitoringValues.Where(v => v.OperationStatus == DisplaySensorStatusResponse.OK || v.OperationStatus == DisplaySensorStatusResponse.COMM_SCREEN_UNIT_BROKEN).ToList();


            // Per-subcode thresholds for display sensors, keyed by the integer subcode.
            Dictionary<int, ThresholdsConfigurationThreshold> alertThresholds = this.subCodesThresholds[AlertCode.DisplaySensors];

            //Si encara no hi ha alert Fired, associem l'inici de l'alerta a la data de l'inici
            DateTimeOffset? alertTimeReference = null;
            //Si encara no hi ha alert critical Fired, associem l'inici de l'alerta a la data de l'inici + critical duration
            DateTimeOffset? criticalAlertTimeReference = null;

            // One entry per subcode that trips; an empty list at the end means no alert.
            List<ThresholdValue> thresholdValues = new List<ThresholdValue>();

            // Ordering by SubCode fixes the order of the OverThresholds entries in the alert.
            foreach (ThresholdsConfigurationThreshold threshold in alertThresholds.Values.OrderBy(t => t.SubCode))
            {
                DisplaySensorsAlertSubCode subCode = (DisplaySensorsAlertSubCode)threshold.SubCode.Value;
                // Only Status uses the filtered readings, and it falls back to all readings when
                // none were OK or COMM_SCREEN_UNIT_BROKEN.
                IEnumerable<DisplayMonitoringValues> values = subCode == DisplaySensorsAlertSubCode.Status && displaysWithoutUnknowns.Any() ? displaysWithoutUnknowns : displayMonitoringValues;

                Func<DisplayMonitoringValues, long?> mathFunc;
                switch (subCode)
                {
                    case DisplaySensorsAlertSubCode.Status:
                        // The range is written into the stored threshold object, so it stays
                        // changed for later calls too.
                        threshold.MinValue = DisplaySensorStatusResponse.COMM_SCREEN_UNIT_BROKEN.ToIntRepresentation();
                        threshold.MaxValue = DisplaySensorStatusResponse.COMM_SCREEN_UNIT_BROKEN.ToIntRepresentation();
                        mathFunc = h => (long)h.OperationStatus;
                        break;
                    case DisplaySensorsAlertSubCode.InternalTemperature:
                        // Readings become fixed-point hundredths: 23.456 becomes 2345, and
                        // Math.Floor rounds negatives down, so -1.234 becomes -124.
                        mathFunc = h => h.InternalTemperature.HasValue ? (long?)Math.Floor(h.InternalTemperature.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.ExternalTemperature:
                        mathFunc = h => h.ExternalTemperature.HasValue ? (long?)Math.Floor(h.ExternalTemperature.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.Humidity:
                        mathFunc = h => h.Humidity.HasValue ? (long?)Math.Floor(h.Humidity.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.DewPoint:
                        mathFunc = h => h.Dewpoint.HasValue ? (long?)Math.Floor(h.Dewpoint.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.CpuTemperature:
                        mathFunc = h => h.CpuTemperature.HasValue ? (long?)Math.Floor(h.CpuTemperature.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.BatteryTemperature:
                        mathFunc = h => h.BatteryTemperature.HasValue ? (long?)Math.Floor(h.BatteryTemperature.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.BatteryChargeLevel:
                        // Charge level is scaled by 10000: 0.8734 becomes 8734 and is reported
                        // later as 87.34 after the division by 100.
                        mathFunc = h => h.BatteryChargeLevel.HasValue ? (long?)Math.Floor(h.BatteryChargeLevel.Value * 100_00) : null;
                        break;
                    case DisplaySensorsAlertSubCode.ChargerTemperature:
                        mathFunc = h => h.ChargerTemperature.HasValue ? (long?)Math.Floor(h.ChargerTemperature.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.BatteryMinVoltage:
                        mathFunc = h => h.BatteryMinVoltage.HasValue ? (long?)Math.Floor(h.BatteryMinVoltage.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.BatteryMaxVoltage:
                        mathFunc = h => h.BatteryMaxVoltage.HasValue ? (long?)Math.Floor(h.BatteryMaxVoltage.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.BatteryVoltage:
                        mathFunc = h => h.BatteryVoltage.HasValue ? (long?)Math.Floor(h.BatteryVoltage.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.LoadPower:
                        mathFunc = h => h.LoadPower.HasValue ? (long?)Math.Floor(h.LoadPower.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.SolarPanelPower:
                        mathFunc = h => h.SolarPanelPower.HasValue ? (long?)Math.Floor(h.SolarPanelPower.Value * 100) : null;
                        break;
                    case DisplaySensorsAlertSubCode.IsWet:
                        // True maps to 1 and false to 0, and the range is pinned to 0..0, the
                        // value of false.
                        threshold.MinValue = 0;
                        threshold.MaxValue = 0;
                        mathFunc = h => h.IsWet.HasValue ? (long?)(h.IsWet.Value ? 1 : 0) : null;
                        break;
                    case DisplaySensorsAlertSubCode.IsDoorOpened:
                        threshold.MinValue = 0;
                        threshold.MaxValue = 0;
                        mathFunc = h => h.IsDoorOpened.HasValue ? (long?)(h.IsDoorOpened.Value ? 1 : 0) : null;
                        break;
                    // Subcodes without a selector are skipped.
                    default:
                        mathFunc = null;
                        break;
                }

                if (mathFunc == null)
                {
                    continue;
                }

                // Both helpers get the same readings and selector; the limits they applied come
                // back through the out parameters for the alert entry.
                TimeSpan? totalOutStatusDuration = GetDurationOfStatus(values, mathFunc, threshold, out long? thresholdValue);
                TimeSpan? totalCriticalStatusDuration = GetCriticalDurationOfStatus(values, mathFunc, threshold, out long? criticalThresholdValue);
                // A subcode is skipped unless it reached critical, or was out of range for at
                // least Duration; a null Duration accepts any out-of-range time.
                if (totalCriticalStatusDuration == null && (totalOutStatusDuration == null || (threshold.Duration != null && totalOutStatusDuration < threshold.Duration)))
                {
                    continue;
                }

                // Value comes from the newest reading and is divided by 100 back to its unit; a
                // null threshold stays null through the lifted decimal division.
                thresholdValues.Add(new ThresholdValue()
                {
                    SubCode = (int)subCode,
                    Value = mathFunc(values.Last()).Value / 100m,
                    Threshold = thresholdValue / 100m,
                    CriticalThreshold = criticalThresholdValue / 100m
                });

                // The out-of-range duration is preferred; the critical duration only dates the
                // start when the former is null.
                DateTimeOffset thresholdAlertTimeReference = DateTimeOffset.Now.Subtract(totalOutStatusDuration ?? totalCriticalStatusDuration.Value);
                // The alert start is the earliest start over all tripped subcodes.
                if (alertTimeReference == null || thresholdAlertTimeReference < alertTimeReference)
                {
                    alertTimeReference = thresholdAlertTimeReference;
                }

                // Example: out of range for 30 minutes with CriticalDuration 20 minutes gives
                // start now minus 30 and critical start now minus 10; otherwise a measured
                // critical duration dates it directly.
                DateTimeOffset? thresholdAlertCriticalTimeReference = threshold.CriticalDuration != null && totalOutStatusDuration > threshold.CriticalDuration
                    ? thresholdAlertTimeReference.Add(threshold.CriticalDuration.Value)
                    : totalCriticalStatusDuration != null ? DateTimeOffset.Now.Subtract(totalCriticalStatusDuration.Value) : null;
                // Like the start, the critical start keeps the earliest value over all subcodes.
                if (thresholdAlertCriticalTimeReference != null && (criticalAlertTimeReference == null || (thresholdAlertCriticalTimeReference < criticalAlertTimeReference)))
                {
                    criticalAlertTimeReference = thresholdAlertCriticalTimeReference;
                }
            }

            if (thresholdValues.Any())
            {
                // Value and DisplayType come from the newest monitoring reading, whichever
                // subcodes tripped.
                alerts.Add(new DisplaySensorsAlert
                {
                    LocalStartDate = alertTimeReference.Value,
                    Value = (long)displayMonitoringValues.Last().OperationStatus,
                    UniqueIdentifier = display.Id.ToString(),
                    DisplayId = display.Id,
                    DisplayName = display.Name,
                    DisplayType = displayMonitoringValues.Last().Type,
                    CriticalStartDate = criticalAlertTimeReference,
                    OverThresholds = thresholdValues
                });
            }
        }

        /// <summary>
        /// Flags a frozen display when recent screenshots keep the same hash as the latest one for
        /// long enough.
        /// </summary>
        private void ValidateDisplayFrozen(List<PlayerAlert> alerts, DisplayDefinition display, List<ScreenshotInfo> screenshots, ScreenshotInfo lastScreenshot)
        {
            ThresholdsConfigurationThreshold threshold = this.thresholds[AlertCode.DisplayFrozen];
            (TimeSpan?, int) results = this.GetDurationOfStatus(screenshots, screenshot => lastScreenshot.Hash.SequenceEqual(screenshot.Hash));
            TimeSpan? totalOutStatusDuration = results.Item1;
            int screenshotsWithSameHashCount = results.Item2;

            // At least three screenshots with the latest hash are needed, so one repeated frame
            // does not count as frozen.
            if (totalOutStatusDuration != null && screenshotsWithSameHashCount >= 3 && (threshold.Duration == null || totalOutStatusDuration >= threshold.Duration))
            {
                // The alert starts when the matching run began; the critical start is that start
                // plus CriticalDuration, only once the run exceeds it.
                DateTimeOffset alertTimeReference = DateTimeOffset.Now.Subtract(totalOutStatusDuration.Value);
                alerts.Add(new DisplayFrozenAlert
                {
                    LocalStartDate = alertTimeReference,
                    UniqueIdentifier = $"{display.Id}",
                    DisplayId = display.Id,
                    DisplayName = display.Name,
                    CriticalStartDate = threshold.CriticalDuration != null && totalOutStatusDuration > threshold.CriticalDuration ? alertTimeReference.Add(threshold.CriticalDuration.Value) : null
                });
            }
        }

        /// <summary>
        /// Flags the display window as not visible when, across the health history, a window titled
        /// for this display is minimized or overlapped by other windows.
        /// </summary>
        private void ValidateAppNotVisible(IEnumerable<PlayerHealth> playerHealths, PlayerHealth last, List<PlayerAlert> alerts, DisplayDefinition display)
        {
            ThresholdsConfigurationThreshold threshold = this.thresholds[AlertCode.AppNotVisible];
            // For display 7 this is "EvtaVel Display (7)". The closing parenthesis stops display
            // 71's window from matching.
            string windowName = $"EvtaVel Display ({display.Id})";

            // A snapshot counts as failing when any matching window is minimized or has at least
            // one overlapping window in the same snapshot.
            AppNotVisible alert = this.ValidateAlertFromPlayerHealthWithBooleanThreshold<AppNotVisible>(playerHealths, threshold, health => health.Windows.Any(iClientWindow => (iClientWindow.Title?.StartsWith(windowName) ?? false) && (iClientWindow.IsMinimized || iClientWindow.GetOverlappingWindows(health.Windows).Count > 0)), alerts);
            if (alert != null)
            {
                // The details come from the first matching window in the newest snapshot, which
                // may differ from the window that failed in older snapshots.
                Window window = last.Windows.First(w => w.Title?.StartsWith(windowName) ?? false);
                List<Window> overlappingWindows = window.GetOverlappingWindows(last.Windows);

                // 1 means minimized; 0 means visible but covered by the windows listed below.
                alert.Value = window.IsMinimized ? 1 : 0;
                alert.UniqueIdentifier = $"{display.Id}";
                // Only the titles of the overlapping windows are kept; a title can be null.
                alert.OverlappingWindows = overlappingWindows.Select(w => w.Title).ToList();
                alert.DisplayId = display.Id;
                alert.DisplayName = display.Name;
            }
        }
    }
}
