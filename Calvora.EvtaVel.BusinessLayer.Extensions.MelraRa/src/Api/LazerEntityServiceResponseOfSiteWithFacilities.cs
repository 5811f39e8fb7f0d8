/*
 * Response envelope holding a list of sites with their facilities, a required integer process
 * status and an optional error message. ProcessedEntityList has no initializer and stays null if
 * the JSON omits it.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class LazerEntityServiceResponseOfSiteWithFacilities
    {
        [Newtonsoft.Json.JsonProperty("ProcessedEntityList")]
        public System.Collections.Generic.List<SiteWithFacilities> ProcessedEntityList { get; set; }

        [Newtonsoft.Json.JsonProperty("ProcessStatus", Required = Newtonsoft.Json.Required.Always)]
        public int ProcessStatus { get; set; }

        [Newtonsoft.Json.JsonProperty("ErrorMessage", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ErrorMessage { get; set; }
    }
}
