/*
 * Keeps a player's upgrade schedule and, about once a minute, decides when the next version update
 * should run. StartAsync loads the schedule and runs a first validation. Each validation re-arms a
 * one-shot one-minute timer, so the checks chain on until disposal. A semaphore lets only one
 * schedule load or validation run at a time. Validation sends a maintenance signal on ten-minute
 * marks that fall inside a schedule entry, and passes the earliest entry start within eight days
 * to the version updater.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Products.Player;
using Ical.Net;
using Ical.Net.DataTypes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Update
{
    public class VersionUpdateManager : IDisposable
    {
        private readonly IVersionUpdater versionUpdater;
        private readonly IInternalCommunicationClient communicationClient;
        private readonly ICalvoraLogger logger;
        private readonly TimeProvider timeProvider;
        private readonly SemaphoreSlim semaphore = new(1, 1);
        /// <summary>
        /// Entry start times already handed to the updater; each start is passed on at most once
        /// for the life of this manager.
        /// </summary>
        private readonly HashSet<DateTimeOffset> validatedEntries = [];
        private Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule schedule;
        private ITimer timer;
        /// <summary>
        /// Set once the maintenance message is sent and cleared on any minute that is not a
        /// multiple of ten, so at most one message goes out per ten-minute mark.
        /// </summary>
        private bool maintenanceSignalSent = false;
        private bool started = false;
        private bool disposedValue;

        public VersionUpdateManager(IVersionUpdater versionUpdater, IInternalCommunicationClient communicationClient, TimeProvider timeProvider, ICalvoraLogger logger = null)
        {
            this.versionUpdater = versionUpdater;
            this.communicationClient = communicationClient;
            this.logger = logger;
            this.timeProvider = timeProvider;
        }

        public async Task StartAsync()
        {
            // A second call does nothing, even if the first is still running or has failed.
            if (started)
                return;
            started = true;
            try
            {
                await UpdateSchedule().ConfigureAwait(false);
            }
            finally
            {
                // Runs even when loading the schedule throws, so the default schedule and the
                // timer still start; the exception then continues to the caller.
                await ValidateUpgradeSchedule().ConfigureAwait(false);
            }
        }

        private void StartTimer()
        {
            // The timer fires once, one minute after it is armed, and is re-armed from
            // ValidateUpgradeSchedule rather than being periodic, so a new run starts only after
            // the previous one has finished.
            if (timer == null)
                timer = timeProvider.CreateTimer(async state =>
                {
                    try
                    {
                        await ValidateUpgradeSchedule().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger?.Log(LogLevel.Error, $"Upgrade schedule validation failed: {ex}");
                    }
                }, null, TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);
            else
                timer.Change(TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);
        }

        protected virtual async Task<PlayerUpgradeSchedule> GetPlayerUpgradeScheduleAsync()
        {
            // A fresh scope for each load, so scoped services such as PlayersServices are disposed
            // once the schedule has been read.
            using var scope = IclientCore.Container.CreateScope();
            var playersServices = scope.ServiceProvider.GetRequiredService<PlayersServices>();
            return await playersServices.GetPlayerUpgradeScheduleAsync(IclientCore.PlayerId, true).ConfigureAwait(false);
        }

        public async Task UpdateSchedule()
        {
            // Without a positive player id the stored schedule is kept, and if none was ever
            // loaded, validation uses the default.
            if (IclientCore.PlayerId <= 0)
                return;

            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                schedule = await GetPlayerUpgradeScheduleAsync().ConfigureAwait(false);
            }
            finally
            {
                semaphore.Release();
            }
        }

        private PlayerUpgradeSchedule GetSchedule()
        {
            // The default is stored in the field, so it stays in use until UpdateSchedule loads
            // another schedule.
            if (schedule == null || schedule.Entries.Count == 0)
            {
                logger?.Log(LogLevel.Information, "Using default upgrade schedule");
                schedule = Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule.GetDefault();
            }
            return schedule;
        }

        private async Task ValidateUpgradeSchedule()
        {
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var schedule = GetSchedule();
                // Every 10 minutes, signal when the player is in a maintenance period
                if (timeProvider.GetLocalNow().Minute % 10 == 0)
                {
                    // Current local time cut to the minute, so 14:20:37 becomes 14:20:00 for the
                    // entry check.
                    var cd = new DateTime(timeProvider.GetLocalNow().Year, timeProvider.GetLocalNow().Month, timeProvider.GetLocalNow().Day, timeProvider.GetLocalNow().Hour, timeProvider.GetLocalNow().Minute, 0);
                    if (schedule.IsEntriesOnDate(cd, TimeZoneInfo.Local.Id) && !maintenanceSignalSent)
                    {
                        await communicationClient.SendAsync(new IsInMaintenancePeriodInternalCommunicationMessage()).ConfigureAwait(false);
                        maintenanceSignalSent = true;
                    }
                }
                else
                    maintenanceSignalSent = false;
                // Do not check schedule if a version update is still scheduled
                if (versionUpdater.IsScheduled)
                    return;
                // Check for the next validation
                var entries = new List<Occurrence>();
                // Occurrences of every entry are gathered in local time from now to eight days
                // ahead, for example from the 1st at 09:00 to the 9th at 09:00.
                DateTime from = timeProvider.GetLocalNow().DateTime;
                DateTime to = from.AddDays(8);
                schedule.Entries.ForEach((ScheduleEntry e) =>
                {
                    var calEvent = Calvora.EvtaVel.Data.Schedule.Schedule.ScheduleEntryToCalendarEvent(e, TimeZoneInfo.Local.Id);
                    var o = calEvent.GetOccurrences(new CalDateTime(from)).TakeWhileBefore(new CalDateTime(to));
                    entries.AddRange(o.ToList());
                });
                // Only the earliest occurrence matters; when there is none, the updater is called
                // with null.
                var entry = entries.OrderBy((e) => e.Period.StartTime).FirstOrDefault();
                if (entry == null)
                {
                    await versionUpdater.ScheduleUdateAsync(null).ConfigureAwait(false);
                    return;
                }
                var entryDate = new DateTimeOffset(entry.Period.StartTime.AsUtc);
                // An earliest start that was already passed on is not sent again, so the
                // minute-by-minute runs do not reschedule the same update.
                if (validatedEntries.Contains(entryDate))
                    return;
                await versionUpdater.ScheduleUdateAsync(entryDate).ConfigureAwait(false);
                validatedEntries.Add(entryDate);
            }
            finally
            {
                // Re-armed even after an early return or an exception, so checks keep running until disposed.
                if (!disposedValue)
                    StartTimer();
                semaphore.Release();
            }
        }

        /// <summary>
        /// Only stops and releases the timer. A validation already running still finishes, and its
        /// finally block then sees disposedValue and does not re-arm the timer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    timer?.Dispose();
                    timer = null;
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
