/*
 * One dated event on a facility, mapped to JSON with Newtonsoft.Json attributes. Start, end,
 * facility id, event type and version must be present when deserializing, or Newtonsoft.Json
 * throws. The other members may be absent, and NullValueHandling.Ignore leaves them out of the
 * output when they are null.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public class FacilityEvent
    {
        /// <summary>
        /// The DataAnnotations Required attribute cannot fail on a non-nullable DateTime. A missing
        /// value is caught only by the JSON Required.Always check.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("StartDateTime", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTime StartDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("EndDateTime", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTime EndDateTime { get; set; }

        [Newtonsoft.Json.JsonProperty("FacilityId", Required = Newtonsoft.Json.Required.Always)]
        public int FacilityId { get; set; }

        [Newtonsoft.Json.JsonProperty("FacilityEventType", Required = Newtonsoft.Json.Required.Always)]
        public FacilityEventType FacilityEventType { get; set; }

        [Newtonsoft.Json.JsonProperty("UnavailabilityReasonCode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string UnavailabilityReasonCode { get; set; }

        /// <summary>
        /// Null for events without a reservation, and LudikSchedulingData skips any event whose
        /// Reservation is null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Reservation", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public FacilityEventReservation Reservation { get; set; }

        [Newtonsoft.Json.JsonProperty("Id", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// The enum's members start at 1. Without this initializer an object built in code would
        /// hold 0, which names no member.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("FacilityEventStatus", Required = Newtonsoft.Json.Required.Default)]
        public FacilityEventStatus FacilityEventStatus { get; set; } = FacilityEventStatus.InPlanification;

        [Newtonsoft.Json.JsonProperty("Version", Required = Newtonsoft.Json.Required.Always)]
        public int Version { get; set; }
    }
}
