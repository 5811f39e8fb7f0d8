/*
 * Presents one stored file as cache data: dates and versions come from the file's metadata, object
 * reads deserialize the file content as JSON or return its raw bytes, and date changes and
 * deletions are written back through PersistAsync. The same file object is read and updated for
 * the whole lifetime of the instance.
 */
using Calvora.Common.Utils;
using Calvora.ServerFileStore;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Caching.CachingData
{
    public class DiskCachingData : BaseCachingData
    {
        private IFileStoreFile file;

        public DiskCachingData(IFileStoreFile file)
        {
            this.file = file;
        }

        public override Task<DateTimeOffset> GetLastModificationDate()
        {
            return Task.FromResult(file.ModificationDate.Value);
        }

        /// <summary>
        /// The version is the file store's own value for the file, which callers can use as an ETag
        /// for conditional requests.
        /// </summary>
        public override async Task<string> GetLastVersion()
        {
            return await file.GetVersionAsync().ConfigureAwait(false);
        }

        public override async Task SetLastModificationDateAsync(DateTimeOffset newModificationDate)
        {
            file.SetModificationDate(newModificationDate);
            // The date change is followed by PersistAsync so it is stored, in the same way as a
            // deletion.
            await file.PersistAsync().ConfigureAwait(false);
        }

        public override async Task<T> GetObjectAsync<T>()
        {
            // A null file yields the default of T, which is null for reference types.
            if (file == null) return default;

            var jsonData = await file.GetStreamAsync().ConfigureAwait(false);
            // byte[] is special-cased to return the raw content, because the JSON path would try
            // to parse binary data.
            if (typeof(T) == typeof(byte[]))
            {
                using (jsonData)
                {
                    var ms = new MemoryStream();
                    // Copying into a MemoryStream buffers the whole file, so the returned array is
                    // independent of the disposed source stream.
                    await jsonData.CopyToAsync(ms);
                    return (T)(object)ms.ToArray();
                }
            }
            else
            {
                using (jsonData) return StreamUtils.DeserializeJsonFromStream<T>(jsonData);
            }
        }

        public override async Task<Stream> GetStreamAsync()
        {
            // The caller owns the returned stream and must dispose it.
            if (file == null) return null;

            return await file.GetStreamAsync().ConfigureAwait(false);
        }

        public override async Task<bool> TryRemoveObjectAsync()
        {
            // Returns false for a missing or already deleted file, so removing twice is harmless.
            if (file == null || file.Deleted) return false;

            file.DeleteFile();
            await file.PersistAsync().ConfigureAwait(false);
            return true;
        }
    }
}
