/*
 * Pairs an optional stream with status and metadata; disposing it disposes the stream, if one is
 * set.
 */
namespace Calvora.Common
{
    public class StreamWithStatus : IDisposable
    {
        public Stream? Stream { get; set; }
        public StreamStatus Status { get; set; }
        public DateTimeOffset? ModificationDate { get; set; }
        public string? ContentType { get; set; }
        public void Dispose()
        {
            Stream?.Dispose();
        }
    }
}
