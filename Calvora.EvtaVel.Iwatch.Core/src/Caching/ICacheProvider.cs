/*
 * Declares a disposable store that persists and reloads player state: commands, configuration,
 * alert thresholds, display definitions and the display on/off schedule, each through a matching
 * Get and Save pair.
 */
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Products.Player;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Iwatch.Core.Caching
{
    public interface ICacheProvider:IDisposable
    {
        List<PlayerCommand> GetCommands();
        /// <summary>
        /// Save methods report the outcome as a bool, so a caller learns of a failed write from the
        /// return value.
        /// </summary>
        bool SaveCommands(List<PlayerCommand> commands);
        IwatchPlayerConfig GetConfiguration();
        bool SaveConfiguration(IwatchPlayerConfig iwatchPlayerConfig);
        List<ThresholdsConfigurationThreshold> GetAlertThresholds();
        bool SaveAlertThresholds(List<ThresholdsConfigurationThreshold> thresholds);
        List<DisplayDefinition> GetDisplays();
        bool SaveDisplays(List<DisplayDefinition> displays);
        PlayerDisplayOnOffSchedule GetDisplayOnOffSchedule();
        bool SaveDisplayOnOffSchedule(PlayerDisplayOnOffSchedule schedule);
    }
}
