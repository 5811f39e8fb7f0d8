/*
 * Downloads remote files over HTTP and keeps them in an ICachingStore, revalidating either after a
 * fixed interval or once a day after a given time. Alongside each cached payload stored under key,
 * a CachingStoreUtilsStatus record is stored under key plus a status suffix, holding the url, the
 * time of the last validation and the content type. Both public getters check that record first;
 * if it is fresh and the payload exists, they return the cached stream. Otherwise
 * DownloadStreamAsync sends a conditional GET through DownloadFileIfNewer, stores any new body,
 * and returns whatever the store then holds, tagged with a StreamStatus. The clear and query
 * helpers work on the same pair of keys.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.Common.Utils;
using Calvora.Identity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Caching
{
    public static class CachingStoreUtils
    {
        // //////////////////////////////////////////////////////////////////////////////////////
        //keys should end with those suffixes
        const string CACHING_STORE_UTILS_STATUS_SUFFIX = "_CachingStoreUtilsStatus";

        /// <summary>
        ///     Stream will contain a valid stream (ignore if StreamStatus==Success)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cachingStore"></param>
        /// <param name="httpClient"></param>
        /// <param name="logger"></param>
        /// <param name="checkEvery"></param>
        /// <param name="timeout"></param>
        /// <param name="headerParams"></param>
        /// <param name="key"></param>
        /// <param name="cachingDestination"></param>
        /// <returns>Attention! method may return a stream even if absent from cache</returns>
        public static async Task<StreamWithStatus> GetFileStreamAsync(string url, ICachingStore cachingStore, HttpClient httpClient, ICalvoraLogger logger = null, TimeSpan? checkEvery = null, TimeSpan? timeout = null, List<KeyValuePair<string, string>> headerParams = null, string key = null, CachingDestination cachingDestination = CachingDestination.Disk)
        {
            //compute key
            if (key == null) key = CalculateKey(url);

            //Get last cached Validation
            var cacheStatus = await cachingStore.GetObjectAsync<CachingStoreUtilsStatus>(key + CACHING_STORE_UTILS_STATUS_SUFFIX, cachingDestination).ConfigureAwait(false);
            // The cache is used only when a status record exists, checkEvery is given and
            // lastValidation plus checkEvery is not yet past; for example, validated at 10:00 with
            // checkEvery of one hour, a call at 10:30 reads the cache and one at 11:05
            // revalidates. A null checkEvery revalidates on every call.
            var lastValidation = cacheStatus?.LastValidation;

            //if a file was validated and it's not yet time to check the online one
            if (!(lastValidation == null || checkEvery == null || lastValidation + checkEvery < DateTimeOffset.Now))
            {
                //Take file stream
                var stream = await cachingStore.GetStreamAsync(key, cachingDestination).ConfigureAwait(false);

                //Take modificationDate
                var modificationDate = await cachingStore.GetLastModificationDateAsync(key).ConfigureAwait(false);

                // If the status record is fresh but the payload is gone, execution falls through
                // to a download.
                if (stream != null) return new StreamWithStatus() { Stream = stream, Status = StreamStatus.CACHED, ModificationDate = modificationDate, ContentType = cacheStatus?.ContentType };
            }

            logger?.Log(LogLevel.Information, "Validating file: {file}", url);

            // The old status is passed on so that its content type survives a response that
            // carries none, such as a 304.
            return await DownloadStreamAsync(key, url, cachingStore, httpClient, cachingDestination, logger, timeout, headerParams, cacheStatus).ConfigureAwait(false);
        }

        /// <summary>
        /// </summary>
        /// <since>6.3.0</since>
        /// <param name="url"></param>
        /// <param name="timeOfDay"></param>
        /// <param name="cachingStore"></param>
        /// <param name="httpClient"></param>
        /// <param name="logger"></param>
        /// <param name="timeout"></param>
        /// <param name="headerParams"></param>
        /// <param name="key"></param>
        /// <param name="cachingDestination"></param>
        /// <returns></returns>
        public static async Task<StreamWithStatus> GetFileStreamDailyUpdateAsync(string url, TimeSpan timeOfDay, ICachingStore cachingStore, HttpClient httpClient, ICalvoraLogger logger = null, TimeSpan? timeout = null, List<KeyValuePair<string, string>> headerParams = null, string key = null, CachingDestination cachingDestination = CachingDestination.Disk)
        {
            //compute key
            if (key == null) key = CalculateKey(url);

            //Get last cached Validation
            var cacheStatus = await cachingStore.GetObjectAsync<CachingStoreUtilsStatus>(key + CACHING_STORE_UTILS_STATUS_SUFFIX, cachingDestination).ConfigureAwait(false);
            // A null here, because no status record exists, forces a download.
            var lastValidation = cacheStatus?.LastValidation;

            //look for updated 
            DateTimeOffset refreshTimeStamp = DateTimeOffset.Now.Date.Add(timeOfDay); //today at time HH:mm
            // The refresh point is the most recent occurrence of timeOfDay; for example, with
            // 06:00, a call at 05:00 uses yesterday 06:00 and a call at 07:00 uses today 06:00.
            // The cache is served only if it was validated at or after that point.
            if (refreshTimeStamp > DateTimeOffset.Now) refreshTimeStamp = refreshTimeStamp.AddDays(-1);

            if (!(lastValidation == null || lastValidation < refreshTimeStamp))
            {
                //Take file stream
                var stream = await cachingStore.GetStreamAsync(key, cachingDestination).ConfigureAwait(false);
                if (stream != null)
                {
                    //Take modificationDate
                    var modificationDate = await cachingStore.GetLastModificationDateAsync(key).ConfigureAwait(false);

                    // cacheStatus is non-null here because lastValidation was non-null.
                    return new StreamWithStatus() { Stream = stream, Status = StreamStatus.CACHED, ModificationDate = modificationDate, ContentType = cacheStatus.ContentType };
                }
            }

            return await DownloadStreamAsync(key, url, cachingStore, httpClient, cachingDestination, logger, timeout, headerParams, cacheStatus).ConfigureAwait(false);
        }

        /// <summary>
        ///     Remove All intermediate files associated to remote url.
        ///     This is the only viable way to force a cache invalidation
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cachingStore"></param>
        /// <returns></returns>
        public static async Task ClearCacheForUrl(string url, ICachingStore cachingStore)
        {
            string key = CalculateKey(url);
            await ClearCacheForKey(key, cachingStore).ConfigureAwait(false);
        }

        public static async Task ClearCacheForKey(string key, ICachingStore cachingStore)
        {
            // Removing the status record guarantees that the next get finds no validation and
            // downloads, even if the payload removal has no effect.
            await cachingStore.TryRemoveKeyAsync(key + CACHING_STORE_UTILS_STATUS_SUFFIX).ConfigureAwait(false);
            await cachingStore.TryRemoveKeyAsync(key).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the default Disk destination when reading the status record.
        /// </summary>
        public static async Task<DateTimeOffset?> GetLastValidationDateOfUrl(string url, ICachingStore cachingStore)
        {
            string key = CalculateKey(url);
            return await GetLastValidationDateOfKey(key, cachingStore).ConfigureAwait(false);
        }

        public static async Task<DateTimeOffset?> GetLastValidationDateOfKey(string key, ICachingStore cachingStore, CachingDestination cachingDestination = CachingDestination.Disk)
        {
            var cachingStoreUtilsStatus = await cachingStore.GetObjectAsync<CachingStoreUtilsStatus>(key + CACHING_STORE_UTILS_STATUS_SUFFIX, cachingDestination).ConfigureAwait(false);
            return cachingStoreUtilsStatus?.LastValidation;
        }

        /// <summary>
        /// Gets the stored date and version, performs the conditional download and records the
        /// validation, then stores any new body and returns the stream read back from the store.
        /// Network failures and timeouts return the existing cached stream, possibly null, with an
        /// error status and leave the status record untouched, so the next call tries again.
        /// </summary>
        private static async Task<StreamWithStatus> DownloadStreamAsync(string key, string url, ICachingStore cachingStore, HttpClient httpClient, CachingDestination cachingDestination = CachingDestination.Disk, ICalvoraLogger logger = null, TimeSpan? timeout = null, List<KeyValuePair<string, string>> headerParams = null, CachingStoreUtilsStatus oldCacheStatus = null)
        {
            CachingStoreUtilsStatus cacheStatus;
            HttpResponseMessage response = null;
            try
            {
                (DateTimeOffset? lastModificationDate, string version) = await cachingStore.GetLastModificationDateAndVersionAsync(key).ConfigureAwait(false);
                // A null response means the server answered 304 or 204, so the cached copy stays
                // current.
                response = await DownloadFileIfNewer(url, httpClient, logger, timeout, lastModificationDate, version, headerParams).ConfigureAwait(false);
                if (response?.StatusCode == HttpStatusCode.NotFound)
                {
                    logger?.LogCode(LogCode.File_DownloadFailedError, ("Url", url));
                    // On 404 the status record is not updated, and any previously cached copy is
                    // still returned alongside NOTFOUND.
                    return new StreamWithStatus() { Stream = await cachingStore.GetStreamAsync(key, CachingDestination.Disk).ConfigureAwait(false), Status = StreamStatus.NOTFOUND };
                }

                // Validation time is recorded even for a null response; the content type comes
                // from the response when present, otherwise from the previous record.
                cacheStatus = new CachingStoreUtilsStatus(url, DateTimeOffset.Now, response?.Content?.Headers?.ContentType?.ToString() ?? oldCacheStatus?.ContentType);
                await cachingStore.PutAsync(key + CACHING_STORE_UTILS_STATUS_SUFFIX, cacheStatus, new CachingOptions(cachingDestination, DateTimeOffset.Now)).ConfigureAwait(false);
            }
            catch (HttpRequestException httpex)
            {
                // Failures caused by an unknown host are not logged as download errors.
                if ((httpex.InnerException as SocketException)?.SocketErrorCode != SocketError.HostNotFound)
                {
                    logger?.LogCode(LogCode.File_DownloadFailedError, httpex, ("Url", url));
                }

                //Precondition failed - 412
                if (httpex.StatusCode == HttpStatusCode.PreconditionFailed)
                {
                    // A 412 answer means the caller's If-Match value did not match; the ETag that
                    // was sent is logged.
                    logger?.LogCode(LogCode.File_DownloadFailed_WrongETag, ("ETag", headerParams?.FirstOrDefault(h => h.Key == "If-Match").Value));
                }
                return new StreamWithStatus() { Stream = await cachingStore.GetStreamAsync(key, CachingDestination.Disk).ConfigureAwait(false), Status = StreamStatus.ERROR };
            }
            catch (TaskCanceledException tcex)
            {
                logger?.LogCode(LogCode.File_DownloadFailed_TimeoutReach, tcex, ("Url", url));
                // Raised when the timeout token given to SendAsync fires.
                return new StreamWithStatus() { Stream = await cachingStore.GetStreamAsync(key, CachingDestination.Disk).ConfigureAwait(false), Status = StreamStatus.TIMEOUT };
            }
            catch (MissingTokenException identityException)
            {
                logger?.LogCode(LogCode.File_DownloadFailedError, identityException, ("Url", url));
                return new StreamWithStatus() { Stream = await cachingStore.GetStreamAsync(key, CachingDestination.Disk).ConfigureAwait(false), Status = StreamStatus.ERROR };
            }

            try
            {
                //New file cached, marked as OK
                var status = StreamStatus.CACHED;

                //Take online file stream
                //and put it  into storage 
                if (response != null)
                {
                    // The server's ETag is kept as the version, so the next request can send it in
                    // If-None-Match.
                    response.Headers.TryGetValues(HttpResponseHeader.ETag.ToString(), out var etags);
                    using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        // The declared Content-Length is used as the size when present, otherwise
                        // the stream length if seekable, otherwise 0.
                        await cachingStore.PutAsync(
                            key,
                            responseStream,
                            new CachingOptions(cachingDestination, response?.Content.Headers?.LastModified ?? DateTimeOffset.Now, etags?.FirstOrDefault()),
                            response.Content.Headers.ContentLength ?? (responseStream.CanSeek ? responseStream.Length : 0)
                            ).ConfigureAwait(false);
                    }

                    // NEW only when a body was actually stored; a not-modified answer keeps
                    // CACHED.
                    status = StreamStatus.NEW;
                }

                //This is the stream we got from memory and filesystem caching store
                var stream = await cachingStore.GetStreamAsync(key, CachingDestination.Disk).ConfigureAwait(false);
                //take last modification-date from storing
                var cc = await cachingStore.GetLastModificationDateAsync(key).ConfigureAwait(false);

                // A not-modified answer with no stored payload ends here as ERROR.
                if (stream == null)
                {
                    //there is no caching-store cached version
                    status = StreamStatus.ERROR;
                }

                return new StreamWithStatus() { Stream = stream, Status = status, ModificationDate = cc, ContentType = cacheStatus.ContentType };
            }
            finally
            {
                // Disposing the response also closes its connection stream; the body has already
                // been copied into the store.
                response?.Dispose();
            }
        }

        public static string CalculateKey(string url)
        {
            // The key is the url turned into a valid file name, so it can name a disk cache entry
            // directly.
            return IoUtils.MakeValidFileName(url);
        }

        private static async Task<HttpResponseMessage> DownloadFileIfNewer(string url,
            HttpClient httpClient,
            ICalvoraLogger logger = null,
            TimeSpan? timeout = null,
            DateTimeOffset? local = null,
            string version = null,
            List<KeyValuePair<string, string>> headerParams = null)
        {
            // The request asks for HTTP/2.
            var request = new HttpRequestMessage(HttpMethod.Get, url)
            {
                Version = new Version(2, 0),
            };

            // Conditional headers are added only when the caller supplies no If-Match; an ETag
            // version takes precedence over the modification date, so with both set only
            // If-None-Match is sent.
            if (headerParams == null || !headerParams.Any(p => p.Key.Equals("If-Match", StringComparison.OrdinalIgnoreCase)))
            {
                if (!string.IsNullOrEmpty(version))
                {
                    request.Headers.TryAddWithoutValidation("If-None-Match", version);
                }
                else if (local != null)
                {
                    request.Headers.IfModifiedSince = local;
                }
            }

            if (headerParams != null)
            {
                foreach (var kvp in headerParams)
                {
                    // Caller headers are added after the conditional ones and are validated by
                    // Add.
                    request.Headers.Add(kvp.Key, kvp.Value);
                }
            }

            // The default token never cancels; with a timeout, its source cancels after that span,
            // which surfaces as the TaskCanceledException caught by the caller.
            var tokenSource = new CancellationToken();
            if (timeout != null)
            {
                tokenSource = new CancellationTokenSource(timeout.Value).Token;
            }

            // ResponseHeadersRead returns once headers arrive, letting the body be streamed into
            // the store rather than buffered first.
            HttpResponseMessage response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, tokenSource).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.NotModified && response.StatusCode != HttpStatusCode.NotFound)
            {
                // Any other failure status makes EnsureSuccessStatusCode throw
                // HttpRequestException with the status code set.
                return response.EnsureSuccessStatusCode();
            }

            // 304 and 204 are reported as null after disposal, meaning there is nothing new to
            // store.
            if (response.StatusCode == HttpStatusCode.NotModified || response.StatusCode == HttpStatusCode.NoContent)
            {
                response.Dispose();
                return null;
            }

            // Success and 404 responses are returned to the caller, which checks for 404 and
            // disposes the response.
            return response;
        }
    }

    /// <summary>
    /// </summary>
    /// <since>6.3.0</since>
    public class CachingStoreUtilsStatus
    {
        /// <summary>
        /// Serialized as the status record under key plus the status suffix; LastValidation drives
        /// both freshness checks.
        /// </summary>
        public string Url { get; set; }
        public DateTimeOffset LastValidation { get; set; }
        public string ContentType { get; set; }

        public CachingStoreUtilsStatus(string url, DateTimeOffset lastValidation, string contentType = null)
        {
            Url = url;
            LastValidation = lastValidation;
            ContentType = contentType;
        }
    }
}
