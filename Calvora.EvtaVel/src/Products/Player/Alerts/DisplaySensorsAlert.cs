/*
 * Reports display sensor readings as a player alert. It carries the display's Id, name and model,
 * a list of readings that crossed thresholds, and the base alert's Value read as a communication
 * status. SerializeDetails puts every ThresholdValue into database mode only while the base
 * serializer runs. In that mode each reading's Name returns null and both JSON serializers omit
 * it, leaving sub code, value and thresholds under short keys. The finally block switches the
 * readings back even if serialization throws.
 */
using Calvora.Common.Hardware.Display;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Display;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public class DisplaySensorsAlert:PlayerAlert
    {
        public List<ThresholdValue> OverThresholds { get; set; } = new List<ThresholdValue>();


        public DisplaySensorsAlert():base(AlertCode.DisplaySensors)
        {

        }

        public long DisplayId { get; set; }
        public string DisplayName { get; set; }

        public EDisplayModel DisplayType { get; set; }

        public DisplaySensorStatusResponse CommunicationStatus {
            get {
                // A missing Value reads as UNKNOWN; any other number is cast straight to the
                // status enum, so an undefined number yields an unnamed enum value rather than an
                // error.
                return Value == null ? DisplaySensorStatusResponse.UNKNOWN :
                    (DisplaySensorStatusResponse)Value.Value;
            }
        }

        [Obsolete()]
        public DisplaySensorsAlertSubCode? DisplaySensorSubcode {
            get {
                return this.SubCode == null ? null : (DisplaySensorsAlertSubCode?) SubCode.Value;
            }
        }

        public override string SerializeDetails()
        {
            this.OverThresholds.ForEach(e => e.SerializingToDb = true);
            try
            {
                return base.SerializeDetails();
            }
            finally
            {
                this.OverThresholds.ForEach(e => e.SerializingToDb = false);
            }
        }

    }



    public class ThresholdValue
    {
        [IgnoreDataMember]
        [System.Text.Json.Serialization.JsonIgnore]
        public bool SerializingToDb { get; set; }


        [JsonProperty("n",NullValueHandling= NullValueHandling.Ignore)]
        [System.Text.Json.Serialization.JsonIgnore(Condition =JsonIgnoreCondition.WhenWritingNull)]
        public string Name { 
            get {
                if (SerializingToDb)
                    return null;
                // Derived from SubCode on each read: a defined sub code gives its enum name, while
                // an undefined one, say 999, gives the text "999".
                return ((DisplaySensorsAlertSubCode)SubCode).ToString();
            }
        }

        [JsonProperty("sc")]
        [JsonPropertyName("sc")]
        public int SubCode { get; set; }

        [JsonProperty("v")]
        [JsonPropertyName("v")]

        public decimal Value { get; set; }

        [JsonProperty("t",NullValueHandling=NullValueHandling.Ignore)]
        [JsonPropertyName("t")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public decimal? Threshold { get; set; }


        [JsonProperty("ct", NullValueHandling = NullValueHandling.Ignore)]
        [JsonPropertyName("ct")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public decimal? CriticalThreshold { get; set; }
    }
}
