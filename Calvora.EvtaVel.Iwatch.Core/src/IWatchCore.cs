/*
 * Runs the player-side watch agent. It wires handlers into an event dispatcher, polls and
 * schedules server commands, and keeps configuration, alert thresholds and active displays in step
 * with the server. It also serves a named pipe for a local client. CreateServerAccess must run
 * before RunAsync, because RunAsync and the handlers use the server access object and status
 * manager that it builds. RunAsync subscribes handlers, starts the scheduler, loads configuration,
 * thresholds and plugins, opens the pipe, then enables the command poll and loads displays; the
 * handlers afterwards react to scheduler ticks and pipe messages.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.Identity;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.Core.Caching;
using Calvora.EvtaVel.Iwatch.Core.Commands;
using Calvora.EvtaVel.Iwatch.Core.Scheduler;
using Calvora.EvtaVel.Iwatch.Events;
using Calvora.EvtaVel.Iwatch.ServerAccess;
using Calvora.EvtaVel.Iwatch.Utils;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.Logger;
using Microsoft.Extensions.Logging;
using H.Formatters;
using H.Pipes;
using H.Pipes.Args;

#endregion

namespace Calvora.EvtaVel.Iwatch.Core
{
    /// <summary>
    /// Holds the state shared by RunAsync, the event handlers and Dispose; most members expect
    /// ServerAccess and playerStatusManager to exist already.
    /// </summary>
    public class IWatchCore
    {
        /// <summary>
        /// Base URL used by CreateServerAccess both for the API client and as the host the token
        /// handler attaches credentials for, so it must be set before that call.
        /// </summary>
        public string ServerAccessUrl { get; set; }
        /// <summary>
        /// Folder given to the plugins manager when RunAsync loads plugins.
        /// </summary>
        public readonly string PluginsFolder;

        public readonly string DataFolder;

        private long playerId;

        /// <summary>
        /// Setting the id also pushes it to ServerAccess when one exists, and CreateServerAccess
        /// copies it into each new one, so either call order reaches the API client.
        /// </summary>
        public long PlayerId
        {
            get => playerId;
            private set
            {
                playerId = value;

                if (ServerAccess != null)
                {
                    ServerAccess.PlayerId = playerId;
                }
            }
        }

        /// <summary>
        /// Built in the constructor so handlers can be subscribed before anything else exists;
        /// Dispose nulls it.
        /// </summary>
        internal EventsDispatcher _EventDispatcher;

        internal IwatchScheduler _IwatchScheduler;

        internal CommandsProcessor _CommandsProcessor;

        /// <summary>
        /// Commands known locally; each one kept here is registered with the scheduler, and the
        /// whole list is written to the cache after every command execution.
        /// </summary>
        private List<IWatchCommand> CommandsList = new List<IWatchCommand>();

        /// <summary>
        /// Starts at MinValue, so the first fetch asks from MinValue; after a non-empty fetch it
        /// holds the oldest LastUpdate of that batch.
        /// </summary>
        private DateTimeOffset LastServerCommandsUpdate = DateTimeOffset.MinValue;

        private IwatchPluginsManager _IwatchPluginsManager;

        private readonly ILogger logger;

        private ICacheProvider CacheProvider = new JsonFileCacheProvider();

        private IServerAccess ServerAccess;

        private PlayerStatusManager playerStatusManager;

        private IScreenshotService screenshotService = new X11ScreenshotService();

        private IwatchPlayerConfig playerConfig = new IwatchPlayerConfig();

        private ReadOnlyCollection<DisplayDefinition> activeDisplays = new List<DisplayDefinition>().AsReadOnly();

        /// <summary>
        /// Scheduler key of the periodic command poll; null while no poll is registered.
        /// </summary>
        private string _GetCommandsEventKey;

        private HttpClient HttpClient;

        private LoggableHttpClientHandlerWithToken _httpClientHandlerWithToken;

        public bool ControlledByWatcher = false;

        /// <summary>
        /// Stays false until the pipe server is up in RunAsync; RegisterGetCommands does nothing
        /// while it is false.
        /// </summary>
        private bool ready = false;

        private PipeServer<PlayerInternalCommunicationMessage> pipeServer;
        /// <summary>
        /// Time of the latest pipe client connection and of the latest successful command fetch;
        /// _GetCommands compares the two to skip timer polls.
        /// </summary>
        private DateTimeOffset? pipeServerLastConnection = null;
        private DateTimeOffset? lastCommandsCheck = null;
        /// <summary>
        /// Lets a new close request cancel the reopen that an earlier one scheduled.
        /// </summary>
        private System.Threading.CancellationTokenSource _closeExpiryCts;

        /// <summary>
        /// Only the dispatcher is built here; server access and the status manager come from
        /// CreateServerAccess, and the scheduler and plugins come from RunAsync.
        /// </summary>
        public IWatchCore(string pluginsFolder, string dataFolder, ILogger logger)
        {
            PluginsFolder = pluginsFolder;
            DataFolder = dataFolder;
            this.logger = logger;
            _EventDispatcher = new EventsDispatcher(this.logger);
        }

        public async Task RunAsync()
        {
            // Cleared at the start so that no command poll can be registered until the pipe server
            // below is running.
            ready = false;

            logger.LogInformation($"IWatch Core {Assembly.GetExecutingAssembly().GetName().Version} is starting.");

            // Handlers are subscribed before the scheduler starts and before _GetConfiguration
            // dispatches its update, so events raised from here on find them; each pairs an event
            // type with a subtype string.
            _EventDispatcher.Subscribe(CommandHasRun, IwatchCommandExecutionEvent.EventType, IwatchCommandExecutionEvent.EventSubType.Executed.ToString(),
                int.MinValue);
            // The registered poll raises UpdateEvent with the command type, which lands here with
            // a non-null event; that non-null event is what lets _GetCommands skip a poll.
            _EventDispatcher.Subscribe(this._GetCommands, UpdateEvent.EventType, IWatchCommand.EventType);

            _EventDispatcher.Subscribe(ConfigurationUpdateHandler, UpdateEvent.EventType, ConfigurationUpdateEvent.SubEventType);

            _EventDispatcher.Subscribe(UpdateProcess, IWatchCommand.EventType, "ForceUpdate");
            _EventDispatcher.Subscribe(SendKeyPress, DisplaySoftwareEvent.EventType, DisplaySoftwareEvent.SubTypesList.KeyPress.ToString());
            _EventDispatcher.Subscribe(SendScreenshots, ScreenshotEvent.TypeName, ScreenshotEvent.SendToServerEvent);
            _IwatchScheduler = new IwatchScheduler(_EventDispatcher, logger);
            await _IwatchScheduler.Run().ConfigureAwait(false);

            _CommandsProcessor = new CommandsProcessor(this, logger);

            // The fetched configuration, or defaults on failure, becomes playerConfig and drives
            // plugin loading and the command timer below.
            var config = playerConfig = await _GetConfiguration().ConfigureAwait(false);

            // Needs playerStatusManager from CreateServerAccess; if no thresholds can be had,
            // _GetAlertThresholds throws and RunAsync stops here, before plugins load and before
            // ready is set.
            playerStatusManager.SetAlertThresholds(await _GetAlertThresholds().ConfigureAwait(false));

            // Receives the HttpClient and ServerAccess that CreateServerAccess built, as they are
            // at this point.
            _IwatchPluginsManager = new IwatchPluginsManager(PluginsFolder, _EventDispatcher, _IwatchScheduler,
                ServerAccess, HttpClient, playerStatusManager, logger);
            _IwatchPluginsManager.LoadPlugins(config);
            if (ControlledByWatcher)
            {
                // Changes the same object held in playerConfig, after LoadPlugins has already been
                // given it.
                config.IclientStatusInterval = 0;
            }

            // Start pipe server asynchronously
            await StartPipeServerAsync().ConfigureAwait(false);

            ready = true;

            // The ConfigurationUpdateEvent dispatched by _GetConfiguration reached
            // RegisterGetCommands while ready was false and registered nothing, so the poll is
            // registered here instead, now that ready is true.
            if (config.CommandsTimer)
            {
                RegisterGetCommands(config);
            }

            // Displays are fetched last; until this finishes, activeDisplays is empty and
            // screenshot requests capture nothing.
            await _GetDisplays().ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task StartPipeServerAsync()
        {
            // A single named pipe for local clients, with messages serialized as JSON through
            // Newtonsoft.
            pipeServer = new PipeServer<PlayerInternalCommunicationMessage>(PlayerInternalCommunicationMessage.PIPE_NAME, new NewtonsoftJsonFormatter());

            pipeServer.ClientConnected += (o, args) =>
            {
                logger.LogInformation($"Client {args.Connection.PipeName} is now connected!");
                // Recorded so _GetCommands can tell whether a timer poll ran after the client last
                // connected.
                pipeServerLastConnection = DateTimeOffset.Now;
            };
            pipeServer.ClientDisconnected += (o, args) =>
            {
                logger.LogInformation($"Client {args.Connection.PipeName} disconnected");
            };
            pipeServer.MessageReceived += async (sender, args) =>
            {
                // Matching is on the runtime type's simple name; message types not listed fall
                // through to the echo at the end.
                switch (args.Message.GetType().Name)
                {
                    case nameof(SendLogsInternalCommunicationMessage):
                        foreach (var log in (args.Message as SendLogsInternalCommunicationMessage).Logs)
                        {
                            playerStatusManager.AddLog(log);
                        }

                        break;
                    case nameof(IsInMaintenancePeriodInternalCommunicationMessage):
                        // Only raises an event; the client's reply is the echo at the end, sent
                        // when the message carries an Id.
                        _EventDispatcher.DispatchEvent(new IsInMaintenancePeriodEvent());
                        break;
                    case nameof(ClosingDisplayInternalCommunicationMessage):
                        var closeMessage = args.Message as ClosingDisplayInternalCommunicationMessage;

                        // Cancel any previous close-expiry task
                        _closeExpiryCts?.Cancel();

                        // Not awaited, so the close dispatch runs alongside the expiry setup that
                        // follows.
                        _EventDispatcher.DispatchEventAsync(new IWatchEvent(IWatchCommand.EventType, "CloseDisplay", IWatchEventSource.Internal));

                        // Start a new expiry task that will reopen the display
                        _closeExpiryCts = new System.Threading.CancellationTokenSource();
                        var token = _closeExpiryCts.Token;
                        // Each close request restarts the reopen countdown: with a
                        // ValidityDuration of 10 minutes, a second request at minute 4 cancels the
                        // first wait, and the display reopens at minute 14.
                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                // Task.Delay throws TaskCanceledException when the token is
                                // cancelled, and the first catch absorbs it.
                                await Task.Delay(closeMessage.ValidityDuration, token);
                                // Expiry elapsed and not cancelled — reopen the display
                                var openEvent = new IWatchEvent(IWatchCommand.EventType, "OpenDisplay", IWatchEventSource.Internal);
                                await _EventDispatcher.DispatchEventAsync(openEvent).ConfigureAwait(false);
                                logger?.LogInformation($"screen request to close display expired after {closeMessage.ValidityDuration.TotalMinutes} minutes. Display reopened.");
                            }
                            catch (TaskCanceledException)
                            {
                                // Validity was renewed or display was reopened normally — nothing to do
                            }
                            catch (Exception ex)
                            {
                                logger.LogWarning(ex, "Error auto-reopening display after screen request to close expiry");
                            }
                        });
                        break;
                    case nameof(PlayerInfoRequestInternalCommunicationMessage):
                        var playerInfoRequestMessage =
                            args.Message as PlayerInfoRequestInternalCommunicationMessage;

                        // Four on-demand events go out in this order, each awaited: hardware data,
                        // system specs, display monitoring, then a screenshot.
                        await _EventDispatcher.DispatchEventAsync(new IWatchEvent(HardwareMonitoringEvent.TypeName,
                            HardwareMonitoringEvent.SubTypesList.SendToServer.ToString(),
                            IWatchEventSource.OnDemand
                        ));
                        await _EventDispatcher.DispatchEventAsync(new IWatchEvent(SystemSpecsEvent.TypeName,
                            SystemSpecsEvent.SubTypesList.Request.ToString(),
                            IWatchEventSource.OnDemand
                        ));
                        await _EventDispatcher.DispatchEventAsync(new IWatchEvent(DisplayMonitoringEvent.TypeName,
                            DisplayMonitoringEvent.SubTypesList.SendToServer.ToString(),
                            IWatchEventSource.OnDemand
                        ));
                        // The screenshot is full resolution only when the message asks for it; a
                        // null cast falls back to the scaled size.
                        await _EventDispatcher.DispatchEventAsync(new ScreenshotEvent(ScreenshotEvent.SendToServerEvent, IWatchEventSource.OnDemand, playerInfoRequestMessage?.RequestFullResolutionScreenshot ?? false));

                        break;
                    case nameof(UpdateEntityInternalCommunicationMessage):
                        var updateEntityMessage = args.Message as UpdateEntityInternalCommunicationMessage;
                        logger.LogInformation(
                            $"Received update for entity {updateEntityMessage.EntityName} with identifier {updateEntityMessage.EntityIdentifier}");
                        // EntityName is matched against full type names; any other entity is
                        // logged above and otherwise ignored.
                        switch (updateEntityMessage.EntityName)
                        {
                            case var name when name == typeof(PlayerCommand).FullName:
                                // Called without an event, so the skip rule for timer polls does
                                // not apply and the fetch always goes to the server.
                                await _GetCommands().ConfigureAwait(false);
                                break;
                            case var name when name == typeof(DisplayDefinition).FullName:
                                await _GetDisplays().ConfigureAwait(false);
                                break;
                            // Changes to thresholds and to the player definition both reload
                            // thresholds; if none can be had, _GetAlertThresholds throws inside
                            // this handler.
                            case var name when name == typeof(ThresholdsConfiguration).FullName ||
                                                name == typeof(PlayerDefinition).FullName:
                                playerStatusManager.SetAlertThresholds(await _GetAlertThresholds().ConfigureAwait(false));
                                break;
                        }

                        break;
                }

                // After the handling above finishes, a message with a nonzero Id is written back
                // over the pipe as received; an Id of 0 gets no reply.
                if (args.Message.Id != 0)
                {
                    await pipeServer.WriteAsync(args.Message);
                }

            };
            pipeServer.ExceptionOccurred += (o, args) =>
            {
                logger.LogWarning(args.Exception, "Exception occurred with iClient communication");
            };

            await pipeServer.StartAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces any existing poll with one that starts now and repeats every CommandsInterval
        /// seconds, so a value of 60 gives new TimeSpan(0, 0, 60), one minute; it does nothing
        /// before RunAsync sets ready.
        /// </summary>
        private void RegisterGetCommands(IwatchPlayerConfig config)
        {
            if (!ready)
            {
                return;
            }
            
            UnregisterGetCommands();
            _GetCommandsEventKey = _IwatchScheduler.Register(startDate: DateTime.Now,
                new TimeSpan(0, 0, config.CommandsInterval), UpdateEvent.EventType, IWatchCommand.EventType, false);
        }

        /// <summary>
        /// With a null or empty key it does nothing, so callers need not check first.
        /// </summary>
        private void UnregisterGetCommands()
        {
            if (!string.IsNullOrEmpty(_GetCommandsEventKey))
            {
                _IwatchScheduler.UnRegister(_GetCommandsEventKey);
                _GetCommandsEventKey = null;
            }
        }

        /// <summary>
        /// After a force update, display open or restart, it schedules a screenshot upload one
        /// minute later; then it sends every result not yet synced and writes all commands to the
        /// cache.
        /// </summary>
        private async Task CommandHasRun(IWatchEvent e)
        {
            if (e is IwatchCommandExecutionEvent commandExecutionEvent)
            {
                if (commandExecutionEvent.Command.SubType == "ForceUpdate" || commandExecutionEvent.Command.SubType == "OpenDisplay" ||
                    commandExecutionEvent.Command.SubType == "RestartPlayerSoftware" ||
                    commandExecutionEvent.Command.SubType == "RestartComputer")
                {
                    _IwatchScheduler.Register(DateTime.Now.AddMinutes(1), "ScreenshotEvent", "SendToServer", true);
                }

                // Results are sent one at a time and awaited; a failed send ends the loop and also
                // skips the cache save below.
                foreach (IwatchCommandResult result in commandExecutionEvent.Command.Results.Where(c => !c.Synced))
                {
                    await ServerAccess.SendCommandResultAsync(result, commandExecutionEvent.Command).ConfigureAwait(false);
                }

                // The cache receives the full CommandsList, not just the command that ran.
                CacheProvider.SaveCommands(CommandsList.Select(c => c.GetPlayerCommand()).ToList());
            }
        }

        /// <summary>
        /// Always drops the current poll first, so a configuration with CommandsTimer false leaves
        /// no poll running; playerConfig is replaced before a new poll is set with the new
        /// interval.
        /// </summary>
        private Task ConfigurationUpdateHandler(IWatchEvent e)
        {
            if (e is ConfigurationUpdateEvent configurationUpdateEvent)
            {
                UnregisterGetCommands();
                playerConfig = configurationUpdateEvent.Configuration;
                if (configurationUpdateEvent.Configuration.CommandsTimer)
                {
                    RegisterGetCommands(configurationUpdateEvent.Configuration);
                }
            }

            return Task.CompletedTask;
        }

        public void SetPlayerId(long id)
        {
            PlayerId = id;
        }

        /// <summary>
        /// CreateServerAccess passes this string once, so it carries the id that was set before
        /// that call.
        /// </summary>
        private string GetReferer()
        {
            return $"iwatch://{PlayerId}";
        }

        public void CreateServerAccess(ITokenProvider tokenProvider)
        {
            // The token handler is created once and reused; later calls only register the token
            // provider for ServerAccessUrl again.
            if (_httpClientHandlerWithToken == null)
            {
                _httpClientHandlerWithToken = new LoggableHttpClientHandlerWithToken("logs", "iwatch-", 10);
            }

            _httpClientHandlerWithToken.SetTokenProviderForHost(ServerAccessUrl, tokenProvider, GetReferer());
            // Each call builds a new HttpClient on the shared handler, preferring HTTP/2, with a
            // User-Agent made of the product name below and the assembly version.
            HttpClient = new HttpClient(_httpClientHandlerWithToken)
                { DefaultRequestVersion = new Version(2, 0) };
            var userAgentHeader = new ProductInfoHeaderValue(
                new ProductHeaderValue("Calvora.EvtaVel.IWatch",
                    Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            HttpClient.DefaultRequestHeaders.UserAgent.Add(userAgentHeader);
            // PlayerId is copied in here; later changes arrive through the PlayerId setter.
            ServerAccess = new ApiServerAccess(HttpClient, ServerAccessUrl, logger, CacheProvider, tokenProvider)
                { PlayerId = PlayerId };
            
            // Dispose existing player status manager before creating a new one to prevent memory leak
            playerStatusManager?.Dispose();
            // The new status manager reports through the new ServerAccess and starts its loop at
            // once.
            playerStatusManager = new PlayerStatusManager(ServerAccess, logger);
            playerStatusManager.StartLoop();
        }

        public IWatchPlugin GetPlugin(string name)
        {
            return _IwatchPluginsManager.GetPlugin(name);
        }

        public IWatchPlugin GetPlugin(Type type)
        {
            return _IwatchPluginsManager.GetPlugin(type);
        }

        /// <summary>
        /// Fetches commands changed since LastServerCommandsUpdate and merges them into
        /// CommandsList. A call with an event is skipped when the last check is newer than the last
        /// pipe connection: connected at 10:00 and checked at 10:05, the 10:10 poll returns at
        /// once. With no connection yet, every poll fetches. On a server error, the two timestamps
        /// stay as they were.
        /// </summary>
        protected async Task _GetCommands(IWatchEvent iwatchEvent = null)
        {
            if (iwatchEvent != null && lastCommandsCheck.HasValue && pipeServerLastConnection.HasValue
                && lastCommandsCheck.Value > pipeServerLastConnection.Value)
            {
                return;
            }

            try
            {
                var commands = (await ServerAccess.GetAllCommandsForPlayerAsync(LastServerCommandsUpdate, true)
                    .ConfigureAwait(false)).Select(c => new IWatchCommand(c)).ToList();
                if (commands.Count > 0)
                {
                    // Ascending OrderBy then First takes the oldest LastUpdate: from a batch
                    // updated at 09:00 and 09:30, 09:00 is stored.
                    LastServerCommandsUpdate = commands.OrderBy(c => c.LastUpdate).First().LastUpdate;
                }

                // Set only after a successful fetch, which is what the timer-poll skip above
                // compares against.
                lastCommandsCheck = DateTimeOffset.Now;
                RegisterCommands(commands);
            }

            catch (OfflineException e)
            {
                logger.LogInformation("Failed to get commands from server because Iwatch is in offline mode");
            }
            catch (TimeoutException e)
            {
                logger.LogInformation("The call to the webservice has timed out");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unknown error");
            }
        }


        /// <summary>
        /// Merges a fetched list into CommandsList and the scheduler, treating the fetched list as
        /// the complete set: an empty list unschedules and drops every known command.
        /// </summary>
        private void RegisterCommands(List<IWatchCommand> commands)
        {
            //add or update commands
            foreach (var c in CommandsList.Where(c => !commands.Any(cl => cl.Id == c.Id)).ToList())
            {
                // The candidates were copied with ToList before the loop, so removing from
                // CommandsList here does not break the enumeration.
                _IwatchScheduler.RemoveCommandById(c.Id);
                CommandsList.Remove(c);
            }

            // Done commands are neither added nor updated. One that is already in CommandsList
            // keeps its old data and schedule.
            foreach (IWatchCommand command in commands.Where(c => c.CommandState != PlayerCommandState.Done))
            {
                IWatchCommand watchCommand = CommandsList.FirstOrDefault(c => c.Id == command.Id);

                // An equal LastUpdate counts as no change, and the local copy and its schedule are
                // left as they are.
                if (watchCommand != null && watchCommand.LastUpdate == command.LastUpdate)
                {
                    continue;
                }

                // Only new commands, or those whose start or recurrence changed, are registered
                // again; a change of parameters or state alone updates the stored object without
                // touching the scheduler.
                bool reschedule = watchCommand == null
                                  || watchCommand.StartDate != command.StartDate
                                  || watchCommand.Recurrence != command.Recurrence;

                if (watchCommand != null)
                {
                    // The stored instance is updated field by field instead of being replaced, so
                    // the object already held in CommandsList stays the same one.
                    watchCommand.CommandState = command.CommandState;
                    watchCommand.LastExecuted = command.LastExecuted;
                    watchCommand.LastUpdate = command.LastUpdate;
                    watchCommand.Parameters = command.Parameters;
                    watchCommand.Recurrence = command.Recurrence;
                    watchCommand.Results = command.Results;
                    watchCommand.StartDate = command.StartDate;
                }
                else
                {
                    CommandsList.Add(command);
                }

                if (reschedule)
                {
                    // Registers the instance that lives in CommandsList.
                    _IwatchScheduler.Register(watchCommand ?? command);
                }
            }
        }

        /// <summary>
        /// The status manager gets every display, while activeDisplays and the DisplaysUpdateEvent
        /// get only the active ones; a null result or any error keeps the previous active list.
        /// </summary>
        protected async Task _GetDisplays()
        {
            logger.LogInformation("Refreshing displays from server");
            try
            {
                ReadOnlyCollection<DisplayDefinition> displays =
                    await ServerAccess.GetDisplaysForPlayerAsync(true).ConfigureAwait(false);
                if (displays != null)
                {
                    playerStatusManager.SetDisplays(displays);
                    activeDisplays = displays.Where((DisplayDefinition d) => d.Active).ToList().AsReadOnly();
                    _EventDispatcher.DispatchEvent(new DisplaysUpdateEvent(activeDisplays));
                }
            }
            catch (OfflineException e)
            {
                logger.LogInformation("Failed to get displays from server because Iwatch is in offline mode");

            }
            catch (TimeoutException e)
            {
                logger.LogInformation("The call to the webservice has timed out");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unknown error");
            }
        }

        /// <summary>
        /// Returns the server configuration or, on any failure, a default one. Only a successful
        /// fetch dispatches ConfigurationUpdateEvent, and that event, not the return value, is what
        /// updates playerConfig and the command poll.
        /// </summary>
        protected async Task<IwatchPlayerConfig> _GetConfiguration()
        {
            IwatchPlayerConfig config = null;
            try
            {
                config = await ServerAccess.GetIwatchPlayerConfigForPlayerAsync(true).ConfigureAwait(false);
                _EventDispatcher.DispatchEvent(new ConfigurationUpdateEvent(config));
            }
            catch (OfflineException e)
            {
                logger.LogInformation("Failed to get configuration from server because Iwatch is in offline mode");

            }
            catch (TimeoutException e)
            {
                logger.LogInformation("The call to the webservice has timed out");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unknown error: ");
            }
            if (config == null)
            {
                logger.LogInformation("Failed to get Iwatch configuration, using defaults instead");
                config = new IwatchPlayerConfig();
            }

            return config;
        }

        /// <summary>
        /// Errors are logged and swallowed, but when nothing came back the method throws, so
        /// callers get either a list or an InvalidOperationException. Thresholds whose AlertCode is
        /// not a defined AlertCode value are dropped.
        /// </summary>
        protected async Task<List<ThresholdsConfigurationThreshold>> _GetAlertThresholds()
        {
            List<ThresholdsConfigurationThreshold> playerAlertSettings = null;
            try
            {
                playerAlertSettings = await ServerAccess.GetAlertThresholdsForPlayerAsync(true).ConfigureAwait(false);
            }
            catch (OfflineException e)
            {
                logger.LogInformation("Failed to get thresholds from server because Iwatch is in offline mode");

            }
            catch (TimeoutException e)
            {
                logger.LogInformation("The call to the webservice has timed out while getting thresholds");
            }
            catch (Exception e)
            {
                logger.LogInformation(e, "Unknown error getting thresholds");
            }

            if (playerAlertSettings == null)
            {
                throw new InvalidOperationException("Failed to get alert thresholds from server and no cached thresholds available");
            }

            return playerAlertSettings.Where(a => Enum.IsDefined(typeof(AlertCode), a.AlertCode)).ToList();
        }


        /// <summary>
        /// Releases the parts in a fixed order, from the scheduler to the pipe server, nulling each
        /// field, so a second call finds them null and skips them.
        /// </summary>
        public async Task Dispose()
        {
            if (_IwatchScheduler != null)
            {
                _IwatchScheduler.Dispose();
                _IwatchScheduler = null;
            }

            if (_EventDispatcher != null)
            {
                _EventDispatcher.Dispose();
                _EventDispatcher = null;
            }

            if (_IwatchPluginsManager != null)
            {
                _IwatchPluginsManager.Dispose();
                _IwatchPluginsManager = null;
            }

            if (CacheProvider != null)
            {
                CacheProvider.Dispose();
                CacheProvider = null;
            }

            if (ServerAccess != null)
            {
                ServerAccess.Dispose();
                ServerAccess = null;
            }

            if (_CommandsProcessor != null)
            {
                _CommandsProcessor.Dispose();
                _CommandsProcessor = null;
            }

            playerStatusManager?.Dispose();
            playerStatusManager = null;

            if (pipeServer != null)
            {
                try
                {
                    await pipeServer.StopAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Pipe server already disconnected, this is expected during shutdown
                }
                // DisposeAsync still runs when StopAsync threw.
                await pipeServer.DisposeAsync().ConfigureAwait(false);
                
                // Avoid ObjectDisposedException the next time the pipe is used by the system
                pipeServer = null;
            }
        }

        /// <summary>
        /// Handles ForceUpdate: it recreates an empty update_force file under BasePath, then
        /// reloads configuration, thresholds and displays, and records 0 on success or 1 on
        /// failure. _GetConfiguration and _GetDisplays log their own errors, so a failure result
        /// comes from the file steps or the thresholds.
        /// </summary>
        private async Task UpdateProcess(IWatchEvent e)
        {
            if (e is IWatchCommand)
            {
                try
                {
                    var path = Path.Combine(GlobalConfiguration.BasePath, "update_force");
                    if (File.Exists(path))
                    {
                        // Deleting and then creating leaves a fresh empty file; disposing the
                        // stream from File.Create releases the handle at once.
                        File.Delete(path);
                    }

                    File.Create(path).Dispose();
                    // The return value is ignored; the new configuration reaches playerConfig
                    // through the dispatched ConfigurationUpdateEvent.
                    await _GetConfiguration().ConfigureAwait(false);
                    var playerAlertSettings = await _GetAlertThresholds().ConfigureAwait(false);
                    playerStatusManager.SetAlertThresholds(playerAlertSettings);
                    await _GetDisplays().ConfigureAwait(false);

                    (e as IWatchCommand).AddResult(0);
                }
                catch (Exception ex)
                {
                    logger.LogWarning("ForceUpdate: " + ex.Message);
                    (e as IWatchCommand).AddResult(1);
                }
            }
        }

        /// <summary>
        /// Captures each active display's region of the screen, scaled by ScreenshotsScale unless
        /// full resolution is asked for, sends it with its SHA-256 hash and gives the hash to the
        /// status manager's frozen-display check. A failed display is logged and the next one
        /// still goes.
        /// </summary>
        private async Task SendScreenshots(IWatchEvent e)
        {
            // JPEG at quality 80, with ResizePercent at 100 only for an explicit full-resolution
            // request and at ScreenshotsScale otherwise.
            var format = new ImageFormatDetails
            {
                ImageFormat = ImageFormat.JPG, Quality = 80,
                ResizePercent = (e as ScreenshotEvent)?.RequestFullResolutionScreenshot == true ? 100 : playerConfig.ScreenshotsScale
            };
            foreach (var display in activeDisplays)
            {
                try
                {
                    using var image = await screenshotService.Capture(format, new System.Drawing.Rectangle(display.Location, display.Size)).ConfigureAwait(false);
                    // HashData reads the stream to its end, so Position is reset before the upload
                    // to send the whole image.
                    var hash = SHA256.HashData(image);
                    image.Position = 0;
                    // The last argument is true only when the request came on demand.
                    await ServerAccess.SendScreenShotAsync(image, "jpg", display.Id, hash, e.EventSource == IWatchEventSource.OnDemand).ConfigureAwait(false);
                    // Recorded only after a successful upload, with the capture time taken here.
                    playerStatusManager.AddScreenshotInfo(new ScreenshotInfo { DisplayId = display.Id, CaptureDate = DateTimeOffset.Now, Hash = hash });
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, $"Screenshot of display {display.Id} failed");
                }
            }
        }

        /// <summary>
        /// Sends each character of Data as its own pipe message carrying the same down, up and
        /// press flags; empty or null Data only logs a warning. An error on one character skips the
        /// rest and logs only its message.
        /// </summary>
        private async Task SendKeyPress(IWatchEvent e)
        {
            if (e is DisplaySoftwareEvent)
            {
                try
                {
                    var keyPressEvent = (e as DisplaySoftwareEvent);
                    if (!string.IsNullOrEmpty(keyPressEvent.Data))
                    {
                        foreach (char c in keyPressEvent.Data)
                        {
                            await pipeServer.WriteAsync(new SendKeyPressInternalCommunicationMessage(c)
                            {
                                SendKeyDown = keyPressEvent.SendKeyDown, SendKeyUp = keyPressEvent.SendKeyUp, SendKeyPress = keyPressEvent.SendKeyPress
                            });
                        }

                        return;
                    }
                    else
                    {
                        logger.LogWarning("SendKeyPress: Parameters is null");
                    }

                }
                catch (Exception ex)
                {
                    logger.LogWarning("SendKeyPress: " + ex.Message);
                }
            }
        }
    }
}
