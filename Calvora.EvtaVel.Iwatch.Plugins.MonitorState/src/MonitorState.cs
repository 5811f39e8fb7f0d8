/*
 * Switches the displays on and off from commands, from a schedule fetched from the server, and
 * from state saved on disk. Run subscribes the handlers, starts a schedule fetch and a delayed
 * startup check, and registers an event that fires every minute. On each tick the schedule chooses
 * open or close, unless a forced-off marker file exists. Two empty marker files under the base
 * path keep state across restarts: one records that the display was last closed, the other that a
 * command closed it. Each change is announced by dispatching a MonitorStateEvent.
 */
namespace Calvora.EvtaVel.Iwatch.Plugins.MonitorState
{
    using Calvora.EvtaVel.Data.Schedule;
    using Calvora.EvtaVel.Iwatch.Commands;
    using Microsoft.Extensions.Logging;
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    public class MonitorState : IWatchPlugin
    {
        /// <summary>
        /// When this file exists the display was last closed; CheckOldStatus reads it at startup to
        /// send a close again.
        /// </summary>
        private string monitorStateFilename => Path.Combine(GlobalConfiguration.BasePath, "monitor_off");
        /// <summary>
        /// Created only when a command closes the display, and deleted only when a command opens
        /// it; while it exists ApplyOnOffSchedule does nothing.
        /// </summary>
        private string monitorForcedClosedStateFilename => Path.Combine(GlobalConfiguration.BasePath, "monitor_forced_off");

        private const string DISPLAY_ONOFF_APPLIER_EVENT = "DisplayOnOffApplierEvent";

        /// <summary>
        /// Set by CheckOldStatus; any open or close cancels it first, so the saved state cannot
        /// override a newer change.
        /// </summary>
        private CancellationTokenSource FirstCheck;

        private PlayerDisplayOnOffSchedule schedule;
        /// <summary>
        /// Holds the pending retry after a failed fetch, so the next load can cancel it.
        /// </summary>
        private CancellationTokenSource loadScheduleCancellationToken;
        /// <summary>
        /// Limits schedule loads to one at a time.
        /// </summary>
        private SemaphoreSlim loadScheduleSemaphore = new SemaphoreSlim(1, 1);

        public override void Run()
        {
            AttachBaseEvents();
            Task.Run(async () => { await CheckOldStatus().ConfigureAwait(false); }).ConfigureAwait(false);
            Task.Run(async () => { await LoadSchedule().ConfigureAwait(false); }).ConfigureAwait(false);

            // The start time is cut to the whole minute and repeats every minute; a start at
            // 10:42:37 registers 10:42:00.
            _EventsScheduler.Register(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0), new TimeSpan(0, 1, 0), typeof(MonitorState).FullName, DISPLAY_ONOFF_APPLIER_EVENT, true);
        }

        private async Task ApplyOnOffSchedule(IWatchEvent e)
        {
            // With no schedule loaded yet, or after a forced close, the current display state is
            // left as it is.
            if (schedule == null || File.Exists(monitorForcedClosedStateFilename))
                return;

            // Seconds are zeroed, so 10:42:37 is tested as 10:42:00.
            var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

            if (schedule.IsEntriesOnDate(now, TimeZoneInfo.Local.Id))
            {
                await OpenDisplay(e).ConfigureAwait(false);
            }
            else
            {
                await CloseDisplay(e).ConfigureAwait(false);
            }
        }

