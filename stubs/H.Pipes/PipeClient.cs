// Stand-in for H.Pipes.IPipeClient<T> and H.Pipes.PipeClient<T>: connects to a PipeServer over a
// named pipe (System.IO.Pipes), waits for the server when it is not there yet and connects again
// after the server goes away.
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public interface IPipeClient<T>
    {
        event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;

        bool IsConnected { get; }

        Task WriteAsync(T value, CancellationToken cancellationToken = default);
    }

    public class PipeClient<T> : IPipeClient<T>, IAsyncDisposable
    {
        private readonly string pipeName;
        private readonly NewtonsoftJsonFormatter formatter;
        private readonly CancellationTokenSource disposing = new CancellationTokenSource();
        private readonly object sync = new object();
        private TaskCompletionSource<PipeConnection<T>> connection = NewConnectionSource();
        private Task runTask;

        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;
        public event EventHandler<ConnectionEventArgs<T>> Connected;
        public event EventHandler<ConnectionEventArgs<T>> Disconnected;
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        public PipeClient(string pipeName, NewtonsoftJsonFormatter formatter = null)
        {
            this.pipeName = pipeName;
            this.formatter = formatter ?? new NewtonsoftJsonFormatter();
        }

        public bool IsConnected => connection.Task.IsCompletedSuccessfully;

        /// <summary>
        /// Completes when the server has accepted the connection; waits for the server to appear.
        /// </summary>
        public Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            return GetConnectionAsync(cancellationToken);
        }

        /// <summary>
        /// Waits for a connection first, so a write while the server is away completes once it is
        /// back or the token is cancelled.
        /// </summary>
        public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            var current = await GetConnectionAsync(cancellationToken).ConfigureAwait(false);
            await current.WriteAsync(value, cancellationToken).ConfigureAwait(false);
        }

        private Task<PipeConnection<T>> GetConnectionAsync(CancellationToken cancellationToken)
        {
            lock (sync)
            {
                ObjectDisposedException.ThrowIf(disposing.IsCancellationRequested, this);
                runTask ??= Task.Run(RunAsync);
                return connection.Task.WaitAsync(cancellationToken);
            }
        }

        private async Task RunAsync()
        {
            var token = disposing.Token;
            while (!token.IsCancellationRequested)
            {
                // This stub always connects to a pipe on the local machine, whereas the H.Pipes
                // client also takes a server name.
                var stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    await stream.ConnectAsync(token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    stream.Dispose();
                    return;
                }
                catch (Exception)
                {
                    // The server is not listening yet; try again shortly.
                    stream.Dispose();
                    try
                    {
                        // The wait before the next attempt is fixed at 500 ms in this stub,
                        // whereas H.Pipes lets the client set its reconnection interval.
                        await Task.Delay(500, token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }

                    continue;
                }

                var current = new PipeConnection<T>(pipeName, stream, formatter);
                connection.TrySetResult(current);
                Connected?.Invoke(this, new ConnectionEventArgs<T>(current));
                try
                {
                    await current.ReadLoopAsync(
                        message => MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(current, message)),
                        OnException, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    OnException(e);
                }

                lock (sync)
                {
                    connection = NewConnectionSource();
                }

                current.Close();
                Disconnected?.Invoke(this, new ConnectionEventArgs<T>(current));
            }
        }

        public async ValueTask DisposeAsync()
        {
            Task running;
            lock (sync)
            {
                if (disposing.IsCancellationRequested)
                {
                    return;
                }

                disposing.Cancel();
                running = runTask;
            }

            if (connection.Task.IsCompletedSuccessfully)
            {
                connection.Task.Result.Close();
            }

            if (running != null)
            {
                await running.ConfigureAwait(false);
            }
        }

        private void OnException(Exception exception)
        {
            ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
        }

        private static TaskCompletionSource<PipeConnection<T>> NewConnectionSource()
        {
            return new TaskCompletionSource<PipeConnection<T>>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
