using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calvora.Common.Serialization
{
    /// <summary>Converter for Newtonsoft to serialized DateTime with a custom format.</summary>
    public class CustomNewtonsoftDateTimeConverter : IsoDateTimeConverter
    {
        /// <summary>Create a new CustomNewtonsoftDateTimeConverter with a custom date format.</summary>
        /// <param name="format">The custom date format.</param>
        public CustomNewtonsoftDateTimeConverter(string format)
        {
            // IsoDateTimeConverter uses DateTimeFormat for both reading and writing, so this one
            // format governs both.
            DateTimeFormat = format;
        }
    }
}
