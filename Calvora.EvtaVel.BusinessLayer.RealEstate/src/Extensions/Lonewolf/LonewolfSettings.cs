/*
 * Holds the Lonewolf API endpoint and credentials that the transactions provider hands to its API
 * client.
 */
namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Extensions.Lonewolf
{
    public class LonewolfSettings
    {
        public string ApiUrl { get; set; }
        public string ApiConsumerKey { get; set; }
        public string ApiSecret { get; set; }
        public string ApiToken { get; set; }
    }
}
