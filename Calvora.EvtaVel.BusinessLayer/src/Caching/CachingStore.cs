/*
 * Caches values by string key in a process-wide in-memory dictionary and as ".bin" files in the
 * file-store container named "Caching". CachingOptions chooses memory, disk or both for each put.
 * Reads look in memory first, then on disk, and copy a disk file into memory when the caller asks
 * for a memory destination. Writes copy or serialize the value and keep it in memory only up to
 * MaxBytesPerElementInMemory, falling back to disk and dropping any memory entry for the key.
 * Uploads, the metadata writes that follow them, and removals enter a static RoundRobinLock with
 * the key. CleanUp, which Dispose also runs, removes expired memory entries.
 */
using Calvora.Common.Logging;
using Calvora.Common.Threading;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Caching.CachingData;
using Calvora.ServerFileStore;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Caching
{
    public class CachingStore : ICachingStore, IDisposable
    {
        public const string CACHING_STORE_NAME = "Caching";

        private const int DEFAULT_MAX_BYTES_PER_ELEMENT_IN_MEMORY = 50 * 1024 * 1024; // (50 MB)
        private const string FILE_EXTENSION = ".bin";
        /// <summary>
        /// Static, so every CachingStore instance in the process shares these memory entries,
        /// whatever file-store manager it was built with. Protected, so derived classes can reach
        /// them.
        /// </summary>
        protected static readonly ConcurrentDictionary<string, MemoryCachingData> inMemoryCache = new ConcurrentDictionary<string, MemoryCachingData>();
        /// <summary>
        /// Static and shared by all instances. Each put's disk upload and each removal enters it
        /// with the key and leaves it in a finally block.
        /// </summary>
        private static RoundRobinLock roundRobinLock = new RoundRobinLock(10);

        /// <summary>
        /// 50 * 1024 * 1024 = 52,428,800 bytes. Objects are measured by their JSON size and streams
        /// by the bytes copied. A larger value goes to disk only.
        /// </summary>
        public int MaxBytesPerElementInMemory { get; } = DEFAULT_MAX_BYTES_PER_ELEMENT_IN_MEMORY;
        private readonly IFileStoreManager fileStoreManager;
        private readonly ICalvoraLogger logger;

        /// <summary>
        /// logger may be null. Every log call uses ?., so a null logger only turns logging off.
        /// </summary>
        public CachingStore(IFileStoreManager fileStoreManager, ICalvoraLogger logger = null)
        {
            this.fileStoreManager = fileStoreManager;
            this.logger = logger;
        }

        /// <summary>
        /// A memory entry wins over the file. Null means the key is in neither place.
        /// </summary>
        public async Task<DateTimeOffset?> GetLastModificationDateAsync(string key)
        {
            BaseCachingData cachingData = await GetElementByKeyAsync(key).ConfigureAwait(false);

            if (cachingData == null)
            {
                return null;
            }

            return await cachingData.GetLastModificationDate().ConfigureAwait(false);
        }

        /// <summary>
        /// Both values come from the same entry, with memory tried first. A missing key yields
        /// (null, null).
        /// </summary>
        public async Task<(DateTimeOffset? LastModificationDate, string LastVersion)> GetLastModificationDateAndVersionAsync(string key)
        {
            BaseCachingData cachingData = await GetElementByKeyAsync(key).ConfigureAwait(false);

            if (cachingData == null)
            {
                return (null, null);
            }

            DateTimeOffset lastModificationDate = await cachingData.GetLastModificationDate().ConfigureAwait(false);
            string version = await cachingData.GetLastVersion().ConfigureAwait(false);


            return (lastModificationDate, version);
        }
        /// <summary>
        /// With the default Disk destination, a value read from disk is not copied into memory.
        /// Memory or MemoryAndDisk promote it as described in _GetObjectAsync.
        /// </summary>
        public async Task<T> GetObjectAsync<T>(string key, CachingDestination cachingDestination = CachingDestination.Disk)
        {
            T data = await _GetObjectAsync<T>(key, cachingDestination).ConfigureAwait(false);

            return data;
        }

        public async Task<Stream> GetStreamAsync(string key, CachingDestination cachingDestination = CachingDestination.Disk)
        {
            // A memory entry is returned whatever cachingDestination says.
            if (inMemoryCache.TryGetValue(key, out MemoryCachingData memoryCachingData))
            {
                return await memoryCachingData.GetStreamAsync().ConfigureAwait(false);
            }

            IFileStoreFile file = await (await GetFileStoreContainerAsync().ConfigureAwait(false)).GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

            if (file != null)
            {
                // Promotion goes through PutAsync with MemoryAndDisk, so the file is uploaded
                // again from the copied bytes before the new memory entry is read back.
                if (cachingDestination == CachingDestination.MemoryAndDisk || cachingDestination == CachingDestination.Memory)
                {
                    using (Stream s = await file.GetStreamAsync().ConfigureAwait(false))
                    {
                        // streamSize defaults to 0 here, so only the check made while copying can
                        // keep an oversized file out of memory. The file, its date and its version
                        // are kept.
                        await PutAsync(key, s, new CachingOptions(CachingDestination.MemoryAndDisk, file.ModificationDate, await file.GetVersionAsync().ConfigureAwait(false))).ConfigureAwait(false);

                        // If the copy went over the limit, PutAsync leaves no memory entry for the
                        // key, and the file handle fetched above is read directly instead.
                        if (inMemoryCache.TryGetValue(key, out memoryCachingData))
                        {
                            return await memoryCachingData.GetStreamAsync().ConfigureAwait(false);
                        }
                    }
                }

                return await new DiskCachingData(file).GetStreamAsync().ConfigureAwait(false);
            }

            // A key found nowhere yields null rather than an exception.
            return null;
        }

        /// <summary>
        /// Null key or stream returns without doing anything, while options must not be null.
        /// streamSize is the caller's hint: the default 0 always passes the first check, so the
        /// real size is limited while copying. The source stream is read but never disposed here.
        /// </summary>
        public async Task PutAsync(string key, Stream stream, CachingOptions options, long streamSize = 0)
        {
            if (key == null || stream == null) return;
            bool maxMemorySizeReached = false;
            MemoryStream ms = null;
            try
            {
                if (options.Destination == CachingDestination.Memory || options.Destination == CachingDestination.MemoryAndDisk)
                {
                    // Example: streamSize 60,000,000 is over 52,428,800, so nothing is read and
                    // the value goes to the disk phase only.
                    if (streamSize <= MaxBytesPerElementInMemory)
                    {
                        ms = new MemoryStream();

                        // Copy source stream
                        byte[] buffer = new byte[81920];
                        int bytesRead;
                        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                        {
                            // The limit is checked only for seekable sources, after each read and
                            // before that chunk is written. With the 50 MB limit, the chunk that
                            // moves Position past 52,428,800 is dropped and copying stops. A
                            // source that cannot seek is copied whole.
                            if (stream.CanSeek && stream.Position > MaxBytesPerElementInMemory)
                            {
                                logger?.LogCode(LogCode.CachingStore_MaxMemorySizeError, ("Key", key), ("StreamLength", stream.Position.ToString()), ("MaxBytesPerElementInMemory", MaxBytesPerElementInMemory.ToString()));
                                maxMemorySizeReached = true;
                                break;
                            }


                            await ms.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                        }

                        if (!maxMemorySizeReached)
                        {
                            IFileStoreFile file = await (await GetFileStoreContainerAsync().ConfigureAwait(false)).GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

                            // Memory alone deletes an existing file for the key, so the disk does
                            // not keep older content next to the new memory value.
                            if (file != null && options.Destination == CachingDestination.Memory)
                            {
                                await (new DiskCachingData(file)).TryRemoveObjectAsync().ConfigureAwait(false);
                            }

                            // ToArray copies the buffer because ms is disposed in the finally
                            // below. Adding and updating are one step, so a concurrent put or
                            // removal of the key cannot drop this value or leave no entry to update.
                            inMemoryCache.AddOrUpdate(key,
                                k => new MemoryCachingData(key, ms.ToArray(), options.LastModificationDate, options.Version, true, options.TimeToLive),
                                (k, cachingData) => { cachingData.Put(key, ms.ToArray(), options.LastModificationDate, options.Version, options.TimeToLive); return cachingData; });
                        }
                    }
                    else
                    {
                        // Rejected on the caller's streamSize before anything is read, so that
                        // size is logged.
                        logger?.LogCode(LogCode.CachingStore_MaxMemorySizeError, ("Key", key), ("StreamLength", streamSize.ToString()), ("MaxBytesPerElementInMemory", MaxBytesPerElementInMemory.ToString()));
                        maxMemorySizeReached = true;
                    }
                }

                // Runs for Disk and MemoryAndDisk, and also for a memory put that went over the
                // limit, so an oversized value is still cached on disk.
                if (maxMemorySizeReached || options.Destination == CachingDestination.Disk || options.Destination == CachingDestination.MemoryAndDisk)
                {
                    if (maxMemorySizeReached || options.Destination == CachingDestination.Disk)
                    {
                        // Later reads try memory first, so a memory entry is dropped to keep it
                        // from hiding the new file. The entry stays in the dictionary if its own
                        // removal reports failure.
                        if (inMemoryCache.TryGetValue(key, out MemoryCachingData oldDynamicMemoryCachingData))
                        {
                            bool success = await oldDynamicMemoryCachingData.TryRemoveObjectAsync().ConfigureAwait(false);

                            if (success)
                                inMemoryCache.TryRemove(key, out oldDynamicMemoryCachingData);
                        }
                    }

                    IFileStoreContainer container = await GetFileStoreContainerAsync().ConfigureAwait(false);

                    // The copy loop has already consumed the source, so the memory copy is
                    // uploaded. After an overflow, the partly read source itself is uploaded.
                    if (ms != null && !maxMemorySizeReached)
                        stream = ms;

                    // Rewinds whichever stream is uploaded. A non-seekable stream throws
                    // NotSupportedException, which is ignored, so the upload starts from its
                    // current position.
                    try { stream.Position = 0; } catch (NotSupportedException) { }

                    // The lock spans the upload and the metadata writes, so another put or removal
                    // of the same key cannot come between the new content and its date and
                    // version.
                    await roundRobinLock.EnterLockAsync(key).ConfigureAwait(false);
                    try
                    {
                        await container.UploadStreamAsync(stream, MakeValidFileName(key)).ConfigureAwait(false);

                        // With neither a date nor a version, the file is left with whatever
                        // metadata the upload gives it.
                        if (options.LastModificationDate != null || !string.IsNullOrEmpty(options.Version))
                        {
                            IFileStoreFile file = await container.GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

                            if (options.LastModificationDate != null)
                            {
                                await new DiskCachingData(file).SetLastModificationDateAsync(options.LastModificationDate.Value).ConfigureAwait(false);
                            }

                            if (!string.IsNullOrEmpty(options.Version))
                            {
                                file.SetVersion(options.Version);
                            }

                            // One persist call saves both the date and the version set above.
                            await file.PersistAsync().ConfigureAwait(false);
                        }
                    }
                    finally
                    {
                        await roundRobinLock.ExitLockAsync(key).ConfigureAwait(false); ;
                    }
                }
            }
            finally
            {
                // Only the memory copy is disposed. The caller's stream stays open.
                if (ms != null)
                    ms.Dispose();
            }
        }

        /// <summary>
        /// Null key or element returns without doing anything, so a null value is never cached. The
        /// JSON bytes serve only the size check, and the memory entry is built from element itself.
        /// </summary>
        public async Task PutAsync(string key, object element, CachingOptions options)
        {
            if (key == null || element == null) return;
            bool maxMemorySizeReached = false;
            if (options.Destination == CachingDestination.Memory || options.Destination == CachingDestination.MemoryAndDisk)
            {
                using (MemoryStream tempStream = new MemoryStream())
                {
                    await JsonSerializer.SerializeAsync(tempStream, element);

                    // Example: an object whose JSON is 60,000,000 bytes exceeds 52,428,800, so it
                    // is logged and only the disk phase below stores it.
                    if (tempStream.Length > MaxBytesPerElementInMemory)
                    {
                        logger?.LogCode(LogCode.CachingStore_MaxMemorySizeError, ("Key", key), ("Object byte size", tempStream.Length.ToString()), ("MaxBytesPerElementInMemory", MaxBytesPerElementInMemory.ToString()));
                        maxMemorySizeReached = true;
                    }

                    if (!maxMemorySizeReached)
                    {
                        IFileStoreFile file = await (await GetFileStoreContainerAsync().ConfigureAwait(false)).GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);
                        if (file != null && options.Destination == CachingDestination.Memory)
                        {
                            await (new DiskCachingData(file)).TryRemoveObjectAsync().ConfigureAwait(false);
                        }

                        // One step, as in the stream put, so a concurrent put or removal of the
                        // key cannot drop this value or leave no entry to update.
                        inMemoryCache.AddOrUpdate(key,
                            k => new MemoryCachingData(key, element, options.LastModificationDate, options.Version, false, options.TimeToLive),
                            (k, cachingData) => { cachingData.Put(key, element, options.LastModificationDate, options.Version, options.TimeToLive); return cachingData; });
                    }
                }
            }
            if (maxMemorySizeReached || options.Destination == CachingDestination.Disk || options.Destination == CachingDestination.MemoryAndDisk)
            {
                if (maxMemorySizeReached || options.Destination == CachingDestination.Disk)
                {
                    // Same as in the stream put: a memory entry must not hide the newer file from
                    // memory-first reads.
                    if (inMemoryCache.TryGetValue(key, out MemoryCachingData oldDynamicMemoryCachingData))
                    {
                        bool success = await oldDynamicMemoryCachingData.TryRemoveObjectAsync().ConfigureAwait(false);

                        if (success)
                            inMemoryCache.TryRemove(key, out oldDynamicMemoryCachingData);
                    }
                }

                IFileStoreContainer container = await GetFileStoreContainerAsync().ConfigureAwait(false);

                System.IO.Stream stream;
                // A byte array is written as its raw bytes. Anything else is written as JSON.
                if (element is byte[])
                {
                    stream = new MemoryStream(element as byte[]);
                }
                else
                {
                    stream = StreamUtils.SerializeToJsonStream(element);
                }

                // The stream created above is disposed once the upload and the metadata writes
                // finish.
                using (stream)
                {
                    await roundRobinLock.EnterLockAsync(key).ConfigureAwait(false);
                    try
                    {
                        await container.UploadStreamAsync(stream, MakeValidFileName(key)).ConfigureAwait(false);
                        if (options.LastModificationDate != null || !string.IsNullOrEmpty(options.Version))
                        {
                            IFileStoreFile file = await container.GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

                            if (options.LastModificationDate != null)
                            {
                                await new DiskCachingData(file).SetLastModificationDateAsync(options.LastModificationDate.Value);
                            }

                            if (!string.IsNullOrEmpty(options.Version))
                            {
                                file.SetVersion(options.Version);
                            }

                            await file.PersistAsync().ConfigureAwait(false);
                        }
                    }
                    finally
                    {
                        await roundRobinLock.ExitLockAsync(key).ConfigureAwait(false); ;
                    }
                }
            }
        }

        /// <summary>
        /// Throws on a null key. The lock is entered here, and the helper gets createLock false so
        /// it does not enter the lock again for the same key. Returns false and keeps the
        /// dictionary entry when removing the memory value or the file fails.
        /// </summary>
        public async Task<bool> TryRemoveKeyAsync(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            bool success = true;

            try
            {
                await roundRobinLock.EnterLockAsync(key).ConfigureAwait(false);

                bool cachingDataSuccess = await _TryRemoveObjectAsync(key, false).ConfigureAwait(false);

                if (!cachingDataSuccess)
                {
                    return false;
                }

                // The dictionary entry goes only after both stored copies are removed. TryRemove
                // can still fail if another thread, CleanUp for instance, removed the key after
                // ContainsKey.
                if (inMemoryCache.ContainsKey(key))
                {
                    if (!inMemoryCache.TryRemove(key, out _))
                    {
                        logger?.LogCode(LogCode.CachingStore_CannotRemove, ("Key", key), ("Location", "memory"));
                        success = false;
                    }
                }
            }
            finally
            {
                // Also runs after the early return false, so the lock is always released.
                await roundRobinLock.ExitLockAsync(key).ConfigureAwait(false);
            }

            return success;
        }

        /// <summary>
        /// Removes the memory value and the file but leaves the dictionary entry to the caller. Any
        /// exception is logged and turned into false. The lock is entered and released here only
        /// when createLock is true.
        /// </summary>
        private async Task<bool> _TryRemoveObjectAsync(string key, bool createLock = true)
        {
            bool success = true;

            try
            {
                if (createLock)
                    await roundRobinLock.EnterLockAsync(key).ConfigureAwait(false);

                IFileStoreContainer container = await GetFileStoreContainerAsync().ConfigureAwait(false);

                if (inMemoryCache.TryGetValue(key, out MemoryCachingData memoryCachingData))
                {
                    if (!await memoryCachingData.TryRemoveObjectAsync().ConfigureAwait(false))
                    {
                        logger?.LogCode(LogCode.CachingStore_CannotRemove, ("Key", key), ("Location", "memory"));
                        success = false;
                    }
                }

                // The file is looked up even when the memory removal failed, so both places are
                // always attempted.
                string fileName = MakeValidFileName(key);
                if (await container.FileExistsAsync(fileName).ConfigureAwait(false))
                {
                    DiskCachingData diskData = new DiskCachingData(await container.GetFileAsync(fileName, true).ConfigureAwait(false));
                    if (!await diskData.TryRemoveObjectAsync().ConfigureAwait(false))
                    {
                        logger?.LogCode(LogCode.CachingStore_CannotRemove, ("Key", key), ("FileName", fileName), ("Location", "disk"));
                        success = false;
                    }
                }
            }
            catch (Exception e)
            {
                logger?.LogCode(LogCode.CachingStore_CannotRemove, e, ("Key", key));
                success = false;
            }
            finally
            {
                if (createLock)
                    await roundRobinLock.ExitLockAsync(key).ConfigureAwait(false);
            }

            return success;
        }

        /// <summary>
        /// Runs without the key lock. Updates every copy that exists and throws
        /// InvalidOperationException only when neither memory nor disk has the key.
        /// </summary>
        public async Task SetLastModificationDateAsync(string key, DateTimeOffset newModificationDate)
        {
            bool updated = false;

            if (inMemoryCache.TryGetValue(key, out MemoryCachingData memoryCachingData))
            {
                await memoryCachingData.SetLastModificationDateAsync(newModificationDate).ConfigureAwait(false);
                updated = true;
            }

            IFileStoreFile file = await (await GetFileStoreContainerAsync().ConfigureAwait(false)).GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

            if (file != null)
            {
                await new DiskCachingData(file).SetLastModificationDateAsync(newModificationDate).ConfigureAwait(false);
                updated = true;
            }

            if (!updated)
            {
                throw new InvalidOperationException($"Could not find requested key in memory or disk.");
            }
        }

        public async Task<bool> HasKeyAsync(string key)
        {
            // Whether a memory entry has expired is not checked here.
            BaseCachingData cachingData = await GetElementByKeyAsync(key).ConfigureAwait(false);

            return cachingData != null;
        }

        /// <summary>
        /// A memory hit is returned whatever the destination. For a disk hit with a memory
        /// destination, the object is read, then passed to PutAsync with MemoryAndDisk, which
        /// serializes it again and re-uploads the file with its date and version. It is then read
        /// back from memory. If no memory entry results, because of a null result or a JSON size
        /// over the limit, the file is read a second time.
        /// </summary>
        private async Task<T> _GetObjectAsync<T>(string key, CachingDestination cachingDestination)
        {
            if (inMemoryCache.TryGetValue(key, out MemoryCachingData memoryCachingData))
            {
                return await memoryCachingData.GetObjectAsync<T>().ConfigureAwait(false);
            }

            IFileStoreFile file = await (await GetFileStoreContainerAsync().ConfigureAwait(false)).GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

            if (file != null)
            {
                if (cachingDestination == CachingDestination.MemoryAndDisk || cachingDestination == CachingDestination.Memory)
                {
                    T cacheResult = await new DiskCachingData(file).GetObjectAsync<T>().ConfigureAwait(false);

                    await PutAsync(key, cacheResult, new CachingOptions(CachingDestination.MemoryAndDisk, file.ModificationDate, await file.GetVersionAsync().ConfigureAwait(false))).ConfigureAwait(false);

                    if (inMemoryCache.TryGetValue(key, out memoryCachingData))
                    {
                        return await memoryCachingData.GetObjectAsync<T>().ConfigureAwait(false);
                    }
                }

                return await new DiskCachingData(file).GetObjectAsync<T>().ConfigureAwait(false);
            }

            // A missing key yields default(T), for example null or 0.
            return default(T);
        }

        /// <summary>
        /// Asks the manager for the container on every call. Nothing is cached in this class.
        /// </summary>
        public async Task<IFileStoreContainer> GetFileStoreContainerAsync()
        {
            return await fileStoreManager.GetContainerByName(CACHING_STORE_NAME).ConfigureAwait(false);
        }

        /// <summary>
        /// A memory entry wins, and the disk is not consulted when the key is in the dictionary.
        /// Returns null when the key is in neither place.
        /// </summary>
        private async Task<BaseCachingData> GetElementByKeyAsync(string key)
        {
            BaseCachingData cachingData = null;

            if (inMemoryCache.TryGetValue(key, out MemoryCachingData memoryCachingData))
            {
                cachingData = memoryCachingData;
            }
            else
            {
                IFileStoreFile file = await (await GetFileStoreContainerAsync().ConfigureAwait(false)).GetFileAsync(MakeValidFileName(key), true).ConfigureAwait(false);

                if (file != null)
                {
                    return new DiskCachingData(file);
                }
            }

            return cachingData;
        }

        /// <summary>
        /// Every disk access for a key goes through here, so reads, writes and removals use the
        /// same file name.
        /// </summary>
        private string MakeValidFileName(string key)
        {
            return IoUtils.MakeValidFileName(key, FILE_EXTENSION);
        }

        /// <summary>
        /// Static, so it clears expired entries for every instance. The expired entries are first
        /// collected into a list and then removed one by one. Files on disk are not touched.
        /// </summary>
        public static void CleanUp()
        {
            foreach (var dynamicMemoryCachingData in inMemoryCache.Where(e => e.Value.IsExpired).ToList())
            {
                inMemoryCache.TryRemove(dynamicMemoryCachingData.Key, out _);
            }
        }

        /// <summary>
        /// Runs the static CleanUp, which removes expired entries shared by every instance. Entries
        /// that have not expired stay.
        /// </summary>
        public virtual void Dispose()
        {
            CleanUp();
        }
    }
}
