/*
 * Runs a small HTTP API on a free loopback port for the Iwatch tests. A background loop takes each
 * request and records its method, path with query, and body under a lock. It then looks the
 * absolute path up in Routes. A POST gets 204, a GET on a known route gets its JSON with 200, and
 * an unknown path gets 404. Tests fill Routes, drive the code under test, then poll Seen through
 * WaitFor until the expected request shows up. Dispose stops the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Program.Tests.Iwatch
{
    /// <summary>
    /// A server on 127.0.0.1 that answers GETs from a route table (JSON) and records every request.
    /// </summary>
    internal sealed class IwatchTestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keyed by absolute path, so query strings play no part in matching a route.
        /// </summary>
        public readonly Dictionary<string, string> Routes = new Dictionary<string, string>();
        /// <summary>
        /// PathAndQuery is kept whole so tests can assert on query parameters.
        /// </summary>
        public readonly List<(string Method, string PathAndQuery, string Body)> Requests = new List<(string, string, string)>();
        public string Url { get; }

        public IwatchTestServer()
        {
            Url = $"http://127.0.0.1:{FreePort()}";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Throws once Dispose stops the listener; returning here ends the background
                    // loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    string body;
                    using (var reader = new StreamReader(ctx.Request.InputStream)) body = reader.ReadToEnd();
                    lock (Requests) Requests.Add((ctx.Request.HttpMethod, ctx.Request.Url.PathAndQuery, body));
                    string json = null;
                    lock (Routes) Routes.TryGetValue(ctx.Request.Url.AbsolutePath, out json);
                    // A POST gets 204 even when a route exists; only a GET writes the JSON body
                    // below.
                    ctx.Response.StatusCode = ctx.Request.HttpMethod == "POST" ? 204 : json != null ? 200 : 404;
                    if (json != null && ctx.Request.HttpMethod == "GET")
                    {
                        var bytes = System.Text.Encoding.UTF8.GetBytes(json);
                        ctx.Response.ContentType = "application/json";
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    ctx.Response.Close();
                }
            });
        }

        public static int FreePort()
        {
            // The OS assigns a free port for port 0. Stopping the probe leaves that port free to
            // bind, or gives a URL nobody listens on.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public List<(string Method, string PathAndQuery, string Body)> Seen()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while the loop
            // keeps adding.
            lock (Requests) return new List<(string, string, string)>(Requests);
        }

        public static async Task<bool> WaitFor(Func<bool> condition, int seconds = 15)
        {
            // Polls every 100 ms, so the default 15 seconds means 150 checks plus one final check
            // after the loop.
            for (var i = 0; i < seconds * 10; i++)
            {
                if (condition()) return true;
                await Task.Delay(100);
            }
            return condition();
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
