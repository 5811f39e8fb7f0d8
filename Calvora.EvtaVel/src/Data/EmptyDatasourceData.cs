/*
 * Placeholder datasource result that carries only a unique identifier, a timestamp and an optional
 * entities-in-use map. Its converter writes it as JSON null and reads any JSON back as null, so it
 * cannot be restored from serialized form.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents an empty download datasource data.
    /// </summary>
    [JsonConverter(typeof(NullJsonSerializer))]
    public class EmptyDatasourceData : IDatasourceData
    {
        public EmptyDatasourceData(string uniqueIdentifier, DateTimeOffset? lastUpdate = null, IDictionary<string, ICollection<object>>? entitiesInUse = null)
        {
            // A null map is replaced with an empty dictionary, so GetEntitiesInUse is non-null for
            // instances built here.
            this.entitiesInUse = entitiesInUse ?? new Dictionary<string, ICollection<object>>();
            this.uniqueIdentifier = uniqueIdentifier;
            // Without a supplied time, LastUpdate is the local time at construction.
            this.LastUpdate = lastUpdate ?? DateTimeOffset.Now;
        }

        [IgnoreDataMember]
        public string UniqueIdentifier => uniqueIdentifier;

        public string DataIdentifier => "Empty";

        [IgnoreDataMember]
        public DateTimeOffset LastUpdate { get; set; }

        private IDictionary<string, ICollection<object>>? entitiesInUse;
        private string? uniqueIdentifier;

        public IDictionary<string, ICollection<object>>? GetEntitiesInUse() => entitiesInUse;
    }

    public class NullJsonSerializer : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Returns true for any type, but it applies where attached, here through the attribute
            // on EmptyDatasourceData.
            return true;
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            writer.WriteNull();
        }
    }
}
