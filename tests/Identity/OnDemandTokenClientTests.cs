/*
 * Checks that the on-demand client-credentials token client fetches a token, fetches again when
 * the cached one expires inside its refresh buffer, and otherwise reuses it. An HttpListener on a
 * free loopback port plays the token endpoint. It records each posted form body and answers with
 * an unsigned JWT whose lifetime is taken from a queue. The test calls GetAccessTokenAsync three
 * times and counts how many requests reached the endpoint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Calvora.Identity;
using Xunit;

namespace Program.Tests.Identity
{
    public class OnDemandTokenClientTests
    {
        // Unsigned JWT carrying only an exp claim, as the client reads tokens without validation.
        private static string Jwt(int expiresIn)
        {
            // Base64url encoding: standard Base64 with the '=' padding trimmed and '+' and '/'
            // swapped for '-' and '_'.
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // exp is absolute Unix seconds, so a lifetime of 200 gives a token that expires 200 s
            // from now.
            var exp = DateTimeOffset.UtcNow.AddSeconds(expiresIn).ToUnixTimeSeconds();
            return Part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Part("{\"sub\":\"1\",\"exp\":" + exp + "}") + ".";
        }

        [Fact]
        public async Task Refreshes_token_within_buffer_and_reuses_valid_one()
        {
            // Binding port 0 lets the OS choose a free port; the probe is stopped so the
            // HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();

            var forms = new List<string>();
            // First token expires inside the 300s buffer, the second well after it.
            var lifetimes = new Queue<int>(new[] { 200, 3600 });
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContextAsync throws once the listener is disposed at the end of the test,
                    // which ends this loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    using (var reader = new StreamReader(ctx.Request.InputStream))
                        lock (forms) forms.Add(reader.ReadToEnd());
                    // Once the queue is empty every further request gets a 3600 s token.
                    int lifetime = lifetimes.Count > 0 ? lifetimes.Dequeue() : 3600;
                    var body = Encoding.UTF8.GetBytes($"{{\"access_token\":\"{Jwt(lifetime)}\",\"expires_in\":{lifetime},\"token_type\":\"Bearer\"}}");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });

            using var httpClient = new HttpClient();
            var client = new OnDemandClientCredentialsTokenClient(httpClient, $"http://127.0.0.1:{port}/connect/token", "client", "secret", 300, "api");

            // Trace: the first call fetches the 200 s token. The second call finds it expiring
            // within the 300 s buffer and fetches the 3600 s token. The third call reuses that
            // token, so exactly two form posts arrive.
            var first = await client.GetAccessTokenAsync();
            var second = await client.GetAccessTokenAsync();
            var third = await client.GetAccessTokenAsync();

            Assert.NotNull(first);
            Assert.NotEqual(first, second);
            Assert.Equal(second, third);
            Assert.Equal(2, forms.Count);
            Assert.Contains("grant_type=client_credentials", forms[0]);
            Assert.Contains("scope=api", forms[0]);
            client.Dispose();
        }
    }
}
