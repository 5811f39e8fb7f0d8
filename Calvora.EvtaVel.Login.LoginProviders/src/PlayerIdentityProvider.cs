/*
 * Keeps a player signed in to a token service. It stores the refresh token and player id as JSON
 * in a chosen file, and the current access token in a sibling cache file. ReadAsync restores both
 * at startup and uses the cached access token if it loads; otherwise it asks the inherited client
 * for a new one. Persist writes the refresh token and id back. ValidatePinAsync and
 * SetRefreshToken sign a player in, and every token request carries a machine identifier in a
 * "uid" header. A token whose uid claim differs sets a blocked flag that makes GetAccessTokenAsync
 * yield null until Invalidate clears it.
 */
using Calvora.Common.Utils;
using Calvora.Identity;
using Calvora.Identity.Jwt;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Login.LoginProviders
{
    public class PlayerIdentityProvider : OnDemandRefreshTokenClient
    {
        /// <summary>
        /// Computed once in the constructor. It is sent as the uid request header and compared with
        /// the uid claim of tokens returned from a PIN exchange.
        /// </summary>
        private readonly string uid;
        /// <summary>
        /// Set by ValidateAccessToken on a uid mismatch. While true, GetAccessTokenAsync returns
        /// null without calling the base client.
        /// </summary>
        protected bool blocked = false;

        public string FilePath { get; }
        public string CacheFilePath { get; }
        public long PlayerId { get; set; }
        public string LastError { get; private set; }

        public PlayerIdentityProvider(HttpClient httpClient, string filePath, string tokenEndpoint, string clientId, string clientSecret, int refreshBuffer, ILogger logger = null)
            : base(httpClient, tokenEndpoint, clientId, clientSecret, refreshBuffer, logger)
        {
            if(!string.IsNullOrEmpty(filePath))
            {
                // The path is made absolute and stripped of a trailing separator before checks, so
                // relative input resolves against the current directory. Paths starting with two
                // backslashes are rejected.
                filePath = Path.GetFullPath(filePath).TrimEnd(Path.DirectorySeparatorChar);
                if (!Path.IsPathRooted(filePath) || filePath.StartsWith(@"\\")) // C:\ or \\
                    throw new InvalidOperationException("Invalid path: " + filePath);
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                if(!IoUtils.IsValidFileName(fileName))
                    throw new InvalidOperationException("The filename contains invalid characters: " + fileName);
                FilePath = filePath;
                // The cache file sits beside the token file with the extension replaced, so
                // /data/player.json gives /data/player.cache.txt.
                CacheFilePath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + ".cache.txt");
            }
            uid = GetUniqueIdentifier();
            // Added to the inherited header collection, which ValidatePinAsync also copies into
            // its request parameters.
            tokenRequestHeaders.Add("uid", uid);
        }

        /// <summary>
        /// Returns the trimmed /etc/machine-id on Linux. On other platforms, or if that file is
        /// missing, unreadable or blank, every machine gets the same value "default".
        /// </summary>
        private string GetUniqueIdentifier()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // Read the machine-id file
                try
                {
                    string machineId = File.ReadAllText("/etc/machine-id").Trim();
                    if (!string.IsNullOrEmpty(machineId))
                    {
                        return machineId;
                    }
                }
                catch (Exception) { }
            }
            // Fallback to a generic value if the machine-id is not available
            return "default";
        }

        /// <summary>
        /// Returns false only when no token file exists or token validation fails with an audience
        /// error. Other exceptions from deserializing or fetching a token propagate to the caller.
        /// </summary>
        public async Task<bool> ReadAsync() {
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
                return false;
            var cache = JsonConvert.DeserializeObject<PlayerTokenCache>(File.ReadAllText(FilePath, Encoding.UTF8));
            RefreshToken = cache.RefreshToken;
            PlayerId = cache.PlayerId;

            bool getNewToken = true;
            try
            {
                try
                {
                    // A cached access token is tried first. If reading or setting it throws, the
                    // failure is only logged and getNewToken stays true, so a fresh token is
                    // requested instead.
                    if (File.Exists(CacheFilePath))
                    {
                        var accessToken = File.ReadAllText(CacheFilePath, Encoding.UTF8);
                        await SetToken(accessToken).ConfigureAwait(false);
                        getNewToken = false;
                    }
                }
                catch (Exception ex)
                {
                    logger?.LogWarning(ex, "Failed to read cached token");
                }
                if (getNewToken)
                    await GetAccessTokenAsync().ConfigureAwait(false);
            }
            catch(SecurityTokenInvalidAudienceException)
            {
                // An audience failure discards the loaded refresh token and player id, so a later
                // Persist call writes nothing.
                LastError = "Failed token validation";
                RefreshToken = null;
                PlayerId = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the player id and refresh token are written. The access token reaches its cache
        /// file separately through SetToken.
        /// </summary>
        public bool Persist()
        {
            if (string.IsNullOrEmpty(FilePath) || string.IsNullOrEmpty(RefreshToken))
                return false;
            var cache = new PlayerTokenCache() { PlayerId = PlayerId, RefreshToken = RefreshToken };
            string json = JsonConvert.SerializeObject(cache);
            File.WriteAllText(FilePath, json, Encoding.UTF8);
            return true;
        }

        /// <summary>
        /// Clearing blocked before resetting base state lets a new PIN attempt run even after an
        /// earlier uid mismatch.
        /// </summary>
        protected override void Invalidate()
        {
            blocked = false;
            base.Invalidate();
        }

        public async Task<bool> ValidatePinAsync(string pin)
        {
            if (string.IsNullOrWhiteSpace(pin))
                throw new ArgumentException("PIN cannot be null or empty");
            Invalidate();
            // The parameters combine the uid header with the PIN as the code value.
            var parameters = new Duende.IdentityModel.Client.Parameters(tokenRequestHeaders.ToDictionary(e => e.Key, e => e.Value));
            parameters.Add("code", pin);

            var response = await RequestTokenAsync(GrantTypes.Player, parameters).ConfigureAwait(false);
            if (response.Exception != null)
            {
                logger?.Log(LogLevel.Error, response.Exception, "Failed to validate pin");
            }
            if (response.IsError)
            {
                // Protocol errors, such as a rejected PIN, become LastError and return false. HTTP
                // and exception failures throw instead, so callers can tell a wrong PIN from an
                // unreachable service.
                switch (response.ErrorType)
                {
                    case Duende.IdentityModel.Client.ResponseErrorType.Protocol:
                        LastError = $"Failed to validate pin: {response.ErrorDescription}";
                        logger?.Log(LogLevel.Warning, LastError);
                        break;
                    case Duende.IdentityModel.Client.ResponseErrorType.Http:
                    case Duende.IdentityModel.Client.ResponseErrorType.Exception:
                        throw new InvalidOperationException(response.Error);
                    default:
                        break;
                }
                return false;
            }
            var jwtHandler = new JsonWebTokenHandler();
            // The return value is ignored here. A mismatch still takes effect through blocked,
            // which stops the following GetAccessTokenAsync call.
            ValidateAccessToken(jwtHandler.ReadJsonWebToken(response.AccessToken));
            RefreshToken = response.RefreshToken;
            await GetAccessTokenAsync().ConfigureAwait(false);

            if (!string.IsNullOrEmpty(Subject))
            {
                // Subject must be numeric; long.Parse throws on any other text.
                PlayerId = long.Parse(Subject);
                return true;
            }
            return false;
        }

        protected bool ValidateAccessToken(JsonWebToken accessToken)
        {
            var claim = accessToken.Claims.FirstOrDefault(c => c.Type == "uid");
            var uniqueIdentifier = claim?.Value;
            // A token without a uid claim passes. Only a present claim that differs from this
            // machine's value fails.
            if (uniqueIdentifier != null && uid != uniqueIdentifier)
            {
                blocked = true;
                logger?.Log(LogLevel.Warning, "Failed to validate access token uid");
                return false;
            }
            return true;
        }

        protected override async Task SetToken(string value)
        {
            await base.SetToken(value).ConfigureAwait(false);
            // After the base stores the token, it is mirrored to the cache file so ReadAsync can
            // reuse it without a network request.
            if(AccessToken != null && !string.IsNullOrEmpty(CacheFilePath))
            {
                File.WriteAllText(CacheFilePath, AccessToken);
            }
        }

        public override Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            if (blocked)
                return Task.FromResult(default(string));
            return base.GetAccessTokenAsync(cancellationToken);
        }

        public async Task<bool> SetRefreshToken(string refreshToken)
        {
            // An empty argument returns false and leaves the current refresh token and player id
            // unchanged.
            if (!string.IsNullOrEmpty(refreshToken))
            {
                RefreshToken = refreshToken;
                await GetAccessTokenAsync().ConfigureAwait(false);

                if (!string.IsNullOrEmpty(Subject))
                {
                    PlayerId = long.Parse(Subject);
                    return true;
                }
            }
            return false;
        }
    }
}
