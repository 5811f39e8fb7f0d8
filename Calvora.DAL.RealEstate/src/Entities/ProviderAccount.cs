/*
 * Login account for a data provider, with credentials, login URL and nullable Active and IsIdx
 * flags that can be unset.
 */
namespace Calvora.DAL.RealEstate.Entities
{
    public class ProviderAccount
    {
        public int Id { get; set; }
        public string Provider { get; set; }
        public string AccountName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool? Active { get; set; }
        public string LoginUrl { get; set; }
        public bool? IsIdx { get; set; }
    }
}
