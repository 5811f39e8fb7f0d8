namespace Calvora.Identity.Jwt
{
    /// <summary>
    /// What a paired player keeps on disk between runs: its id and its refresh token.
    /// </summary>
    public class PlayerTokenCache
    {
        public long PlayerId { get; set; }
        public string RefreshToken { get; set; }
    }
}
