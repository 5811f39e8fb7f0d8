/*
 * Describes the JSON shape of a bus-time prediction response so System.Text.Json can bind it. The
 * root object wraps a "bustime-response" object, which carries an optional error, a list of
 * predictions and a list of directions. Both lists start empty, so a response that omits them
 * yields empty lists rather than null. Prediction timestamps go through a custom converter. It
 * turns Unix millisecond values, sent either as JSON numbers or as numeric strings, into
 * DateTimeOffset values, and writes them back as numbers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.Api;

/// <summary>
/// The payload sits one level down under the hyphenated key, so deserialization has to target this
/// wrapper; aimed at BusTimesResponse directly, none of its keys would bind.
/// </summary>
public class BusTimesResponseRoot
{
    [JsonPropertyName("bustime-response")]
    public BusTimesResponse BusTimeResponse { get; set; } = new();
}

public class BusTimesResponse
{
    /// <summary>
    /// Stays null when the payload has no "error" key, and it is independent of the two lists, so
    /// callers check it on its own.
    /// </summary>
    [JsonPropertyName("error")]
    public BusTrackerError? Error { get; set; }

    [JsonPropertyName("prd")]
    public List<BusTimePrediction> Predictions { get; set; } = [];
    
    [JsonPropertyName("directions")]
    public List<BusTimeDirection> Directions { get; set; } = [];
}

public class BusTrackerError
{
    [JsonPropertyName("stpid")]
    public string? StopId { get; set; }

    [JsonPropertyName("msg")]
    public string? Message { get; set; }
}

public class BusTimeDirection
{
    [JsonPropertyName("id")]
    public string? DirectionId { get; set; }

    [JsonPropertyName("name")]
    public string? Name { get; set; }
}

public class UnixMillisecondsDateTimeOffsetConverter : JsonConverter<DateTimeOffset>
{
    /// <summary>
    /// Accepts a numeric token or a string holding an integer; for example, 1500 and "1500" both
    /// become 1.5 seconds after the Unix epoch. Any other token, or a string that does not parse as
    /// a long, throws JsonException and fails the whole deserialization.
    /// </summary>
    public override DateTimeOffset Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if ((reader.TokenType == JsonTokenType.Number && reader.TryGetInt64(out var number)) ||
            (reader.TokenType == JsonTokenType.String && long.TryParse(reader.GetString(), out number)))
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(number);
        }

        throw new JsonException("Expected Unix timestamp in milliseconds.");
    }

    /// <summary>
    /// Always writes a JSON number, so a value that was read from a string comes back out as a
    /// number.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, DateTimeOffset value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value.ToUnixTimeMilliseconds());
    }
}

public class BusTimePrediction
{
    /// <summary>
    /// Has no JsonPropertyName, so it binds to a key named after the property itself under whatever
    /// serializer options are in use.
    /// </summary>
    public int Index { get; set; }

    [JsonPropertyName("stpid")] 
    public string? StopId { get; set; }

    /// <summary>
    /// Stop display name, i.e., named that's displayed on the bus stop.
    /// </summary>
    [JsonPropertyName("stpnm")] 
    public string? StopDisplayName { get; set; }

    [JsonPropertyName("rt")] 
    public string? RouteNumber { get; set; }

    /// <summary>
    /// Route display name, i.e., that's displayed on the schedule
    /// </summary>
    [JsonPropertyName("rtdd")] 
    public string? RouteDisplayName { get; set; }

    [JsonPropertyName("rtdir")] 
    public string? RouteDirection { get; set; }

    [JsonPropertyName("des")] 
    public string? Destination { get; set; } = null;

    /// <summary>
    /// Decoded by the millisecond converter above; if the key is missing, the property keeps
    /// default(DateTimeOffset).
    /// </summary>
    [JsonPropertyName("prdtm")]
    [JsonConverter(typeof(UnixMillisecondsDateTimeOffsetConverter))]
    public DateTimeOffset PredictedArrivalOrDeparture { get; set; }

    [JsonPropertyName("dly")]
    public bool IsDelayed { get; set; }

    [JsonPropertyName("dyn")]
    public int DynamicActionType { get; set; }

    [JsonPropertyName("origtatripno")]
    public string? TripId { get; set; }

    [JsonPropertyName("prdctdn")]
    public string? PredictionTimeLeft { get; set; }

    [JsonPropertyName("psgld")]
    public string? Occupancy { get; set; }

    [JsonPropertyName("stst")]
    public int ScheduleStartOfTripTimeSinceMidnight { get; set; }

    [JsonPropertyName("stsd")]
    public string? ScheduledStartOrTripDate { get; set; }

    [JsonPropertyName("flagstop")]
    public int Flagstop { get; set; }

    [JsonPropertyName("tmstmp")]
    [JsonConverter(typeof(UnixMillisecondsDateTimeOffsetConverter))]
    public DateTimeOffset TimeStamp { get; set; }
}
