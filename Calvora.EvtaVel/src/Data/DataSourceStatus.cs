namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Availability of a data source's data.
    /// </summary>
    public enum DataSourceStatus
    {
        Available,
        NoValue,
        Hidden,
        DownloadError,
        LoadError
    }

    /// <summary>
    /// Data that reports whether its source could be read.
    /// </summary>
    public interface IDatasourceDataWithStatus : IDatasourceData
    {
        DataSourceStatus Status { get; set; }
    }

    public enum ExternalDataTypes
    {
        Xml,
        Json,
        Csv,
        Excel,
        RSS,
        XLST
    }
}
