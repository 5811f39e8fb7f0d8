/*
 * Serializes DateTime with System.Text.Json as a string in one fixed format and parses it back
 * with that same format. Values only round-trip when the format keeps every part the caller needs.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Calvora.Common.Serialization
{
    /// <summary>Converter to serialize DateTime with a custom format.</summary>
    public class CustomDateTimeConverter : JsonConverter<DateTime>
    {
        private readonly string Format;

        /// <summary>Create a new CustomDateTimeConverter</summary>
        /// <param name="format">The DateTime format.</param>
        public CustomDateTimeConverter(string format)
        {
            Format = format;
        }

        /// <inheritdoc/>
        public override void Write(Utf8JsonWriter writer, DateTime date, JsonSerializerOptions options)
        {
            writer.WriteStringValue(date.ToString(Format));
        }

        /// <inheritdoc/>
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A numeric token is first turned into its decimal digits, so a digit-only format such
            // as yyyyMMdd can also parse unquoted numbers; ParseExact throws on any mismatch.
            return DateTime.ParseExact(reader.TokenType == JsonTokenType.Number ? reader.GetInt64().ToString() : reader.GetString(), Format, null);
        }
    }
}
