/*
 * Provides an asynchronous cache keyed by strings that stores either raw streams or whole objects
 * and reads them back from a chosen destination, which defaults to disk. It also tracks a
 * modification date per key, optionally paired with a version string.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Caching
{
    public interface ICachingStore
    {
        /// <summary>
        /// If no stream length is passed, streamSize defaults to zero.
        /// </summary>
        Task PutAsync(string key, Stream stream, CachingOptions options, long streamSize = 0L);
        Task PutAsync(string key, object element, CachingOptions options);
        Task<T> GetObjectAsync<T>(string key, CachingDestination cachingDestination = CachingDestination.Disk);
        Task<Stream> GetStreamAsync(string key, CachingDestination cachingDestination = CachingDestination.Disk);
        Task<bool> HasKeyAsync(string key);
        Task<DateTimeOffset?> GetLastModificationDateAsync(string key);
        Task<(DateTimeOffset? LastModificationDate, string LastVersion)> GetLastModificationDateAndVersionAsync(string key);
        Task SetLastModificationDateAsync(string key, DateTimeOffset newModificationDate);
        Task<bool> TryRemoveKeyAsync(string key);
    }
}
