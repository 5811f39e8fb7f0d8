/*
 * Starts an HttpListener on a free loopback port that records every request and answers POST with
 * 204 and anything else with 410. It then drives PlayersClient through HttpClientHandlerWithToken
 * with a fixed token provider. The test checks two things: the save goes out as a POST to the
 * player's specs path with a bearer header and a JSON body, and reading the deleted player
 * surfaces as a CalvoraApiException carrying 410.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.EvtaVel.Products.Player;
using Calvora.Identity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.ApiClient
{
    public class ApiClientTests
    {
        /// <summary>
        /// Hands back the same token every time, so the test can expect exactly "Bearer test-token"
        /// in the Authorization header.
        /// </summary>
        private class FixedTokenProvider : ITokenProvider
        {
            public string AccessToken => "test-token";
            public DateTimeOffset? LastValidTokenDate => null;
            public TimeSpan? TimeDifference => null;
            public IEnumerable<Claim> LastValidTokenClaims => null;
            public bool Valid => true;
            public event EventHandler RefreshEvent;
            public void Dispose() { }
            public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default) => Task.FromResult(AccessToken);
        }

        [Fact]
        public async Task Sends_json_with_bearer_token_and_reports_deleted_entity_as_410()
        {
            // Binding to port 0 lets the system pick a free port, which is read and released so
            // the HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            // HttpListener prefixes must end with a slash, or Add throws.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();

            // Filled from the background loop, so adds take a lock on the list; entries stay in
            // arrival order, which the asserts index by.
            var seen = new List<(string Method, string Path, string Auth, string Body)>();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContextAsync throws once the listener is stopped, and the catch ends the
                    // loop instead of leaving a faulted task.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    using (var reader = new StreamReader(ctx.Request.InputStream))
                        lock (seen) seen.Add((ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ctx.Request.Headers["Authorization"], reader.ReadToEnd()));
                    // Saves succeed with no content; player 7 is deleted.
                    ctx.Response.StatusCode = ctx.Request.HttpMethod == "POST" ? 204 : 410;
                    // Closing sends the chosen status with an empty body.
                    ctx.Response.Close();
                }
            });

            var serverUrl = $"http://127.0.0.1:{port}";
            var handler = new HttpClientHandlerWithToken();
            handler.SetTokenProviderForHost(serverUrl, new FixedTokenProvider());
            using var httpClient = new HttpClient(handler);
            var client = new PlayersClient(serverUrl, httpClient);

            // The save has to run first, because the asserts read seen[0] as the POST and seen[1]
            // as the GET.
            await client.SaveSystemSpecsAsync(7, new PlayerAdvanceDetails { Id = 7, ExternalIp = "10.1.2.3" });
            var ex = await Assert.ThrowsAsync<CalvoraApiException>(() => client.GetPlayerAsync(7));
            // Stopping the listener also ends the background loop through its catch.
            listener.Stop();

            Assert.Equal(410, ex.StatusCode);
            Assert.Equal(("POST", "/api/players/7/specs", "Bearer test-token"), (seen[0].Method, seen[0].Path, seen[0].Auth));
            // The body is parsed as JSON, so spacing and property order don't matter, only the
            // ExternalIp value.
            Assert.Equal("10.1.2.3", (string)JObject.Parse(seen[0].Body)["ExternalIp"]);
            Assert.Equal(("GET", "/api/players/7"), (seen[1].Method, seen[1].Path));
        }
    }
}