        private async Task LoadSchedule(IWatchEvent e = null)
        {
            await loadScheduleSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // Any new load, from ForceUpdate or from a retry, cancels a pending retry, so at
                // most one retry chain runs.
                if (loadScheduleCancellationToken != null)
                {
                    loadScheduleCancellationToken.Cancel();
                    loadScheduleCancellationToken = null;
                }

                try
                {
                    var scheduleParsed = await _ServerAccess.GetPlayerDisplayOnOffScheduleAsync(true).ConfigureAwait(false);
                    // The field changes only on success; after a failure the previous schedule
                    // stays in use.
                    schedule = scheduleParsed;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to load DisplayOnOff schedule");

                    loadScheduleCancellationToken = new CancellationTokenSource();
                    // Captured locally because a later load can replace or clear the field before
                    // this delay ends.
                    var localCancellationToken = loadScheduleCancellationToken;

                    // The retry is not awaited, so the finally releases the semaphore and the
                    // retry takes it again after 30 seconds.
                    Task.Run(async () =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(30), localCancellationToken.Token).ConfigureAwait(false);

                        if (localCancellationToken.IsCancellationRequested) return;

                        await LoadSchedule().ConfigureAwait(false);
                    }, localCancellationToken.Token);
                }
            }
            finally
            {
                loadScheduleSemaphore.Release();
            }
        }

        private async Task CheckOldStatus()
        {
            FirstCheck = new CancellationTokenSource();
            // If an open or close cancels the token during these 5 seconds, the delay throws and
            // the file check is skipped.
            await Task.Delay(5000, FirstCheck.Token).ConfigureAwait(false);
            if (File.Exists(monitorStateFilename))
            {
                await SendCloseEvent().ConfigureAwait(false);
            }
        }

        private void AttachBaseEvents()
        {
            _EventsDispatcher.Subscribe(OpenDisplay, IWatchCommand.EventType, "OpenDisplay", 0);
            _EventsDispatcher.Subscribe(CloseDisplay, IWatchCommand.EventType, "CloseDisplay", 0);
            _EventsDispatcher.Subscribe(LoadSchedule, IWatchCommand.EventType, "ForceUpdate", 0);

            _EventsDispatcher.Subscribe(ApplyOnOffSchedule, typeof(MonitorState).FullName, DISPLAY_ONOFF_APPLIER_EVENT, 0);
        }

        private async Task OpenDisplay(IWatchEvent e)
        {
            if (FirstCheck != null)
            {
                FirstCheck.Cancel();
                FirstCheck = null;
            }

            try
            {
                await SendOpenEvent().ConfigureAwait(false);
                if (File.Exists(monitorStateFilename)) File.Delete(monitorStateFilename);
                // Only commands clear the forced-off marker and report a result, 0 on success and
                // 1 on an exception; scheduled opens leave the marker alone.
                if (e is IWatchCommand)
                {
                    if (File.Exists(monitorForcedClosedStateFilename)) File.Delete(monitorForcedClosedStateFilename);
                    (e as IWatchCommand).AddResult(0);
                }
            }
            catch(Exception ex)
            {
                logger.LogWarning(ex, "Error on OpenDisplay");
                if (e is IWatchCommand)
                {
                    (e as IWatchCommand).AddResult(1);
                }
            }
        }

        private async Task CloseDisplay(IWatchEvent e)
        {
            if (FirstCheck != null)
            {
                FirstCheck.Cancel();
                FirstCheck = null;
            }
            try
            {
                await SendCloseEvent().ConfigureAwait(false);
                // File.Create returns an open stream; disposing it at once closes the handle and
                // leaves an empty marker.
                File.Create(monitorStateFilename).Dispose();
                if (e is IWatchCommand)
                {
                    // A command close also sets the forced-off marker, which pauses the schedule
                    // until a command opens the display.
                    File.Create(monitorForcedClosedStateFilename).Dispose();
                    (e as IWatchCommand).AddResult(0);
                }
            }
            catch(Exception ex)
            {
                logger.LogWarning(ex, "Error on CloseDisplay");
                if (e is IWatchCommand)
                {
                    (e as IWatchCommand).AddResult(1);
                }
            }
        }

        private async Task SendOpenEvent()
        {
            logger.LogInformation("Opening displays");
            await _EventsDispatcher.DispatchEventAsync(new MonitorStateEvent(MonitorStateEvent.SubTypesList.Open)).ConfigureAwait(false);
        }

        private async Task SendCloseEvent()
        {
            logger.LogInformation("Closing displays");
            await _EventsDispatcher.DispatchEventAsync(new MonitorStateEvent(MonitorStateEvent.SubTypesList.Close)).ConfigureAwait(false);
        }

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Clears only the references to the services; disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _EventsDispatcher = null;
                    _EventsScheduler = null;
                    _ServerAccess = null;
                    logger = null;
                }

                disposedValue = true;
            }
        }

        public override void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }

    public class MonitorStateEvent : IWatchEvent
    {
        public static string TypeName = "MonitorStateEvent";
        public enum SubTypesList
        {
            Open = 1,
            Close = 2
        }

        /// <summary>
        /// The subtype is passed by its enum name, "Open" or "Close", and the source is marked
        /// internal.
        /// </summary>
        public MonitorStateEvent(SubTypesList subType) : base(TypeName, subType.ToString(), IWatchEventSource.Internal) { }
    }
}
