/*
 * Describes one data source; its name and clip XML text start empty, and its URL null.
 */
namespace Calvora.EvtaVel.Iplayer.ModelData
{
    public class DataSourceInfo
    {
        // Properties

        public string ExternalURL { get; set; }

        public string ClipXmlData { get; set; } = "";

        public string DataSourceName { get; set; } = "";

    }
}
