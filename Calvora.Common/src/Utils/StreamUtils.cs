/*
 * Converts objects to and from JSON streams with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Calvora.Common.Utils
{
    public class StreamUtils
    {
        public static Stream SerializeToJsonStream(object element)
        {
            Stream stream = new MemoryStream();
            StreamWriter sw = new StreamWriter(stream, System.Text.Encoding.GetEncoding("utf-8"));
            var serializer = new JsonSerializer();
            serializer.Serialize(sw, element);
            sw.Flush();
            // The writer is flushed but not disposed, so the stream stays open and rewound for the
            // caller, who owns it.
            stream.Position = 0;
            return stream;
        }
        public static T DeserializeJsonFromStream<T>(Stream stream)
        {

            // Disposing the reader also closes the caller's stream.
            using (var sr = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(sr))
            {
                var ser = new JsonSerializer();
                return ser.Deserialize<T>(jsonTextReader);
            }
        }
    }
}
