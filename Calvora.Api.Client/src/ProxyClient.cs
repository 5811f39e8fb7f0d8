/*
 * Fetches external content through the server's proxy routes and returns the raw bytes as a
 * FileResponse, which the caller must dispose to close the stream and release the response. One
 * general call takes a source, either a url or a file id, together with parsing options. Two
 * narrower calls target a clip's data and a data provider's page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Api.Client
{
    public class ProxyClient : ApiClientBase, IProxyClient
    {
        public ProxyClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Every parameter is optional and every one goes in the query string. Each null parameter
        /// is sent with an empty value, for example fileId= when only url is given.
        /// </summary>
        public Task<FileResponse> GetAsync(string url = null, long? fileId = null, string format = null, IEnumerable<string> header = null, string excelSheetName = null, string excelRangeName = null, string excelRangePoint1 = null, string excelRangePoint2 = null, bool? excelTransposeData = null, bool? csvHasHeaders = null, string csvDelimiter = null, byte? requestTimeout = null, CancellationToken cancellationToken = default) => Get<FileResponse>($"api/proxy?url={url}&fileId={fileId}&format={format}&header={header}&excelSheetName={excelSheetName}&excelRangeName={excelRangeName}&excelRangePoint1={excelRangePoint1}&excelRangePoint2={excelRangePoint2}&excelTransposeData={excelTransposeData}&csvHasHeaders={csvHasHeaders}&csvDelimiter={csvDelimiter}&requestTimeout={requestTimeout}", cancellationToken);
        /// <summary>
        /// uniqueIdentifier becomes a path segment, and a null lastUpdate leaves lastUpdate= with
        /// no value.
        /// </summary>
        public Task<FileResponse> GetDataForClipAsync(string uniqueIdentifier, DateTimeOffset? lastUpdate = null, CancellationToken cancellationToken = default) => Get<FileResponse>($"api/proxy/clips/{uniqueIdentifier}?lastUpdate={lastUpdate}", cancellationToken);
        public Task<FileResponse> GetFacebookPageAsync(long dataProviderId, int? amountOfPostsToLoad = null, int? periodToDisplay = null, int? numberOfDays = null, string attributesToLoad = null, CancellationToken cancellationToken = default) => Get<FileResponse>($"api/proxy/facebook/{dataProviderId}?amountOfPostsToLoad={amountOfPostsToLoad}&periodToDisplay={periodToDisplay}&numberOfDays={numberOfDays}&attributesToLoad={attributesToLoad}", cancellationToken);
    }
}
