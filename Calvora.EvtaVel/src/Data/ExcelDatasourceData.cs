/*
 * Wraps an Excel DataSet as external datasource data and sets its JSON form. Writing serializes
 * the DataSet, adds a LastUpdate entry, and emits the merged object with keys in ordinal order and
 * LastUpdate last. Reading drops LastUpdate and turns the rest back into a DataSet, so the stored
 * LastUpdate is not restored.
 */
using Calvora.EvtaVel.Data.External;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents a download data containing an Excel data set.
    /// </summary>
    [JsonConverter(typeof(ExcelDataTableToJsonSerializer))]
    public class ExcelDatasourceData : ExternalData
    {
        public DataSet? ExcelSet { get; set; }
    }

    public class ExcelDataTableToJsonSerializer : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ExcelDatasourceData);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            JObject json = JObject.Load(reader);
            // LastUpdate is added by WriteJson and is not a table, so it is removed before the
            // rest is read as a DataSet.
            json.Remove("LastUpdate");
            DataSet excelSet = json.ToObject<DataSet>(serializer)!;
            return new ExcelDatasourceData { ExcelSet = excelSet };
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            ExcelDatasourceData entityData = (value as ExcelDatasourceData)!;
            // Serialized through JsonConvert and not the passed serializer, so that serializer's
            // converters and settings do not apply to the tables.
            var panelDataJson = JsonConvert.SerializeObject(entityData.ExcelSet);

            SortedDictionary<string, object> sanitizedEntityData = new SortedDictionary<string, object>(new Comparer()) { { "LastUpdate", entityData.LastUpdate } };
            // PopulateObject adds each table name as a key; a table named LastUpdate would replace
            // the timestamp entry.
            JsonConvert.PopulateObject(panelDataJson, sanitizedEntityData);

            writer.WriteRawValue(JsonConvert.SerializeObject(sanitizedEntityData, serializer.Formatting));
        }

        /// <summary>
        /// LastUpdate sorts last. All other keys compare ordinally.
        /// </summary>
        private class Comparer : IComparer<string>
        {
            public int Compare(string? x, string? y)
            {
                // Example: keys "Sheet1", "LastUpdate" and "A" sort as "A", "Sheet1",
                // "LastUpdate".
                if (x == "LastUpdate")
                    return 1;
                if (y == "LastUpdate")
                    return -1;
                return string.CompareOrdinal(x, y);
            }
        }
    }
}
