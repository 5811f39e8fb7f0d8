namespace Calvora.Api.Client {
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IProxyClient
    {
        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetAsync(string url = null, long? fileId = null, string format = null, System.Collections.Generic.IEnumerable<string> header = null, string excelSheetName = null, string excelRangeName = null, string excelRangePoint1 = null, string excelRangePoint2 = null, bool? excelTransposeData = null, bool? csvHasHeaders = null, string csvDelimiter = null, byte? requestTimeout = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetDataForClipAsync(string uniqueIdentifier, System.DateTimeOffset? lastUpdate = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> GetFacebookPageAsync(long dataProviderId, int? amountOfPostsToLoad = null, int? periodToDisplay = null, int? numberOfDays = null, string attributesToLoad = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
