/*
 * Declares a contract for getting a thumbnail stream from a video path or URL at a time offset,
 * with optional width and height limits and cancellation.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion
{
    public interface IVideoThumbnailProvider
    {
        Task<Stream> GetThumbnailAsync(string pathOrUrl, TimeSpan timestamp, int maxWidth = 0, int maxHeight = 0, CancellationToken cancellationToken = default);
    }
}
