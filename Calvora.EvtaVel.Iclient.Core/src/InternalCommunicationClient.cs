/*
 * Wraps a named-pipe client that exchanges player internal messages. Each incoming message is
 * first raised on this class's own MessageReceived event. If it is a key press, it is then
 * forwarded to the screen starter on a background task. SendAsync writes without waiting for an
 * answer, while InvokeAsync writes and then waits until a message with the same Id comes back
 * through that event. Dispose only unhooks from the pipe client and leaves the client open.
 */
using H.Pipes;
using H.Pipes.Args;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core
{
    internal class InternalCommunicationClient : IInternalCommunicationClient, IDisposable
    {
        private readonly IPipeClient<PlayerInternalCommunicationMessage> client;
        private readonly IScreenStarter screenStarter;
        private readonly ILogger logger;

        public event EventHandler<ConnectionMessageEventArgs<PlayerInternalCommunicationMessage>> MessageReceived;

        public InternalCommunicationClient(IPipeClient<PlayerInternalCommunicationMessage> client, IScreenStarter screenStarter, ILogger logger)
        {
            this.client = client;
            this.client.MessageReceived += Client_MessageReceived;
            this.screenStarter = screenStarter;
            this.logger = logger;
        }

        private void Client_MessageReceived(object sender, ConnectionMessageEventArgs<PlayerInternalCommunicationMessage> e)
        {
            // Subscribers, including InvokeAsync calls that are waiting, see the message before
            // key presses are handled.
            MessageReceived?.Invoke(sender, e);
            ProcessMessage(e.Message);
        }

        private void ProcessMessage(PlayerInternalCommunicationMessage message)
        {
            if (message is SendKeyPressInternalCommunicationMessage keyPressMessage)
            {
                var key = keyPressMessage.Key;
                logger.LogInformation("Got key {Action} message for key: {Key}", keyPressMessage.SendKeyUp ? "up" : "down", key);
                // The key send runs off the pipe's receive callback and is never awaited, so
                // failures are caught and logged here rather than lost.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await screenStarter.SendKeyAsync(key, keyPressMessage.SendKeyDown, keyPressMessage.SendKeyPress, keyPressMessage.SendKeyUp);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to send key press for key: {Key}", key);
                    }
                });
            }
        }

        public bool IsConnected => client.IsConnected;

        public async Task SendAsync(PlayerInternalCommunicationMessage value, CancellationToken cancellationToken = default)
        {
            await client.WriteAsync(value, cancellationToken).ConfigureAwait(false);
        }

        public async Task InvokeAsync(PlayerInternalCommunicationMessage value, CancellationToken cancellationToken = default)
        {
            // The semaphore starts at zero, so WaitAsync blocks until the matching reply releases
            // it once.
            using var semaphoreSlim = new SemaphoreSlim(0, 1);
            // The id is generated before the handler is attached, so the comparison uses the id
            // that is actually sent.
            value.GenerateId();
            void messageResponseReceived(object sender, ConnectionMessageEventArgs<PlayerInternalCommunicationMessage> e)
            {
                if (e.Message.Id != value.Id) return;

                semaphoreSlim.Release();
            }
            // The handler is attached before the write, so a reply that arrives quickly cannot be
            // missed.
            MessageReceived += messageResponseReceived;
            try
            {
                await client.WriteAsync(value, cancellationToken).ConfigureAwait(false);
                await semaphoreSlim.WaitAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // This runs after success, cancellation or a failed write, so no handler is left
                // attached.
                MessageReceived -= messageResponseReceived;
            }
        }

        public async Task SendCloseDisplayRequestAsync()
        {
            // The request is stamped in UTC and is valid for five minutes.
            var message = new ClosingDisplayInternalCommunicationMessage()
            {
                RequestedAt = DateTimeOffset.UtcNow,
                ValidityDuration = TimeSpan.FromMinutes(5)
            };
            await client.WriteAsync(message);
        }

        public void Dispose()
        {
            client.MessageReceived -= Client_MessageReceived;
        }
    }
}
