/*
 * Copies a response's status, headers, trailing headers, reason, version and content into a new
 * response that writes the request's HTTP log line when it is disposed. It keeps the request,
 * start time and handler passed in by LoggableHttpClientHandlerWithToken.SendAsync, and Dispose
 * hands itself to that handler's Log.
 */
using System;
using System.Net.Http;

namespace Calvora.Logger
{
    public class LoggableHttpResponseMessage : HttpResponseMessage
    {
        private readonly LoggableHttpClientHandlerWithToken handler;
        private readonly HttpRequestMessage request;
        private readonly DateTimeOffset requestStart;
        private bool logged;

        public LoggableHttpResponseMessage(HttpRequestMessage request, HttpResponseMessage httpResponseMessage, DateTimeOffset requestStart, LoggableHttpClientHandlerWithToken handler)
        {
            this.handler = handler;
            this.request = request;
            this.requestStart = requestStart;
            // Content is the same object as the inner response's, so reading it reads the original
            // body.
            Content = httpResponseMessage.Content;
            foreach (var item in httpResponseMessage.Headers)
            {
                Headers.TryAddWithoutValidation(item.Key, item.Value);
            }
            ReasonPhrase = httpResponseMessage.ReasonPhrase;
            RequestMessage = httpResponseMessage.RequestMessage;
            StatusCode = httpResponseMessage.StatusCode;
            foreach (var item in httpResponseMessage.TrailingHeaders)
            {
                TrailingHeaders.TryAddWithoutValidation(item.Key, item.Value);
            }
            Version = httpResponseMessage.Version;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag limits repeated Dispose calls to a single log line.
            if (!logged)
            {
                logged = true;
                // Logs before base disposal, so the response is still intact when its size and
                // status are read.
                handler?.Log(request, this, requestStart);
            }
            base.Dispose(disposing);
        }
    }
}
