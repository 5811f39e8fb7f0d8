/*
 * Defines the JSON shape of a customer alerts feed for System.Text.Json: a "CTAAlerts" root
 * carrying a timestamp, error fields and a list of alerts. Each alert holds its text, severity and
 * event fields as strings. The long description and the link are wrapped in objects whose only
 * member sits under the "#cdata-section" key. The impacted services of an alert go through
 * ServiceJsonConverter, which accepts either a single service object or an array and returns a
 * list in both cases, so callers deal with one shape.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.CtaCustomerAlerts;

public class CtaCustomerAlertsApiResponse
{
    [JsonPropertyName("CTAAlerts")]
    public CtaCustomerAlertsRoot? Alerts { get; set; }
}

/// <summary>
/// These properties carry no JsonPropertyName, so they bind by their own names under the serializer
/// options in use.
/// </summary>
public class CtaCustomerAlertsRoot
{
    public string? TimeStamp { get; set; }
    public string? ErrorCode { get; set; }
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// Starts empty, so a root without an "Alert" key still gives a list that can be iterated.
    /// </summary>
    public List<CtaCustomerAlert> Alert { get; set; } = [];
}

public class CtaCustomerAlert
{
    [JsonPropertyName("AlertId")]
    public string? AlertId { get; set; }

    [JsonPropertyName("Headline")]
    public string? Headline { get; set; }

    [JsonPropertyName("ShortDescription")]
    public string? ShortDescription { get; set; }

    [JsonPropertyName("FullDescription")]
    public FullDescription? FullDescription { get; set; }

    [JsonPropertyName("SeverityScore")]
    public string? SeverityScore { get; set; }

    [JsonPropertyName("SeverityColor")]
    public string? SeverityColor { get; set; }

    [JsonPropertyName("SeverityCSS")]
    public string? SeverityCSS { get; set; }

    [JsonPropertyName("Impact")]
    public string? Impact { get; set; }

    [JsonPropertyName("EventStart")]
    public string? EventStart { get; set; }

    [JsonPropertyName("EventEnd")]
    public string? EventEnd { get; set; }

    [JsonPropertyName("TBD")]
    public string? TBD { get; set; }

    [JsonPropertyName("MajorAlert")]
    public string? MajorAlert { get; set; }

    [JsonPropertyName("AlertURL")]
    public AlertURL? AlertURL { get; set; }

    /// <summary>
    /// Initialized to an empty instance, so a missing "ImpactedService" key still leaves a non-null
    /// object from which Service can be read.
    /// </summary>
    [JsonPropertyName("ImpactedService")]
    public ImpactedService ImpactedService { get; set; } = new();
}

public class FullDescription
{
    [JsonPropertyName("#cdata-section")]
    public string? CdataSection { get; set; }
}

public class AlertURL
{
    [JsonPropertyName("#cdata-section")]
    public string? CdataSection { get; set; }
}

public class ImpactedService
{
    [JsonPropertyName("Service")]
    [JsonConverter(typeof(ServiceJsonConverter))]
    public List<Service> Service { get; set; } = [];
}

/// <summary>
/// Turns a field that may arrive either as one object or as an array into List&lt;Service&gt;. It
/// is attached by attribute to ImpactedService.Service only.
/// </summary>
public class ServiceJsonConverter : JsonConverter<List<Service>>
{
    /// <summary>
    /// Dispatches on the current token. An object becomes a one-element list, an array is read as a
    /// list, a null token yields null, and any other token, such as a string, throws JsonException.
    /// The nested Deserialize calls consume the whole value, leaving the reader on its last token
    /// as a converter must.
    /// </summary>
    public override List<Service>? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        List<Service>? serviceList = [];

        if (reader.TokenType == JsonTokenType.StartObject) // Single object
        {
            var singleService = JsonSerializer.Deserialize<Service>(ref reader, options);

            serviceList = [singleService!];
        }
        else if (reader.TokenType == JsonTokenType.StartArray) // Array
        {
            serviceList = JsonSerializer.Deserialize<List<Service>>(ref reader, options);
        }
        else if (reader.TokenType == JsonTokenType.Null) // Null
        {
            serviceList = null;
        }
        else
        {
            throw new JsonException("Unexpected token type for Service.");
        }

        return serviceList;
    }

    /// <summary>
    /// Writes null for a null list and otherwise serializes the list with the same options, so a
    /// service that was read as a single object is written back as a one-element array. Because
    /// this converter is attached by attribute and not registered in the options, that call uses
    /// the default list handling and does not come back here.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, List<Service> value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        JsonSerializer.Serialize(writer, value, options);
    }
}

public class Service
{
    [JsonPropertyName("ServiceType")]
    public string? ServiceType { get; set; }

    [JsonPropertyName("ServiceTypeDescription")]
    public string? ServiceTypeDescription { get; set; }

    [JsonPropertyName("ServiceName")] 
    public string? ServiceName { get; set; }

    [JsonPropertyName("ServiceId")]
    public string? ServiceId { get; set; }

    [JsonPropertyName("ServiceBackColor")]
    public string? ServiceBackColor { get; set; }

    [JsonPropertyName("ServiceTextColor")]
    public string? ServiceTextColor { get; set; }

    [JsonPropertyName("ServiceURL")]
    public ServiceURL? ServiceURL { get; set; }
}

public class ServiceURL
{
    [JsonPropertyName("#cdata-section")] 
    public string? CdataSection { get; set; }
}
