/*
 * Abstract cached entry that CachingStore reads, dates and removes the same way whether it is held
 * in memory or on disk, as a typed object or as a stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Caching
{
    public abstract class BaseCachingData
    {
        public abstract Task<DateTimeOffset> GetLastModificationDate();
        public abstract Task<string> GetLastVersion();
        public abstract Task SetLastModificationDateAsync(DateTimeOffset newModificationDate);
        public abstract Task<T> GetObjectAsync<T>();
        public abstract Task<Stream> GetStreamAsync();
        public abstract Task<bool> TryRemoveObjectAsync();
    }
}
