// Stand-in for H.Pipes.PipeConnection<T>: one connected pipe stream carrying length-prefixed frames
// (4-byte little-endian length, then the formatter's bytes).
using System;
using System.Buffers.Binary;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;

namespace H.Pipes
{
    public class PipeConnection<T>
    {
        private readonly Stream stream;
        private readonly NewtonsoftJsonFormatter formatter;
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);

        public string PipeName { get; }

        internal PipeConnection(string pipeName, Stream stream, NewtonsoftJsonFormatter formatter)
        {
            PipeName = pipeName;
            this.stream = stream;
            this.formatter = formatter;
        }

        public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
        {
            var payload = formatter.Serialize(value);
            var frame = new byte[4 + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
            payload.CopyTo(frame, 4);

            await writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(frame, cancellationToken).ConfigureAwait(false);
                await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                writeLock.Release();
            }
        }

        /// <summary>
        /// Reads frames until the other side closes the pipe. A frame that does not deserialize is
        /// reported and skipped.
        /// </summary>
        internal async Task ReadLoopAsync(Action<T> onMessage, Action<Exception> onException, CancellationToken cancellationToken)
        {
            var header = new byte[4];
            while (!cancellationToken.IsCancellationRequested)
            {
                if (!await ReadExactAsync(header, cancellationToken).ConfigureAwait(false))
                {
                    return;
                }

                var payload = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
                if (!await ReadExactAsync(payload, cancellationToken).ConfigureAwait(false))
                {
                    return;
                }

                T message;
                try
                {
                    message = formatter.Deserialize<T>(payload);
                }
                catch (Exception e)
                {
                    onException(e);
                    continue;
                }

                try
                {
                    onMessage(message);
                }
                catch (Exception e)
                {
                    onException(e);
                }
            }
        }

        private async Task<bool> ReadExactAsync(byte[] buffer, CancellationToken cancellationToken)
        {
            var offset = 0;
            while (offset < buffer.Length)
            {
                var read = await stream.ReadAsync(buffer.AsMemory(offset), cancellationToken).ConfigureAwait(false);
                if (read == 0)
                {
                    return false;
                }

                offset += read;
            }

            return true;
        }

        internal void Close()
        {
            stream.Dispose();
        }
    }
}
