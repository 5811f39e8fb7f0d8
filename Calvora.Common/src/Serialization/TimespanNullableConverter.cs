/*
 * Newtonsoft converter that stores a nullable TimeSpan as a whole number of milliseconds and reads
 * it back from an integer, float, numeric string or null.
 */
using Newtonsoft.Json;
using System;

namespace Calvora.Common.Serialization
{
    /// <summary>Converter to serialized nullable timespan.</summary>
    public class TimespanNullableConverter : JsonConverter<TimeSpan?>
    {
        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, TimeSpan? value, JsonSerializer serializer)
        {
            // Milliseconds are rounded before conversion, so 1.6 ms is written as 2 and
            // sub-millisecond precision is lost.
            if (value != null)
                writer.WriteValue(Convert.ToInt64(Math.Round(value.Value.TotalMilliseconds)));
            else
                writer.WriteNull();
        }

        /// <inheritdoc/>
        public override TimeSpan? ReadJson(JsonReader reader, Type objectType, TimeSpan? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Float)
            {
                // Floats are rounded first, so 2.7 becomes 3 ms; strings go straight to
                // Convert.ToInt64, which throws on text such as "1.5".
                long val = Convert.ToInt64(reader.TokenType == JsonToken.Float ? Math.Round((double)reader.Value) : reader.Value);
                return TimeSpan.FromMilliseconds(val);
            }
            else if (reader.TokenType == JsonToken.Null)
            {
                return default(TimeSpan?);
            }
            else
            {
                // Any other token, such as a boolean or an object, is rejected.
                throw new InvalidCastException("Property is of of invalid type");
            }
        }
    }
}
