using Calvora.EvtaVel.Data.External;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calvora.EvtaVel.Data;

/// <summary>
/// Serialization writes the stored JSON instead of a wrapped object.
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
	/// JsonString goes out with its date strings as written. An object gets LastUpdate as its last
	/// member unless it has its own; the empty text of hidden data goes out as an object holding
	/// LastUpdate alone.
	/// </summary>
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		var token = JsonConvert.DeserializeObject<JToken>((value as JsonDatasourceData).JsonString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? new JObject();
		(token as JObject)?.TryAdd("LastUpdate", (value as JsonDatasourceData).LastUpdate);
		token.WriteTo(writer);
    }
    #endregion
}
