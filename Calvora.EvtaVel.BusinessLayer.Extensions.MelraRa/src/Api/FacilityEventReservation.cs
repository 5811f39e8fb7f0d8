/*
 * Reservation details attached to a FacilityEvent: a number, a contact name, an event name, an
 * occupation mode, additional information, a remark, and optional member and promoter contacts.
 * Only OccupationMode and Version must appear in incoming JSON. The rest may be missing and are
 * left out of the output when null.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class FacilityEventReservation
    {
        [Newtonsoft.Json.JsonProperty("ReservationNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ReservationNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("ContactName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ContactName { get; set; }

        /// <summary>
        /// In LudikSchedulingData, EventName becomes the entry's Title, AdditionalInformation its
        /// Description and Remark its Remark.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("EventName", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string EventName { get; set; }

        /// <summary>
        /// A missing value fails deserialization. A reservation built in code without setting it
        /// holds Exclusive, the zero member.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("OccupationMode", Required = Newtonsoft.Json.Required.Always)]
        public FacilityEventReservationOccupationMode OccupationMode { get; set; }

        [Newtonsoft.Json.JsonProperty("AdditionalInformation", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AdditionalInformation { get; set; }

        [Newtonsoft.Json.JsonProperty("Member", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public FacilityEventContact Member { get; set; }

        [Newtonsoft.Json.JsonProperty("Promoter", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public FacilityEventContact Promoter { get; set; }

        [Newtonsoft.Json.JsonProperty("Remark", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Remark { get; set; }

        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("Version", Required = Newtonsoft.Json.Required.Always)]
        public int Version { get; set; }
    }
}
