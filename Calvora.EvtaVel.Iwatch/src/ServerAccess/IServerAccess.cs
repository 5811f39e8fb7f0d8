/*
 * Declares the contract a player agent uses to talk to a server: async reads of commands, display
 * schedule, display definitions, player configuration and alert thresholds, and async uploads of
 * screenshots, health, specs, command results, logs, monitoring values and alerts. Properties
 * expose the base address, the player identity and connection state.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Calvora.EvtaVel.Iwatch.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Products.Player.Alerts;

namespace Calvora.EvtaVel.Iwatch.ServerAccess
{
    public interface IServerAccess
    {

        string BaseUrl { get; }

        /// <summary>
        /// Unlike the other properties, this one is settable, so callers can change it on an
        /// existing instance.
        /// </summary>
        long PlayerId { get; set; }

        /// <summary>
        /// Get all commands from the server.
        /// </summary>
        Task<List<PlayerCommand>> GetAllCommandsForPlayerAsync(DateTimeOffset lastUpdate, bool allowsCache = true);

        Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffScheduleAsync(bool allowsCache = true);

        bool IsOffline { get; }

        /// <summary>
        /// Nullable, so callers must handle having no value.
        /// </summary>
        TimeSpan? TimeDifference { get; }

        Task SendScreenShotAsync(Stream content, string fileExtension, long? displayId = null, byte[]? hash = null, bool onDemand = false);

        Task SendPlayerHealthAsync(PlayerHealth playerHealth);

        Task SendPlayerSpecsAsync(PlayerAdvanceDetails playerAdvanceDetails);

        Task<ReadOnlyCollection<DisplayDefinition>> GetDisplaysForPlayerAsync(bool allowsCache = true);

        Task<IwatchPlayerConfig> GetIwatchPlayerConfigForPlayerAsync(bool allowsCache = true);

        Task<List<ThresholdsConfigurationThreshold>> GetAlertThresholdsForPlayerAsync(bool allowsCache = true);

        Task SendCommandResultAsync(IwatchCommandResult result, IWatchCommand command);

        Task SendLogFilesAsync(Stream stream);

        Task SendDisplayMonitoringValuesAsync(DisplayMonitoringValues values);

        /// <summary>
        /// Returns a bool result, unlike the plural log upload, which returns none.
        /// </summary>
        Task<bool> SendLogFileAsync(Stream stream, string type, DateOnly date);

        /// <summary>
        /// Declared directly rather than by extending IDisposable, so a using statement cannot take
        /// an IServerAccess-typed variable and callers must call this explicitly.
        /// </summary>
        void Dispose();

        Task SendAlertsAsync(AlertPayload alerts);
    }

}
