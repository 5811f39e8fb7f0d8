// Stand-in for the ChromeProtocol DevTools client (namespaces ChromeProtocol.Core,
// ChromeProtocol.Runtime.Messaging, ChromeProtocol.Runtime.Messaging.WebSockets): sends commands as
// JSON over a WebSocket to a DevTools endpoint and hands events to subscribers. ConnectAsync throws
// when nothing listens at the address.
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using ChromeProtocol.Core;
using Microsoft.Extensions.Logging;

namespace ChromeProtocol.Core
{
    /// <summary>A DevTools method call whose reply's "result" is read as TResult.</summary>
    public class Command<TResult>
    {
        public string Method { get; }
        public object Params { get; }

        public Command(string method, object parameters = null)
        {
            Method = method;
            Params = parameters;
        }
    }
}

namespace ChromeProtocol.Runtime.Messaging
{
    public interface IScopedProtocolClient : IDisposable
    {
        Task<TResult> SendCommandAsync<TResult>(Command<TResult> command, CancellationToken cancellationToken = default);

        /// <summary>Calls the handler for each event of type TEvent until the result is disposed.</summary>
        IDisposable SubscribeSync<TEvent>(Action<TEvent> handler);
    }
}

namespace ChromeProtocol.Runtime.Messaging.WebSockets
{
    public class DefaultProtocolClient : IDisposable
    {
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private readonly Uri address;
        private readonly ILogger logger;
        private readonly ClientWebSocket socket = new ClientWebSocket();
        private readonly CancellationTokenSource closing = new CancellationTokenSource();
        private readonly ConcurrentDictionary<int, TaskCompletionSource<JsonNode>> pending = new ConcurrentDictionary<int, TaskCompletionSource<JsonNode>>();
        private readonly ConcurrentDictionary<object, (string Method, string SessionId, Action<JsonNode> Handler)> subscribers = new ConcurrentDictionary<object, (string, string, Action<JsonNode>)>();
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private int lastId;

        public DefaultProtocolClient(Uri address, ILogger logger = null)
        {
            this.address = address;
            this.logger = logger;
        }

        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            await socket.ConnectAsync(address, cancellationToken).ConfigureAwait(false);
            _ = Task.Run(ReceiveLoopAsync);
        }

        public Task<TResult> SendCommandAsync<TResult>(Command<TResult> command, CancellationToken cancellationToken = default)
        {
            return SendCommandAsync(command, null, cancellationToken);
        }

        public IScopedProtocolClient CreateScoped(string sessionId)
        {
            return new ScopedProtocolClient(this, sessionId);
        }

        internal async Task<TResult> SendCommandAsync<TResult>(Command<TResult> command, string sessionId, CancellationToken cancellationToken)
        {
            var id = Interlocked.Increment(ref lastId);
            var reply = new TaskCompletionSource<JsonNode>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending[id] = reply;
            var message = new JsonObject
            {
                ["id"] = id,
                ["method"] = command.Method,
                ["params"] = JsonSerializer.SerializeToNode(command.Params ?? new object(), JsonOptions)
            };
            if (sessionId != null)
            {
                message["sessionId"] = sessionId;
            }

            try
            {
                await sendLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    sendLock.Release();
                }

                var result = await reply.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
                return result.Deserialize<TResult>(JsonOptions);
            }
            finally
            {
                pending.TryRemove(id, out _);
            }
        }

        internal IDisposable Subscribe<TEvent>(string sessionId, Action<TEvent> handler)
        {
            // Media.PlayerMessagesLogged listens to "Media.playerMessagesLogged".
            var type = typeof(TEvent);
            var method = type.DeclaringType.Name + "." + char.ToLowerInvariant(type.Name[0]) + type.Name.Substring(1);
            var key = new object();
            subscribers[key] = (method, sessionId, node => handler(node.Deserialize<TEvent>(JsonOptions)));
            return new Subscription(() => subscribers.TryRemove(key, out _));
        }

        private async Task ReceiveLoopAsync()
        {
            var buffer = new byte[64 * 1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    using var text = new System.IO.MemoryStream();
                    WebSocketReceiveResult received;
                    do
                    {
                        received = await socket.ReceiveAsync(buffer, closing.Token).ConfigureAwait(false);
                        text.Write(buffer, 0, received.Count);
                    }
                    while (!received.EndOfMessage);

                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }

                    Dispatch(JsonNode.Parse(text.ToArray()));
                }
            }
            catch (Exception e) when (!closing.IsCancellationRequested)
            {
                logger?.LogDebug(e, "DevTools connection closed");
            }
            catch (Exception)
            {
            }

            foreach (var reply in pending.Values)
            {
                reply.TrySetException(new WebSocketException("DevTools connection closed"));
            }
        }

        private void Dispatch(JsonNode message)
        {
            if (message["id"] is JsonNode id)
            {
                if (pending.TryGetValue(id.GetValue<int>(), out var reply))
                {
                    if (message["error"] is JsonNode error)
                    {
                        reply.TrySetException(new InvalidOperationException(error.ToJsonString()));
                    }
                    else
                    {
                        reply.TrySetResult(message["result"] ?? new JsonObject());
                    }
                }

                return;
            }

            var method = (string)message["method"];
            var sessionId = (string)message["sessionId"];
            foreach (var subscriber in subscribers.Values)
            {
                if (subscriber.Method == method && subscriber.SessionId == sessionId)
                {
                    try
                    {
                        subscriber.Handler(message["params"] ?? new JsonObject());
                    }
                    catch (Exception e)
                    {
                        logger?.LogWarning(e, "DevTools event handler for {Method} failed", method);
                    }
                }
            }
        }

        public void Dispose()
        {
            closing.Cancel();
            socket.Dispose();
        }

        private class Subscription : IDisposable
        {
            private readonly Action dispose;

            public Subscription(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose() => dispose();
        }

        private class ScopedProtocolClient : IScopedProtocolClient
        {
            private readonly DefaultProtocolClient client;
            private readonly string sessionId;

            public ScopedProtocolClient(DefaultProtocolClient client, string sessionId)
            {
                this.client = client;
                this.sessionId = sessionId;
            }

            public Task<TResult> SendCommandAsync<TResult>(Command<TResult> command, CancellationToken cancellationToken = default)
            {
                return client.SendCommandAsync(command, sessionId, cancellationToken);
            }

            public IDisposable SubscribeSync<TEvent>(Action<TEvent> handler)
            {
                return client.Subscribe(sessionId, handler);
            }

            /// <summary>The page session lives on the browser connection, which its owner disposes.</summary>
            public void Dispose()
            {
            }
        }
    }
}
