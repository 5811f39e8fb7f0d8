/*
 * Tests PlayerIdentityProviderWithValidation against a local identity server run on HttpListener.
 * The server publishes a discovery document and one RSA key, and it answers each token request
 * with a JWT whose lifetime comes from a queue. One test exchanges a stored refresh token, sees
 * the short-lived token replaced and finds the cached token reused by a new provider. The other
 * shows that a token signed with an unpublished key is not kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Calvora.EvtaVel.Login.LoginProviders;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Program.Tests.Login
{
    public class PlayerIdentityProviderTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder for player.json and the provider's
        /// player.cache.txt; Dispose removes it.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Bodies of token requests, so tests can count requests and check their form fields; it is
        /// locked because the server loop runs on another thread.
        /// </summary>
        private readonly List<string> forms = new List<string>();
        /// <summary>
        /// The first token expires after 60 s and the second after 3600 s; once the queue is empty,
        /// every token gets 3600 s.
        /// </summary>
        private readonly Queue<int> lifetimes = new Queue<int>(new[] { 60, 3600 });
        private string authority;

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(dir, true);
        }

        // Serves discovery and the published key, and answers every token request with a token of
        // the next lifetime, signed by signingKey.
        private void Serve(RSA publishedKey, RSA signingKey)
        {
            // Binding to port 0 makes the OS choose a free port; the probe is stopped so that
            // HttpListener can take that port as the authority.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            authority = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            listener.Prefixes.Add(authority + "/");
            listener.Start();
            // Only the public modulus and exponent are exported; they become the n and e values of
            // the JWKS entry.
            var p = publishedKey.ExportParameters(false);
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Close in Dispose makes GetContextAsync throw, which ends the loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    string body;
                    // Discovery points jwks_uri and token_endpoint back at this same listener.
                    if (ctx.Request.Url.AbsolutePath == "/.well-known/openid-configuration")
                        body = $"{{\"issuer\":\"{authority}\",\"jwks_uri\":\"{authority}/jwks\",\"token_endpoint\":\"{authority}/connect/token\"}}";
                    else if (ctx.Request.Url.AbsolutePath == "/jwks")
                        body = $"{{\"keys\":[{{\"kty\":\"RSA\",\"use\":\"sig\",\"kid\":\"k1\",\"n\":\"{Base64UrlEncoder.Encode(p.Modulus)}\",\"e\":\"{Base64UrlEncoder.Encode(p.Exponent)}\"}}]}}";
                    else
                    {
                        // Any other path counts as a token request, and its form body is recorded
                        // before the token is made.
                        using (var reader = new StreamReader(ctx.Request.InputStream))
                            lock (forms) forms.Add(reader.ReadToEnd());
                        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
                        {
                            Issuer = authority,
                            Subject = new ClaimsIdentity(new[] { new Claim("sub", "42") }),
                            Expires = DateTime.UtcNow.AddSeconds(lifetimes.Count > 0 ? lifetimes.Dequeue() : 3600),
                            SigningCredentials = new SigningCredentials(new RsaSecurityKey(signingKey) { KeyId = "k1" }, SecurityAlgorithms.RsaSha256)
                        });
                        // expires_in is always 60, even when the token's own expiry is 3600 s; no
                        // new refresh token is returned.
                        body = $"{{\"access_token\":\"{token}\",\"token_type\":\"Bearer\",\"expires_in\":60}}";
                    }
                    var bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>
        /// Every provider uses the same player.json and cache folder, so a second instance sees the
        /// first one's files; the final 300 matches the buffer that the first test relies on.
        /// </summary>
        private PlayerIdentityProvider Provider(HttpClient httpClient) =>
            new PlayerIdentityProviderWithValidation(httpClient, Path.Combine(dir, "player.json"), authority + "/connect/token", "Calvora.Iclient", "secret", 300);

        [Fact]
        public async Task Stored_token_refreshes_before_expiry_and_cached_token_is_reused()
        {
            using var rsa = RSA.Create(2048);
            Serve(rsa, rsa);
            // Supplies the player id and the refresh token that the tests expect in each form.
            File.WriteAllText(Path.Combine(dir, "player.json"), "{\"PlayerId\":42,\"RefreshToken\":\"stored-rt\"}");
            using var httpClient = new HttpClient();

            var provider = Provider(httpClient);
            Assert.True(await provider.ReadAsync());
            var first = provider.AccessToken;
            Assert.NotNull(first);
            Assert.Equal(42, provider.PlayerId);
            // The first token has 60s left, inside the 300s buffer, so it is refreshed at once.
            var second = await provider.GetAccessTokenAsync();
            Assert.NotNull(second);
            Assert.NotEqual(first, second);
            Assert.Equal(second, File.ReadAllText(Path.Combine(dir, "player.cache.txt")));
            // One request came from ReadAsync and one from the refresh of the 60 s token. Both
            // carry stored-rt, since the server never issues a new refresh token.
            Assert.Equal(2, forms.Count);
            Assert.All(forms, f => Assert.Contains("grant_type=refresh_token&refresh_token=stored-rt", f));

            // A second start takes the cached, still valid token without a request.
            var restarted = Provider(httpClient);
            Assert.True(await restarted.ReadAsync());
            // The count is still 2, so the new provider's token came from player.cache.txt and not
            // from the server.
            Assert.Equal(second, await restarted.GetAccessTokenAsync());
            Assert.Equal(2, forms.Count);
        }

        [Fact]
        public async Task Token_not_signed_by_the_identity_server_is_dropped()
        {
            using var published = RSA.Create(2048);
            using var other = RSA.Create(2048);
            // The server publishes one key but signs with the other, so each token's signature
            // fails against the JWKS.
            Serve(published, other);
            File.WriteAllText(Path.Combine(dir, "player.json"), "{\"PlayerId\":42,\"RefreshToken\":\"stored-rt\"}");
            using var httpClient = new HttpClient();

            var provider = Provider(httpClient);
            Assert.True(await provider.ReadAsync());
            // ReadAsync still reports success, but the access token stays null and no cache file
            // is written.
            Assert.Null(provider.AccessToken);
            Assert.False(File.Exists(Path.Combine(dir, "player.cache.txt")));
        }
    }
}
