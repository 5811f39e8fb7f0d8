/*
 * Handles two player commands by subscribing to the core's event dispatcher as soon as it is
 * constructed. One answers a player-info request by dispatching hardware monitoring, system specs,
 * display monitoring and screenshot events, then reports result 0. The other deletes the base data
 * folder while the display software is stopped, reporting 0 on success and 1 on failure.
 */
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.Events;
using Calvora.EvtaVel.Iwatch.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Core.Commands
{
    class CommandsProcessor
    {
        private IWatchCore IwatchCore;
        private readonly ILogger logger;

        public CommandsProcessor(IWatchCore iwatchCore, ILogger logger)
        {
            IwatchCore = iwatchCore;
            this.logger = logger;
            _AttachBaseEvents();
        }
        /// <summary>
        /// Resolved through the core on each use; the constructor needs a non-null core, because
        /// subscribing dereferences this value.
        /// </summary>
        private EventsDispatcher _EventsDispatcher
        {
            get
            {
                if (IwatchCore == null)
                    return null;
                return IwatchCore._EventDispatcher;
            }
        }
        protected void _AttachBaseEvents()
        {
            _EventsDispatcher.Subscribe(CleanDatabases, IWatchCommand.EventType, nameof(CleanDatabases));
            _EventsDispatcher.Subscribe(GetPlayerInfo, IWatchCommand.EventType, nameof(GetPlayerInfo),0);
            // CleanDatabases is registered twice, so it runs both for the command and for the
            // display-software clean-databases event.
            _EventsDispatcher.Subscribe(CleanDatabases, DisplaySoftwareEvent.EventType, DisplaySoftwareEvent.SubTypesList.CleanDatabases.ToString());
        }
        private async Task GetPlayerInfo(IWatchEvent e)
        {
            // Each dispatch is awaited before the next starts, and the result is added only after
            // all four have finished.
            await _EventsDispatcher.DispatchEventAsync(new IWatchEvent(HardwareMonitoringEvent.TypeName,  HardwareMonitoringEvent.SubTypesList.SendToServer.ToString()));
            await _EventsDispatcher.DispatchEventAsync(new IWatchEvent(SystemSpecsEvent.TypeName, SystemSpecsEvent.SubTypesList.Request.ToString()));
            await _EventsDispatcher.DispatchEventAsync(new IWatchEvent(DisplayMonitoringEvent.TypeName,  DisplayMonitoringEvent.SubTypesList.SendToServer.ToString()));
            await _EventsDispatcher.DispatchEventAsync(new IWatchEvent(ScreenshotEvent.TypeName, ScreenshotEvent.SendToServerEvent));
            if (e is IWatchCommand)
                (e as IWatchCommand).AddResult(0);
        }

        private async Task CleanDatabases(IWatchEvent e)
        {
            // Stops the display software before the recursive delete and starts it again
            // afterwards whether or not the delete succeeded; an exception from this stop dispatch
            // skips both the delete and the restart.
            await _EventsDispatcher.DispatchEventAsync(new DisplaySoftwareEvent(DisplaySoftwareEvent.SubTypesList.Stop)).ConfigureAwait(false);
            try
            {
                if (Directory.Exists(GlobalConfiguration.BasePath))
                {
                    Directory.Delete(GlobalConfiguration.BasePath, true);
                    logger.LogInformation("Deleted: " + GlobalConfiguration.BasePath);
                }
                if (e is IWatchCommand)
                    (e as IWatchCommand).AddResult(0);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "CleanDatabases error");
                if (e is IWatchCommand)
                    (e as IWatchCommand).AddResult(1);
            }
            await _EventsDispatcher.DispatchEventAsync(new DisplaySoftwareEvent(DisplaySoftwareEvent.SubTypesList.Start)).ConfigureAwait(false);
        }

        public void Dispose()
        {
        }
    }
}
