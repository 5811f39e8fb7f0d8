using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Reflection;

namespace Calvora.Common.Serialization
{
    /// <summary>Converter to serialized enums with string and a default value on unknwon value.</summary>
    public class DefaultUnknownEnumConverter : StringEnumConverter
    {
        /// <summary>Tell if value will be serialized in Newtonsoft in string instead of numerical values.</summary>
        public static bool UseStrings { get; set; }

        /// <summary>
        /// Stays 0 with the parameterless constructor, so the fallback is the member whose value is
        /// 0.
        /// </summary>
        private readonly int defaultValue;

        /// <summary>Create a new DefaultUnknownEnumConverter with the first value of the enum as default.</summary>
        public DefaultUnknownEnumConverter() { }

        /// <summary>Create a new DefaultUnknownEnumConverter with a given value as default.</summary>
        /// <param name="defaultValue"></param>
        public DefaultUnknownEnumConverter(int defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        /// <inheritdoc/>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch
            {
                // Any read failure, such as an unknown name, falls back to defaultValue parsed
                // from its numeric text.
                return Enum.Parse(objectType, $"{defaultValue}");
            }
        }

        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (UseStrings)
            {
                base.WriteJson(writer, value, serializer);
                return;
            }
            // Unboxes to int, so only int-backed enums can be written this way.
            writer.WriteValue((int)value);
        }

        /// <inheritdoc/>
        public override bool CanConvert(Type objectType)
        {
            // Only non-nullable enums that define defaultValue are claimed, so the fallback always
            // parses.
            return base.CanConvert(objectType) && objectType.GetTypeInfo().IsEnum && Enum.IsDefined(objectType, defaultValue);
        }
    }
}
