/*
 * Downloads an external feed over HTTP/2, using the base provider's Uri, data type and extra
 * headers. GetLastUpdateAsync sends a HEAD request for the server's Last-Modified date and first
 * ETag. GetStreamAsync sends a conditional GET and retries it on timeouts. On success it stores
 * the response's date, ETag and media type on the instance, then returns the body stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.BusinessLayer.Data
{
    public class ExternalHttpProvider : BaseExternalProvider
    {
        /// <summary>
        /// Counts retries after the first try, so a download gets at most three attempts.
        /// </summary>
        private const int MAX_RETRY = 2;

        private HttpClient HttpClient;
        private readonly ICalvoraLogger logger;

        public ExternalHttpProvider(HttpClient httpClient, ICalvoraLogger logger = null)
        {
            HttpClient = httpClient;
            this.logger = logger;
        }

        public override bool SupportsIfModifiedSince => true;

        /// <summary>
        /// Either tuple part is null when the server omits that header, and the status code is not
        /// checked.
        /// </summary>
        public override async Task<(DateTimeOffset? ModificationDate, string version)> GetLastUpdateAsync()
        {
            using (var request = new HttpRequestMessage(HttpMethod.Head, Uri) { Version = new Version(2, 0) })
            using (var response = await HttpClient.SendAsync(request).ConfigureAwait(false))
            {
                response.Headers.TryGetValues("ETag", out var eTag);

                return (response.Content.Headers.LastModified, eTag?.FirstOrDefault());
            }
        }

        public override async Task<Stream> GetStreamAsync(DateTimeOffset? lastUpdate = null, string version = null)
        {
            // Retry handles slow feeds which might take longer to respond than HttpClient's timeout settings.
            HttpResponseMessage response = null;
            int retry = 0;
            while (retry <= MAX_RETRY)
            {
                try
                {
                    // The request is rebuilt on each attempt because HttpClient refuses to send
                    // the same request message twice.
                    var request = new HttpRequestMessage(HttpMethod.Get, Uri) { Version = new Version(2, 0) };
                    // An ETag takes precedence, so the date is sent only when no version is given.
                    if (!string.IsNullOrEmpty(version))
                    {
                        request.Headers.TryAddWithoutValidation("If-None-Match", version);
                    }
                    else if (lastUpdate.HasValue)
                    {
                        request.Headers.IfModifiedSince = lastUpdate;
                    }
                    switch (ExternalDataType)
                    {
                        case ExternalDataTypes.Xml:
                            request.Headers.Add("Accept", "application/xml,text/xml");
                            break;
                        case ExternalDataTypes.Json:
                            request.Headers.Add("Accept", "application/json,text/json");
                            break;
                    }
                    if (!string.IsNullOrEmpty(RequestHeaders))
                    {
                        foreach (var item in RequestHeaders.Split('|'))
                        {
                            // Pairs are split on the first colon, so "A:1|B:x:y" adds A=1 and
                            // B=x:y, and an item with no colon is skipped.
                            string[] pairString = item.Split(new[] { ':' }, 2);
                            if (pairString.Length == 2)
                            {
                                request.Headers.Add(pairString[0], pairString[1]);
                            }
                        }
                    }
                    // Only timeouts, which surface as TaskCanceledException, lead to another
                    // attempt, and any other failure propagates at once.
                    response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);
                    break;
                }
                catch (TaskCanceledException ex)
                {
                    var message = $"Failed to download {Uri.ToString()} because of a timeout exception after {retry + 1} attempts";
                    // With MAX_RETRY at 2, the first two timeouts are logged and the third throws
                    // with "after 3 attempts" in its message.
                    if (retry == MAX_RETRY)
                    {
                        throw new Exception(message, ex);
                    }
                    logger?.LogCode(LogCode.File_DownloadFailed_TimeoutReach, ex, ("Url", Uri.ToString()), ("Retry", (retry + 1).ToString()));
                }
                retry++;
            }

            //This doesn't check for version out of the box; but the containing code notices that lastUpdate is null and so don't reload/display the contents
            if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                // Null signals the content is unchanged, and the instance properties keep their
                // earlier values.
                return null;
            }

            if (response.IsSuccessStatusCode)
            {
                // Only a successful response updates these values, so a failure leaves the
                // previous ones in place.
                ModificationDate = response?.Content?.Headers?.LastModified;
                response.Headers.TryGetValues("ETag", out var versions);
                Version = versions?.FirstOrDefault();
                ContentType = response.Content?.Headers?.ContentType?.MediaType;
                return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            }

            // Any other status, such as 404 or 500, becomes a DataNotAvailableException naming the
            // code and the URL.
            throw new DataNotAvailableException($"HTTP code {response.StatusCode} received on {Uri.ToString()}");
        }
    }
}
