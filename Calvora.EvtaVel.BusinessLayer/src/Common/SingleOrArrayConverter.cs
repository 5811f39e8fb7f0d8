using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    /// <summary>
    /// Reads a list whether the JSON holds an array or a single item (a one-item list). Writing is left
    /// to the default serializer.
    /// </summary>
    public class SingleOrArrayConverter<T> : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) => typeof(IList).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            IList list = objectType.IsAssignableFrom(typeof(List<T>)) ? new List<T>() : (IList)Activator.CreateInstance(objectType);
            // Items are read one by one, so this converter is not asked again for the list itself.
            IEnumerable<JToken> items = token.Type == JTokenType.Array ? token.Children() : new[] { token };
            foreach (JToken item in items)
            {
                list.Add(item.ToObject<T>(serializer));
            }
            return list;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
