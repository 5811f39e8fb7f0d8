/*
 * Stores a remember-me token for two-factor sign-in, its creation time and the owning user, linked
 * through UserId.
 */
namespace Calvora.Common
{
    public class TwoFactorRememberMeToken
    {
        public string Token { get; set; } = null!;
        
        public DateTime CreationDate { get; set; }
        
        public long UserId { get; set; }
        
        [RelatedEntity(RelationType.Requirement, "UserId", false, false)]
        public EvvavioUser User { get; set; } = null!;
    }
}
