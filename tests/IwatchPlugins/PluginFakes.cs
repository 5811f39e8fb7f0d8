/*
 * Test doubles for the iwatch plug-ins. RecordingServerAccess returns whatever Schedule a test
 * assigns and appends each health report, spec report, monitoring value set and alert payload to
 * Sent; every other call returns an empty result or completes at once. RecordingScheduler records
 * only the type and subtype of each registration and returns a fresh key, so a test dispatches the
 * events itself and then checks both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;

namespace Program.Tests.IwatchPlugins
{
    /// <summary>
    /// Server access that hands out a set schedule and keeps what the plug-ins send.
    /// </summary>
    internal sealed class RecordingServerAccess : IServerAccess
    {
        /// <summary>
        /// Returned unchanged by GetPlayerDisplayOnOffScheduleAsync and null unless a test sets it.
        /// </summary>
        public PlayerDisplayOnOffSchedule Schedule;
        /// <summary>
        /// Written under a lock on the list itself, so a test should read it through Seen while
        /// plug-ins may still be sending.
        /// </summary>
        public readonly List<object> Sent = new List<object>();

        public string BaseUrl => "http://127.0.0.1";
        public long PlayerId { get; set; } = 3;
        public bool IsOffline => false;
        public TimeSpan? TimeDifference => TimeSpan.Zero;

        /// <summary>
        /// The lock keeps concurrent sends from interleaving their Add calls, and the task is
        /// already completed, so a plug-in awaiting the send carries on synchronously.
        /// </summary>
        private Task Keep(object o) { lock (Sent) Sent.Add(o); return Task.CompletedTask; }
        /// <summary>
        /// Copies under the same lock, giving the test a snapshot it can enumerate while sends
        /// continue.
        /// </summary>
        public List<object> Seen() { lock (Sent) return new List<object>(Sent); }

        /// <summary>
        /// allowsCache is ignored; every call hands back the same Schedule reference.
        /// </summary>
        public Task<PlayerDisplayOnOffSchedule> GetPlayerDisplayOnOffScheduleAsync(bool allowsCache = true) => Task.FromResult(Schedule);
        public Task SendPlayerHealthAsync(PlayerHealth playerHealth) => Keep(playerHealth);
        public Task SendPlayerSpecsAsync(PlayerAdvanceDetails playerAdvanceDetails) => Keep(playerAdvanceDetails);
        public Task SendDisplayMonitoringValuesAsync(DisplayMonitoringValues values) => Keep(values);
        /// <summary>
        /// Always an empty list, so no command ever reaches a plug-in through this fake.
        /// </summary>
        public Task<List<PlayerCommand>> GetAllCommandsForPlayerAsync(DateTimeOffset lastUpdate, bool allowsCache = true) => Task.FromResult(new List<PlayerCommand>());
        public Task SendScreenShotAsync(Stream content, string fileExtension, long? displayId = null, byte[] hash = null, bool onDemand = false) => Task.CompletedTask;
        public Task<ReadOnlyCollection<DisplayDefinition>> GetDisplaysForPlayerAsync(bool allowsCache = true) => Task.FromResult(new List<DisplayDefinition>().AsReadOnly());
        public Task<IwatchPlayerConfig> GetIwatchPlayerConfigForPlayerAsync(bool allowsCache = true) => Task.FromResult(new IwatchPlayerConfig());
        public Task<List<ThresholdsConfigurationThreshold>> GetAlertThresholdsForPlayerAsync(bool allowsCache = true) => Task.FromResult(new List<ThresholdsConfigurationThreshold>());
        public Task SendCommandResultAsync(IwatchCommandResult result, IWatchCommand command) => Task.CompletedTask;
        public Task SendLogFilesAsync(Stream stream) => Task.CompletedTask;
        public Task<bool> SendLogFileAsync(Stream stream, string type, DateOnly date) => Task.FromResult(true);
        public Task SendAlertsAsync(AlertPayload alerts) => Keep(alerts);
        public void Dispose() { }
    }

    /// <summary>
    /// Scheduler that only notes what was registered; tests dispatch the events themselves.
    /// </summary>
    internal sealed class RecordingScheduler : IIwatchScheduler
    {
        public readonly List<(string Type, string SubType)> Registered = new List<(string, string)>();
        public string Register(IWatchCommand command) => Register(command.StartDate, command.Recurrence, command.Type, command.SubType);
        /// <summary>
        /// Only type and subtype are kept; start date, recurrence and doLog are dropped. Each call
        /// returns a new GUID, so keys never repeat, and UnRegister ignores them anyway.
        /// </summary>
        public string Register(DateTime startDate, string recurrence, string eventType, string eventSubType, bool doLog = true) { Registered.Add((eventType, eventSubType)); return Guid.NewGuid().ToString(); }
        /// <summary>
        /// Forwards with an empty recurrence, so this overload also ends up as exactly one entry in
        /// Registered.
        /// </summary>
        public string Register(DateTime startDate, TimeSpan timeSpan, string eventType, string eventSubType, bool doLog = true) => Register(startDate, "", eventType, eventSubType);
        public void UnRegister(string key) { }
        public void Dispose() { }
    }
}
