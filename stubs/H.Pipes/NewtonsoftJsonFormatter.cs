// Stand-in for H.Formatters.NewtonsoftJsonFormatter (package H.Formatters.Newtonsoft.Json): turns pipe messages into UTF-8 JSON and back.
using System.Text;
using Newtonsoft.Json;

namespace H.Formatters
{
    public class NewtonsoftJsonFormatter
    {
        public byte[] Serialize(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        public T Deserialize<T>(byte[] bytes)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
        }
    }
}
