/*
 * Logs one line per outgoing HTTP request to a daily rolling text file: start and end time,
 * duration, sizes, status, method, URI and authorization scheme. SendAsync stamps the start time
 * and passes the request to the base handler. If that throws, it logs at once with no response and
 * rethrows. On success it returns a LoggableHttpResponseMessage that calls Log when disposed, so
 * the end time is when the caller disposes the response.
 */
using Calvora.Identity;
using Serilog;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Logger
{
    public class LoggableHttpClientHandlerWithToken : HttpClientHandlerWithToken
    {
        private readonly Serilog.Core.Logger httpLogger;

        public string BasePath { get; set; }

        public LoggableHttpClientHandlerWithToken(string basePath, string prefix, int maxFiles=10)
        {
            BasePath = Path.Combine(basePath, prefix + "http");

            httpLogger = new LoggerConfiguration()
                .MinimumLevel
                .Information()
                .WriteTo
                .File(Path.Combine(BasePath, ".txt"), outputTemplate: "{Message}{NewLine}", fileSizeLimitBytes: 10485760L, retainedFileCountLimit: maxFiles, rollingInterval: RollingInterval.Day)
                .CreateLogger();
        }
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var requestStart = DateTimeOffset.UtcNow;
            HttpResponseMessage httpResponse;
            try
            {
                httpResponse = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                Log(request, null, requestStart);
                throw;
            }
            return new LoggableHttpResponseMessage(request, httpResponse, requestStart, this);
        }
        public void Log(HttpRequestMessage request, HttpResponseMessage httpResponse, DateTimeOffset requestStart)
        {
            var requestEnd = DateTimeOffset.UtcNow;

            httpLogger.Information("{@RequestStart:o} {@RequestEnd:o} {@Time} {@RequestSize} {@ResponseSize} {@Status} {@Method:l} {@Uri:l} {@HasAuthorization:l}",
                requestStart,
                requestEnd, 
                Math.Round(requestEnd.Subtract(requestStart).TotalMilliseconds),
                request.Content?.Headers.ContentLength ?? 0,
                request.Method != HttpMethod.Head ? httpResponse?.Content.Headers.ContentLength ?? 0 : 0,
                (int?)httpResponse?.StatusCode ?? 0,
                request.Method.Method,
                request.RequestUri?.ToString(),
                request.Headers.Authorization?.Scheme ?? "None");
        }
    }
}
