/*
 * Caches player data under string keys, and lists of DataSourceInfo per key; the constructor
 * starts both dictionaries empty, so neither is null.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Iplayer.ModelData
{
    public class CacheIplayerData
    {
        // Properties

        public Dictionary<string, object> PlayerData { get; set; }

        public Dictionary<string, List<DataSourceInfo>> ClipXmlData { get; set; }

        // Constructor

        public CacheIplayerData()
        {
            PlayerData = new Dictionary<string, object>();
            ClipXmlData = new Dictionary<string, List<DataSourceInfo>>();
        }
    }
}
