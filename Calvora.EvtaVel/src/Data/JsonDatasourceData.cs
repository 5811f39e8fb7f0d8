using Calvora.EvtaVel.Data.External;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calvora.EvtaVel.Data;

/// <summary>
/// Serialization writes the stored JSON text as is instead of a wrapped object.
/// </summary>
[JsonConverter(typeof(JsonStringToJsonSerializer))]
public class JsonDatasourceData : ExternalData
{
	#region Properties
	public String JsonString { get; set; }
	#endregion


	#region Methods
	/// <summary>
	/// Any parse failure, including null input, gives false instead of an exception.
	/// </summary>
	public static bool ValidateJsonString(string value)
	{
		try
		{
			System.Text.Json.JsonDocument.Parse(value);
			return true;
		}
		catch (Exception) { }

        return false;
	}
	#endregion
}

public class JsonStringToJsonSerializer : JsonConverter
{
	#region Methods
	public override bool CanConvert(Type objectType)
	{
		return (objectType == typeof(JsonDatasourceData));
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;
		var data = existingValue as JsonDatasourceData ?? new JsonDatasourceData();
		data.JsonString = JToken.Load(reader).ToString(Formatting.None);
		return data;
	}

	/// <summary>
	/// JsonString goes out without re-encoding, followed by a LastUpdate property.
	/// </summary>
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		writer.WriteRawValue((value as JsonDatasourceData).JsonString);
		writer.WritePropertyName("LastUpdate");
		writer.WriteValue((value as JsonDatasourceData).LastUpdate);
    }
    #endregion
}
