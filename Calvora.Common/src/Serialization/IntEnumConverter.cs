/*
 * Newtonsoft converter that writes any enum or nullable enum as its underlying integer and reads
 * integers back into that enum type; null passes through only for nullable targets.
 */
using Newtonsoft.Json;
using System;

namespace Calvora.Common.Serialization
{
    /// <summary>Converter to serialized enums with numerical values with Newtonsoft.</summary>
    public class IntEnumConverter : JsonConverter
    {
        /// <inheritdoc/>
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsEnum || Nullable.GetUnderlyingType(objectType)?.IsEnum == true;
        }

        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(Convert.ToInt64(value));
        }

        /// <inheritdoc/>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // This is non-null only for Nullable<T>; for a plain enum it stays null and objectType
            // is used directly.
            var enumType = Nullable.GetUnderlyingType(objectType);
            if (enumType != null && reader.Value == null)
            {
                return null;
            }
            // Enum.ToObject accepts undefined numbers, so 7 becomes that enum's value 7; a JSON
            // null on a plain enum becomes 0.
            return Enum.ToObject(enumType ?? objectType, Convert.ToInt64(reader.Value));
        }
    }
}
