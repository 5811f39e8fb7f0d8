/*
 * Holds one datasource's loaded data together with its name, URL and availability status, all as
 * settable properties.
 */
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Playlist.Clips;

public class ClipDatasourceData
{
    public IDatasourceData DatasourceData { get; set; }
    public string DatasourceName { get; set; }
    public string URL { get; set; }
    public DataSourceStatus Available { get; set; }
}
