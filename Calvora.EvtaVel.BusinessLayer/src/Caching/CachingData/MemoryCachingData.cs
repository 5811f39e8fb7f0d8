/*
 * Holds one cached value in memory together with its version, modification date and an optional
 * time to live. Reads and writes through the overridden methods and Put refresh the last access
 * time, so expiry is sliding: an entry with a time to live stays alive as long as it keeps being
 * used within that span. Stream content is held as a byte array and wrapped in a new MemoryStream
 * on each read; other objects are served as JSON streams.
 */
using Calvora.Common.Utils;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Caching.CachingData
{
    public class MemoryCachingData : BaseCachingData
    {
        private TimeSpan? timeToLive;
        private object data;
        /// <summary>
        /// Defaults to the moment the instance is created when no date is supplied.
        /// </summary>
        public DateTimeOffset lastModificationDate = DateTimeOffset.Now;
        private DateTime lastAccess = DateTime.UtcNow;
        private string version;
        public bool IsStream { get; private set; }

        public long? Length
        {
            get
            {
                // Null unless the held value is itself a Stream; a byte array payload also gives
                // null.
                if (data is not Stream stream) return null;
                return stream.Length;
            }
        }

        public MemoryCachingData(string versionkey, object element, DateTimeOffset? lastModificationDate, string version, bool isStream, TimeSpan? timeToLive = null)
        {
            // A null date keeps the creation-time default set on the field.
            if (lastModificationDate != null) this.lastModificationDate = lastModificationDate.Value;

            data = element;
            this.version = version;
            IsStream = isStream;
            this.timeToLive = timeToLive;
        }

        public bool IsExpired
        {
            get
            {
                // Measured from the last access, not from creation; for example, with a 10 minute
                // time to live and a last access at 12:00 UTC, the entry reports expired from just
                // after 12:10 UTC. A null time to live never expires.
                return (timeToLive != null && DateTime.UtcNow > lastAccess.Add(timeToLive.Value));
            }
        }

        /// <summary>
        ///     In memory delete
        /// </summary>
        /// <returns></returns>
        public override Task<bool> TryRemoveObjectAsync()
        {
            // Disposing releases resources held by the value before the reference is dropped;
            // exceptions from Dispose are swallowed so that removal still succeeds.
            if (data is IDisposable)
            {
                try
                {
                    //not all IDisposable implements dispose correctly
                    (data as IDisposable).Dispose();
                }
                catch (Exception) { }
            }

            // Removal does not count as an access and always reports success, even when the data
            // was already null.
            data = null;
            return Task.FromResult(true);
        }

        public override Task<DateTimeOffset> GetLastModificationDate()
        {
            OnAccess();
            return Task.FromResult(lastModificationDate);
        }

        public override Task<string> GetLastVersion()
        {
            OnAccess();
            return Task.FromResult(version);
        }

        public override Task SetLastModificationDateAsync(DateTimeOffset newModificationDate)
        {
            OnAccess();
            lastModificationDate = newModificationDate;
            return Task.CompletedTask;
        }

        public override Task<T> GetObjectAsync<T>()
        {
            OnAccess();
            // A direct cast, so requesting a type that does not match the stored value throws
            // InvalidCastException.
            return Task.FromResult((T)data);
        }

        public override async Task<Stream> GetStreamAsync()
        {
            OnAccess();
            // When IsStream is set the value must be a byte array; each call returns a fresh
            // MemoryStream over it, so concurrent readers do not share a position.
            if (IsStream)
            {
                var ms = await GetObjectAsync<byte[]>().ConfigureAwait(false);
                return new MemoryStream(ms);
            }
            else
            {
                var obj = await GetObjectAsync<object>().ConfigureAwait(false);
                return StreamUtils.SerializeToJsonStream(obj);
            }
        }

        /// <summary>
        /// Replaces value, version, date and time to live in place and counts as an access, which
        /// restarts the expiry window.
        /// </summary>
        public Task Put<T>(string key, T element, DateTimeOffset? modificationDate, string version, TimeSpan? timeToLive = null)
        {
            modificationDate ??= DateTimeOffset.Now;
            data = element;
            this.version = version;
            lastModificationDate = modificationDate ?? DateTimeOffset.UtcNow;
            this.timeToLive = timeToLive;
            OnAccess();
            return Task.CompletedTask;
        }

        void OnAccess()
        {
            lastAccess = DateTime.UtcNow;
        }
    }
}
