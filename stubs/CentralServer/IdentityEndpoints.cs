// Stands in for the identity server at IdentityServerUrl: the token endpoint (PIN pairing and
// refresh grants), its OpenID discovery document and signing keys, and the bearer check of the API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace CentralServer
{
    /// <summary>
    /// Signs access tokens with an RSA key kept in signingkey.pem beside the refresh tokens it hands
    /// out (player and machine id), so tokens and pairings survive a restart.
    /// </summary>
    public class TokenIssuer
    {
        public const string ClientId = "Calvora.Iclient";
        private readonly string refreshTokensFile;
        private readonly ConcurrentDictionary<string, RefreshGrant> refreshTokens;
        public string ClientSecret { get; }
        public int LifetimeSeconds { get; }
        public RsaSecurityKey Key { get; }

        public TokenIssuer(string refreshTokensFile, string clientSecret, int lifetimeSeconds)
        {
            this.refreshTokensFile = refreshTokensFile;
            ClientSecret = clientSecret;
            LifetimeSeconds = lifetimeSeconds;
            var rsa = RSA.Create(2048);
            var keyFile = Path.Combine(Path.GetDirectoryName(refreshTokensFile), "signingkey.pem");
            if (File.Exists(keyFile)) rsa.ImportFromPem(File.ReadAllText(keyFile));
            else File.WriteAllText(keyFile, rsa.ExportRSAPrivateKeyPem());
            Key = new RsaSecurityKey(rsa) { KeyId = Convert.ToHexString(SHA256.HashData(rsa.ExportRSAPublicKey()), 0, 16) };
            refreshTokens = new ConcurrentDictionary<string, RefreshGrant>(File.Exists(refreshTokensFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, RefreshGrant>>(File.ReadAllText(refreshTokensFile)) : new());
        }

        public string NewRefreshToken(long playerId, string uid)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            refreshTokens[token] = new RefreshGrant(playerId, uid);
            lock (refreshTokens) File.WriteAllText(refreshTokensFile, JsonConvert.SerializeObject(refreshTokens));
            return token;
        }

        public RefreshGrant FindRefreshToken(string token) => token != null && refreshTokens.TryGetValue(token, out var grant) ? grant : null;

        /// <summary>
        /// sub is the player, uid the machine, lau the player's licence end (Unix seconds) when it
        /// has one.
        /// </summary>
        public string CreateAccessToken(string issuer, long playerId, string uid, DateTimeOffset? licenceEnd)
        {
            var claims = new Dictionary<string, object> { ["sub"] = playerId.ToString(), ["client_id"] = ClientId };
            if (uid != null) claims["uid"] = uid;
            if (licenceEnd != null) claims["lau"] = licenceEnd.Value.ToUnixTimeSeconds();
            var now = DateTime.UtcNow;
            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = issuer,
                Claims = claims,
                IssuedAt = now,
                NotBefore = now,
                Expires = now.AddSeconds(LifetimeSeconds),
                SigningCredentials = new SigningCredentials(Key, SecurityAlgorithms.RsaSha256),
            });
        }

        public async Task<ClaimsPrincipal> ValidateAsync(string token)
        {
            // Issuer and audience checks, which TokenValidationParameters makes by default, are
            // switched off here, so a token passes on its signature by this key and its lifetime
            // alone.
            var result = await new JsonWebTokenHandler().ValidateTokenAsync(token, new TokenValidationParameters
            {
                IssuerSigningKey = Key,
                ValidateIssuer = false,
                ValidateAudience = false,
            }).ConfigureAwait(false);
            return result.IsValid ? new ClaimsPrincipal(result.ClaimsIdentity) : null;
        }
    }

    public record RefreshGrant(long PlayerId, string Uid);

    /// <summary>
    /// Reads the bearer token (or, for the hub's WebSocket, the access_token query value) and runs
    /// the request as the player identity its claims describe; the API refuses requests without one.
    /// </summary>
    public class BearerTokenMiddleware(RequestDelegate next)
    {
        public async Task InvokeAsync(HttpContext context, TokenIssuer issuer, RequestIdentity requestIdentity)
        {
            string header = context.Request.Headers.Authorization;
            string token = header?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true ? header.Substring(7) : context.Request.Query["access_token"];
            if (!string.IsNullOrEmpty(token))
            {
                var user = await issuer.ValidateAsync(token).ConfigureAwait(false);
                if (user != null)
                {
                    context.User = user;
                    var services = context.RequestServices;
                    requestIdentity.Identity = await EvvavioIdentityFactory.GetIdentityAsync(user, true, services.GetRequiredService<IxraNix>(), services.GetRequiredService<IMapper>()).ConfigureAwait(false);
                }
            }
            // Only a valid token gets into the API.
            if (context.Request.Path.StartsWithSegments("/api") && context.User.Identity?.IsAuthenticated != true)
            {
                // A 401 here carries no WWW-Authenticate header, which HTTP requires on a 401 and
                // which an ASP.NET Core bearer handler would send as "Bearer".
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next(context).ConfigureAwait(false);
        }
    }

    public static class IdentityEndpoints
    {
        private static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}";

        public static void Map(WebApplication app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
            {
                var issuer = Issuer(request);
                // The discovery document has fewer fields than OpenID Connect Discovery requires:
                // authorization_endpoint, response_types_supported and subject_types_supported are
                // absent.
                return Results.Json(new Dictionary<string, object>
                {
                    ["issuer"] = issuer,
                    ["jwks_uri"] = issuer + "/.well-known/openid-configuration/jwks",
                    ["token_endpoint"] = issuer + "/connect/token",
                    ["grant_types_supported"] = new[] { Calvora.Identity.GrantTypes.Player, "refresh_token" },
                    ["id_token_signing_alg_values_supported"] = new[] { SecurityAlgorithms.RsaSha256 },
                });
            });
            app.MapGet("/.well-known/openid-configuration/jwks", (TokenIssuer issuer) =>
            {
                var key = issuer.Key.Rsa.ExportParameters(false);
                string B64(byte[] b) => Base64UrlEncoder.Encode(b);
                return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = SecurityAlgorithms.RsaSha256, kid = issuer.Key.KeyId, n = B64(key.Modulus), e = B64(key.Exponent) } } });
            });
            app.MapPost("/connect/token", Token);
        }

        /// <summary>
        /// Every error answers 400, including invalid_client after Basic authentication, where
        /// OAuth 2.0 asks for 401 with a WWW-Authenticate header.
        /// </summary>
        private static IResult Error(string error, string description = null) =>
            Results.Json(new { error, error_description = description }, statusCode: StatusCodes.Status400BadRequest);

        private static async Task<IResult> Token(HttpRequest request, TokenIssuer issuer, PlayersServices playersServices)
        {
            var form = await request.ReadFormAsync().ConfigureAwait(false);
            string clientId = form["client_id"], secret = form["client_secret"];
            string basic = request.Headers.Authorization;
            if (basic?.StartsWith("Basic ") == true)
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(':', 2);
                clientId = Uri.UnescapeDataString(pair[0]);
                secret = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "";
            }
            // The player pairs as itself, or through its pairing page as the web player.
            if ((clientId != TokenIssuer.ClientId && clientId != Calvora.Identity.Clients.EvtaVelWeb) || (issuer.ClientSecret != "" && secret != issuer.ClientSecret))
                return Error("invalid_client");

            string uid = form["uid"];
            long playerId;
            string refreshToken;
            switch ((string)form["grant_type"])
            {
                case Calvora.Identity.GrantTypes.Player:
                case Calvora.Identity.GrantTypes.EvtaVelWeb:
                    var result = await playersServices.ValidateAndUseActivationPinAsync(form["code"]).ConfigureAwait(false);
                    if (!result.IsValid)
                        return Error("invalid_grant", result.Reason);
                    playerId = result.PlayerId;
                    refreshToken = issuer.NewRefreshToken(playerId, uid);
                    break;
                case "refresh_token":
                    refreshToken = form["refresh_token"];
                    var grant = issuer.FindRefreshToken(refreshToken);
                    if (grant == null)
                        return Error("invalid_grant");
                    playerId = grant.PlayerId;
                    uid ??= grant.Uid;
                    break;
                default:
                    return Error("unsupported_grant_type");
            }
            var player = await playersServices.GetPlayerAsync(playerId).ConfigureAwait(false);
            if (player == null)
                return Error("invalid_grant");
            // The token response sets no Cache-Control: no-store header, which OAuth 2.0 requires
            // on token responses.
            return Results.Json(new
            {
                access_token = issuer.CreateAccessToken(Issuer(request), playerId, uid, player.ContractExpiration),
                refresh_token = refreshToken,
                expires_in = issuer.LifetimeSeconds,
                token_type = "Bearer",
            });
        }
    }
}
