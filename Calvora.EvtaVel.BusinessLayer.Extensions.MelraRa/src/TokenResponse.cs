/*
 * Token reply in which setting expires_in stores an absolute ExpiresAt from the current time, and
 * reading it returns the floored seconds still remaining.
 */
using System;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa
{
    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Example: setting 3600 at time T gives ExpiresAt = T + 1 hour, and reading 10.5 seconds
        /// later returns 3589. After expiry the value is negative.
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get => (int)Math.Floor(ExpiresAt.Subtract(DateTimeOffset.Now).TotalSeconds); set => ExpiresAt = DateTimeOffset.Now.AddSeconds(value); }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("tenantName")]
        public string TenantName { get; set; }

        [JsonIgnore]
        public DateTimeOffset ExpiresAt { get; set; }
    }
}
