/*
 * Holds one data source: its key, URL, the clip ids using it and its data items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Iplayer.ModelData
{
    public class DataSource
    {

        public string DataSourceKey { get; set; }

        public string URL { get; set; }

        public List<string> ClipIdList { get; set; }

        public List<object> Data { get; set; }

        /// <summary>
        /// Newtonsoft skips DataString when writing and reading JSON.
        /// </summary>
        [JsonIgnore]
        public string DataString { get; set; }
    }
}
