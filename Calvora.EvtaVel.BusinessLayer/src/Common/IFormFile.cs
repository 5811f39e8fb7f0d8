/*
 * Describes an uploaded file's metadata and hands over its content as a readable stream or copies
 * it into a target stream, synchronously or asynchronously.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public interface IFormFile
    {
        string ContentType { get; }
        string ContentDisposition { get; }
        long Length { get; }
        string Name { get; }
        string FileName { get; }
        Stream OpenReadStream();
        void CopyTo(Stream target);
        Task CopyToAsync(Stream target, CancellationToken cancellationToken = default);
    }
}
