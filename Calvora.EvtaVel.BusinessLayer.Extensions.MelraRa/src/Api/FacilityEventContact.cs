/*
 * A contact made of a required integer id and an optional name, used for a reservation's member
 * and its promoter.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class FacilityEventContact
    {
        [Newtonsoft.Json.JsonProperty("ContactId", Required = Newtonsoft.Json.Required.Always)]
        public int ContactId { get; set; }

        [Newtonsoft.Json.JsonProperty("ContactName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ContactName { get; set; }
    }
}
