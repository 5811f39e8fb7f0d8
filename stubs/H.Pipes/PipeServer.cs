// Stand-in for H.Pipes.PipeServer<T>: a named-pipe server (System.IO.Pipes; a Unix domain socket on
// Linux) that accepts any number of clients and exchanges length-prefixed formatted messages.
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public class PipeServer<T> : IAsyncDisposable
    {
        private readonly string pipeName;
        private readonly NewtonsoftJsonFormatter formatter;
        private readonly ConcurrentDictionary<PipeConnection<T>, byte> connections = new ConcurrentDictionary<PipeConnection<T>, byte>();
        private CancellationTokenSource cancellation;
        private Task acceptTask;
        private int connectionCount;

        public event EventHandler<ConnectionEventArgs<T>> ClientConnected;
        public event EventHandler<ConnectionEventArgs<T>> ClientDisconnected;
        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        public PipeServer(string pipeName, NewtonsoftJsonFormatter formatter = null)
        {
            this.pipeName = pipeName;
            this.formatter = formatter ?? new NewtonsoftJsonFormatter();
        }

        /// <summary>
        /// Returns once the first pipe instance is listening; clients are then accepted in the
        /// background until StopAsync.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken = default)
        {
            if (acceptTask != null)
            {
                throw new InvalidOperationException("Server is already started");
            }

            cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var first = CreateStream();
            acceptTask = Task.Run(() => AcceptLoopAsync(first, cancellation.Token));
            return Task.CompletedTask;
        }

        private NamedPipeServerStream CreateStream()
        {
            return new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task AcceptLoopAsync(NamedPipeServerStream stream, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    stream ??= CreateStream();
                    await stream.WaitForConnectionAsync(token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    stream?.Dispose();
                    return;
                }
                catch (Exception e)
                {
                    stream?.Dispose();
                    stream = null;
                    OnException(e);
                    await Task.Delay(100).ConfigureAwait(false);
                    continue;
                }

                var connection = new PipeConnection<T>($"{pipeName}_{Interlocked.Increment(ref connectionCount)}", stream, formatter);
                stream = null;
                _ = Task.Run(() => HandleConnectionAsync(connection, token));
            }
        }

        private async Task HandleConnectionAsync(PipeConnection<T> connection, CancellationToken token)
        {
            connections[connection] = 0;
            ClientConnected?.Invoke(this, new ConnectionEventArgs<T>(connection));
            try
            {
                await connection.ReadLoopAsync(
                    message => MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(connection, message)),
                    OnException, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                OnException(e);
            }

            connections.TryRemove(connection, out _);
            connection.Close();
            ClientDisconnected?.Invoke(this, new ConnectionEventArgs<T>(connection));
        }

        /// <summary>
        /// Sends the message to every connected client. A client that cannot be written to is
        /// reported through ExceptionOccurred.
        /// </summary>
        public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            foreach (var connection in connections.Keys.ToList())
            {
                try
                {
                    await connection.WriteAsync(value, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                    OnException(e);
                }
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken = default)
        {
            if (acceptTask == null)
            {
                return;
            }

            cancellation.Cancel();
            await acceptTask.ConfigureAwait(false);
            acceptTask = null;
            foreach (var connection in connections.Keys.ToList())
            {
                connection.Close();
            }
        }

        public async ValueTask DisposeAsync()
        {
            await StopAsync().ConfigureAwait(false);
        }

        private void OnException(Exception exception)
        {
            ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
        }
    }
}
