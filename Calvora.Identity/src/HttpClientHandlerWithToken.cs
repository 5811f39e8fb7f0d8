/*
 * Attaches bearer tokens and a Referer header to outgoing HTTP requests according to per-host
 * registrations. SetTokenProviderForHost records a host URL with an ITokenProvider and an optional
 * referer. For each request, SendAsync finds the first registration whose authority matches and
 * whose path is a prefix of the request path, asks that provider for a token, and sets the headers
 * before passing the request on. Requests to unregistered hosts go out unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityModel.Client;

namespace Calvora.Identity
{
    public class HttpClientHandlerWithToken : HttpClientHandler
    {
        /// <summary>
        /// Registrations are kept in insertion order and lookups return the first match, so with
        /// overlapping prefixes the earlier entry wins.
        /// </summary>
        private readonly List<HostWithProvider> HostWithProviders = new();
        public HttpClientHandlerWithToken()
        {
            // Compression is only requested where the platform handler supports it.
            if (SupportsAutomaticDecompression)
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.Brotli;
            }
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {

            string accessToken = null;
            string referer = null;
            var hostWithProvider = GetTokenProviderForHost(request.RequestUri);
            if (hostWithProvider != null)
            {
                accessToken = await hostWithProvider.TokenProvider.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
                // A registered host requires a token, so a null or empty result stops the request
                // before it is sent.
                if (string.IsNullOrEmpty(accessToken))
                {
                    throw new MissingTokenException("Access token is not available but one is required for the requested host");
                }
                referer = hostWithProvider.Referer;
            }

            // Headers already set by the caller take precedence and are not overwritten.
            if (accessToken != null && request.Headers.Authorization == null)
            {
                request.SetBearerToken(accessToken);
            }
            if (referer != null && request.Headers.Referrer == null)
            {
                // A referer that is not an absolute URI is silently skipped.
                if (Uri.TryCreate(referer, UriKind.Absolute, out Uri refererUri))
                {
                    request.Headers.Referrer = refererUri;
                }
            }

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        public void SetTokenProviderForHost(string host, ITokenProvider tokenProvider, string referer = null)
        {
            if (!Uri.TryCreate(host, UriKind.Absolute, out Uri hostUri))
            {
                throw new InvalidOperationException("Could not parse url");
            }

            AddOrUpdateTokenProviderForHost(hostUri, tokenProvider, referer);
        }

        private void AddOrUpdateTokenProviderForHost(Uri host, ITokenProvider tokenProvider, string referer = null)
        {
            // The lookup uses the same rule as requests, so an entry whose path is a prefix of the
            // new URL is updated in place instead of a new entry being added.
            var entry = GetTokenProviderForHost(host);
            if (entry != null)
            {
                entry.TokenProvider = tokenProvider;
                entry.Referer = referer;
                return;
            }
            HostWithProviders.Add(new HostWithProvider() { Host = host, TokenProvider = tokenProvider, Referer = referer });
        }
        private HostWithProvider? GetTokenProviderForHost(Uri host)
        {
            return HostWithProviders.FirstOrDefault(h => h.Host.Authority == host.Authority && host.AbsolutePath.StartsWith(h.Host.AbsolutePath));
        }
        private class HostWithProvider
        {
            public ITokenProvider? TokenProvider { get; set; }
            public Uri Host { get; set; }
            public string? Referer { get; set; }
        }
    }
    public class MissingTokenException : Exception
    {
        public MissingTokenException(string message) : base(message)
        {
        }
    }
}
