/*
 * Keeps a SignalR hub connection to the server, tracks whether it is connected, and persists the
 * time the server was last reached to a file store. StartAsync restores that time from disk first
 * and then connects. If the first connect fails, or the connection later closes while not
 * disposing, a background Polly loop keeps retrying with a growing delay. Each successful connect
 * records the state, saves the time, starts the licence manager and raises ConnectionStateChanged.
 * Hub messages for entity updates and info requests are queued or forwarded over the internal
 * communication client; forwarding errors are logged, not rethrown.
 */
using H.Formatters;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Identity;
using Calvora.EvtaVel.Iclient;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core
{
    internal class SignalrManager : IConnectionManager
    {
        private readonly IclientCore iclientCore;
        private readonly LicenceManager licenceManager;
        private readonly ICalvoraLogger logger;
        private readonly ITokenProvider loginProvider;
        private readonly IUpdateManager updateManager;
        private readonly Update.VersionUpdateManager versionUpdaterManager;
        private readonly IInternalCommunicationClient internalCommunicationClient;
        private readonly HubConnection hubConnection;
        /// <summary>
        /// Token source for the retry loop now running. A new one is made each time a loop starts,
        /// it is set to null when a loop succeeds, and DisposeAsync cancels it.
        /// </summary>
        private CancellationTokenSource signalrRetryToken;
        /// <summary>
        /// Last time the server was reached, by a connect or an entity update. It is saved to disk
        /// as UTC ticks so it survives a restart.
        /// </summary>
        private DateTimeOffset? lastConnectionTime;
        /// <summary>
        /// Time of the latest Connected/Disconnected change. It is passed in
        /// ConnectionStateChangedEventArgs as the time of the previous change.
        /// </summary>
        private DateTimeOffset? lastConnectionChange;
        private IFileStoreContainer dataContainer;
        private readonly IFileStoreManager fileStoreManager;
        /// <summary>
        /// Lives in the "Database" container and holds the ticks of lastConnectionTime as decimal
        /// text.
        /// </summary>
        private const string DATETIME_FILENAME = "lastSignalConnect.txt";
        /// <summary>
        /// Set only by DisposeAsync. Once true, connect attempts and the Closed handler return
        /// early.
        /// </summary>
        private bool disposing;
        public ConnectionState ConnectionState { get; private set; }
        public event EventHandler<ConnectionStateEventArgs> ConnectionStateChanged;

        public SignalrManager(IclientCore iclientCore, ICalvoraLogger logger, ITokenProvider loginProvider, IFileStoreManager fileStoreManager, IUpdateManager updateManager, Update.VersionUpdateManager versionUpdaterManager, LicenceManager licenceManager, IInternalCommunicationClient internalCommunicationClient)
        {
            this.iclientCore = iclientCore;
            this.licenceManager = licenceManager;
            this.logger = logger;
            this.loginProvider = loginProvider;
            this.updateManager = updateManager;
            this.versionUpdaterManager = versionUpdaterManager;
            this.internalCommunicationClient = internalCommunicationClient;

            // The client calls GetToken for a fresh access token through AccessTokenProvider,
            // rather than using one fixed token.
            hubConnection = new HubConnectionBuilder()
                .WithUrl(iclientCore.ServerAccessUrl + "/iclienthub?a=iclient&l=0", options => { options.AccessTokenProvider = GetToken; })
                .AddNewtonsoftJsonProtocol()
                .Build();
            // The hub method "UpdateEntityV2" is routed to UpdateEntity. PlayerInfoRequest takes a
            // bool that asks for a full-resolution screenshot.
            hubConnection.On<SimpleEntityUpdate>("UpdateEntityV2", UpdateEntity);
            hubConnection.On<bool>(nameof(PlayerInfoRequest), PlayerInfoRequest);
            // The Closed handler is what starts reconnection after a drop.
            hubConnection.Closed += SignalConnectionClosedAsync;
            this.fileStoreManager = fileStoreManager;

            // Subscribes its own handler so every state change raised by this class is logged.
            this.ConnectionStateChanged += this.SignalrManager_ConnectionStateChanged;
        }

        /// <summary>
        /// Looks the container up once, on first use, and reuses the cached instance after that.
        /// </summary>
        private async Task<IFileStoreContainer> GetDataContainer()
        {
            if (dataContainer == null)
            {
                dataContainer = await fileStoreManager.GetContainerByName("Database").ConfigureAwait(false);
            }
            return dataContainer;
        }

        private void SignalrManager_ConnectionStateChanged(object sender, ConnectionStateEventArgs e)
        {
            logger?.LogCode(LogCode.SignalR_StatusChange, ("PreviousState", e.PreviousState.Value.ToString()), ("ConnectionState", e.ConnectionState.ToString()));
        }

        /// <summary>
        /// Each update counts as contact with the server, so the time is saved before the update is
        /// queued in updateManager and then forwarded.
        /// </summary>
        private async Task UpdateEntity(SimpleEntityUpdate entityUpdate)
        {
            logger?.Log(LogLevel.Debug, "Received entity update: {EntityName} ({EntityIdentifier})", entityUpdate.Name, entityUpdate.Identifier);
            await SetLastConnectionTimeAsync(DateTimeOffset.Now).ConfigureAwait(false);
            updateManager.Add(entityUpdate, true);

            try
            {
                using var cancellationTokenSource = new CancellationTokenSource();
                // The 5-second limit covers only the forward over the internal communication
                // client.
                cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(5));

                // When the client is not connected, the update is still queued in updateManager.
                // Only the forward is skipped.
                if (internalCommunicationClient?.IsConnected == true)
                {
                    await internalCommunicationClient.SendAsync(new EvtaVel.Products.Player.UpdateEntityInternalCommunicationMessage
                    {
                        EntityName = entityUpdate.Name,
                        EntityIdentifier = entityUpdate.Identifier,
                        ParentEntityName = entityUpdate.ParentName,
                        ParentEntityIdentifier = entityUpdate.ParentIdentifier
                    }, cancellationTokenSource.Token).ConfigureAwait(false);
                }
                else
                {
                    logger?.Log(LogLevel.Debug, "Skipped forwarding entity update to iWatch: internal communication client is not connected");
                }
            }
            catch (Exception ex)
            {
                logger?.Log(LogLevel.Warning, ex, "Failed to send entity update signal to iWatch for {EntityName} ({EntityIdentifier})", entityUpdate.Name, entityUpdate.Identifier);
            }
        }

        private Task PlayerInfoRequest()
        {
            return this.PlayerInfoRequest(false);
        }

        /// <summary>
        /// The ack goes back to the hub only when the internal client is connected. A failed ack
        /// send is caught by the outer handler.
        /// </summary>
        private async Task PlayerInfoRequest(bool requestFullResolutionScreenshot)
        {
            this.logger?.Log(LogLevel.Information, "Received request for information");
            try
            {
                using var cancellationTokenSource = new CancellationTokenSource();
                cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(5));

                if (this.internalCommunicationClient?.IsConnected == true)
                {
                    try
                    {
                        await this.internalCommunicationClient.InvokeAsync(new EvtaVel.Products.Player.PlayerInfoRequestInternalCommunicationMessage { RequestFullResolutionScreenshot = requestFullResolutionScreenshot }, cancellationTokenSource.Token).ConfigureAwait(false);

                    }
                    finally
                    {
                        // Inside finally, so the hub gets the ack even when the invoke throws or
                        // times out after 5 seconds.
                        await this.hubConnection.SendAsync("PlayerInfoRequestAck");
                    }

                }
                else
                {
                    this.logger?.Log(LogLevel.Warning, "Skipped PlayerInfoRequest: internal communication client is not connected");
                }
            }
            catch (Exception ex)
            {
                this.logger?.Log(LogLevel.Warning, ex, "Failed to send PlayerInfoRequest signal to iWatch: {Message}", ex.Message);
            }
        }

        /// <summary>
        /// Makes the first connection attempt. On failure it starts the retry loop in the
        /// background and returns, so StartAsync can finish with no connection.
        /// </summary>
        private async Task ConnectToSignalAsync()
        {
            try
            {
                logger?.Log(LogLevel.Information, "Initiating SignalR connection to {Url}", iclientCore.ServerAccessUrl);
                await _ConnectToSignalAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger?.LogCode(LogCode.SignalR_ConnectionError, ex);
                signalrRetryToken = new CancellationTokenSource();
                _ = Task.Run(() => RetryConnectToSignalAsync(signalrRetryToken.Token), signalrRetryToken.Token);
            }
        }

        /// <summary>
        /// Returning early while disposing does not throw, so Polly counts it as a success and a
        /// running retry loop ends.
        /// </summary>
        private async Task _ConnectToSignalAsync(CancellationToken cancellationToken = default)
        {
            if (disposing)
            {
                logger?.Log(LogLevel.Debug, "Skipping SignalR connection attempt because the manager is disposing");
                return;
            }

            await hubConnection.StartAsync(cancellationToken).ConfigureAwait(false);
            // Read before SetLastConnectionStateChange overwrites it, so the event carries the
            // time of the previous change rather than now.
            var lastConnection = lastConnectionChange;
            SetLastConnectionStateChange(ConnectionState.Connected);
            await SetLastConnectionTimeAsync(DateTimeOffset.Now).ConfigureAwait(false);

            logger?.Log(LogLevel.Information, "SignalR connection established successfully");
            // The licence manager is started on every successful connect, including reconnects.
            licenceManager.Start();

            ConnectionStateChanged?.Invoke(this, new ConnectionStateEventArgs(ConnectionState.Connected, ConnectionState.Disconnected, lastConnection));
        }

        /// <summary>
        /// Returns a completed task at once and leaves reconnection to a thread-pool task, so the
        /// close callback is not held up.
        /// </summary>
        private Task SignalConnectionClosedAsync(Exception exception)
        {
            // Skipped during disposal, because disposing the hub closes it and must not trigger a
            // reconnect.
            if (disposing)
            {
                return Task.CompletedTask;
            }

            if (exception != null)
            {
                logger?.Log(LogLevel.Warning, exception, "SignalR connection closed due to an error: {Message}", exception.Message);
            }
            else
            {
                logger?.Log(LogLevel.Warning, "SignalR connection closed without an error");
            }

            var lastConnection = lastConnectionChange;
            SetLastConnectionStateChange(ConnectionState.Disconnected);
            ConnectionStateChanged?.Invoke(this, new ConnectionStateEventArgs(ConnectionState.Disconnected, ConnectionState.Connected, lastConnection));

            signalrRetryToken = new CancellationTokenSource();
            _ = Task.Run(() => RetryConnectToSignalAsync(signalrRetryToken.Token));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Both values change together, so lastConnectionChange always matches the current
        /// ConnectionState.
        /// </summary>
        private void SetLastConnectionStateChange(ConnectionState connectionState)
        {
            this.ConnectionState = connectionState;
            this.lastConnectionChange = DateTimeOffset.Now;
        }

        /// <summary>
        /// Retries until a connect succeeds or the token is cancelled. The token is passed on to
        /// _ConnectToSignalAsync and then to StartAsync.
        /// </summary>
        private async Task RetryConnectToSignalAsync(CancellationToken cancellationToken)
        {
            logger?.Log(LogLevel.Information, "Starting SignalR reconnection retry loop");
            await Policy.Handle<Exception>()
                .WaitAndRetryForeverAsync(
                    retryAttempt => TimeSpan.FromSeconds(Math.Min(retryAttempt * 10, 120)),
                    (exception, retryAttempt, waitDuration) =>
                    {
                        // Logs only the first failure and every tenth one after it (10, 20, …), so
                        // a long outage does not flood the log.
                        if (retryAttempt == 1 || retryAttempt % 10 == 0)
                        {
                            logger?.Log(LogLevel.Warning, exception, "SignalR reconnection attempt #{Attempt} failed ({Message}). Next retry in {Wait}s", retryAttempt, exception.Message, (int)waitDuration.TotalSeconds);
                        }
                    }
                )
                .ExecuteAsync(_ConnectToSignalAsync, cancellationToken)
                .ConfigureAwait(false);
            logger?.Log(LogLevel.Information, "SignalR reconnection succeeded after retry loop");
            // Cleared so DisposeAsync has no finished loop to cancel.
            signalrRetryToken = null;
        }

        private async Task<string> GetToken()
        {
            return await loginProvider.GetAccessTokenAsync().ConfigureAwait(false);
        }

        public async Task StartAsync()
        {
            logger?.Log(LogLevel.Information, "SignalrManager starting");
            // Reads the saved time first, so that if the first connect fails, lastConnectionTime
            // still holds the value from the previous run.
            await ReadLastConnectionTimeFromDiskAsync().ConfigureAwait(false);
            await ConnectToSignalAsync().ConfigureAwait(false);
        }

        private async Task ReadLastConnectionTimeFromDiskAsync()
        {
            var dataContainer = await GetDataContainer().ConfigureAwait(false);
            if (await dataContainer.FileExistsAsync(DATETIME_FILENAME).ConfigureAwait(false))
            {
                var dateTimeFile = await (await dataContainer.GetFileAsync(DATETIME_FILENAME, true).ConfigureAwait(false)).GetStreamAsync().ConfigureAwait(false);
                string fileContent;
                using (var streamReader = new StreamReader(dateTimeFile, Encoding.UTF8))
                {
                    fileContent = await streamReader.ReadToEndAsync().ConfigureAwait(false);
                }
                // The file stores UtcTicks, so building the value with a zero offset gives back
                // the same instant. Content that is not numeric logs a failure code and leaves
                // lastConnectionTime as it was.
                if (long.TryParse(fileContent, out var ticks))
                {
                    lastConnectionTime = new DateTimeOffset(ticks, TimeSpan.Zero);
                    logger?.Log(LogLevel.Information, "Restored last SignalR connection time from disk: {Time}", lastConnectionTime.Value);
                }
                else
                {
                    logger?.LogCode(LogCode.Iclient_FailReadSignalConnectionTime);
                }
            }
            else
            {
                logger?.Log(LogLevel.Debug, "No previous SignalR connection time file found on disk");
            }
        }

        private async Task WriteLastConnectionTimeToDiskAsync()
        {
            try
            {
                var dataContainer = await GetDataContainer().ConfigureAwait(false);
                // With no time in memory, an existing file is removed rather than overwritten.
                if (!lastConnectionTime.HasValue && await dataContainer.FileExistsAsync(DATETIME_FILENAME).ConfigureAwait(false))
                {
                    (await dataContainer.GetFileAsync(DATETIME_FILENAME, true).ConfigureAwait(false)).DeleteFile();
                    logger?.Log(LogLevel.Debug, "Deleted stale last connection time file from disk");
                    return;
                }

                using var memoryStream = new MemoryStream();
                // StreamWriter on a stream writes UTF-8 without a BOM, which the UTF-8 reader
                // above can parse.
                using var stringWritter = new StreamWriter(memoryStream);
                stringWritter.Write(lastConnectionTime.Value.UtcTicks.ToString());
                // Flush moves the writer's buffered text into memoryStream before the rewind.
                // Without it the upload could send an empty stream.
                stringWritter.Flush();
                // Rewinds to the start so the upload reads the whole text.
                memoryStream.Position = 0;

                await dataContainer.UploadStreamAsync(memoryStream, DATETIME_FILENAME, null, null, null, null).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger?.Log(LogLevel.Warning, ex, "Failed to write last SignalR connection time to disk: {Message}", ex.Message);
            }
        }

        /// <summary>
        /// Updates the time in memory, then persists it. Every connect and every entity update
        /// rewrites the file.
        /// </summary>
        private async Task SetLastConnectionTimeAsync(DateTimeOffset dateTimeOffset)
        {
            this.lastConnectionTime = dateTimeOffset;
            await this.WriteLastConnectionTimeToDiskAsync().ConfigureAwait(false);
        }

        public async Task DisposeAsync()
        {
            logger?.Log(LogLevel.Information, "SignalrManager disposing");
            // Set before the hub is disposed, so the Closed callback raised by disposal and any
            // in-flight retry attempt both return early.
            this.disposing = true;
            // Cancelling stops further attempts in a running retry loop.
            this.signalrRetryToken?.Cancel();
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync().ConfigureAwait(false);
            }
            ConnectionStateChanged -= SignalrManager_ConnectionStateChanged;
            logger?.Log(LogLevel.Information, "SignalrManager disposed");
        }
    }
}
