/*
 * Groups one facility's events with the facility's id, code and French and English names. A list
 * of these is the payload of LazerEntityServiceResponseOfFacilityEventCalendar and the input that
 * LudikSchedulingData turns into schedule entries.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class FacilityEventCalendar
    {
        /// <summary>
        /// Becomes the Id of the DirectoryRoom and the ResourceId of every entry built from this
        /// calendar.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("FacilityId", Required = Newtonsoft.Json.Required.Always)]
        public int FacilityId { get; set; }

        [Newtonsoft.Json.JsonProperty("FacilityCode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FacilityCode { get; set; }

        [Newtonsoft.Json.JsonProperty("FacilityNameFR", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FacilityNameFR { get; set; }

        [Newtonsoft.Json.JsonProperty("FacilityNameEN", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string FacilityNameEN { get; set; }

        /// <summary>
        /// Has no initializer and stays null when the JSON omits it. LudikSchedulingData then uses
        /// an empty collection instead.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("FacilityEvents", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<FacilityEvent> FacilityEvents { get; set; }

        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("Version", Required = Newtonsoft.Json.Required.Always)]
        public int Version { get; set; }
    }
}
