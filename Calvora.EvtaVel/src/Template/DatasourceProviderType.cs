namespace Calvora.EvtaVel.Template
{
    /// <summary>
    /// Specifikt mallen. T.ex: Immo, Nyheter, Meteorologiska data
    /// </summary>
    public enum DatasourceProviderType
    {
        /// <summary>
        /// No member is 0, so a default value matches neither provider type.
        /// </summary>
        Standard = 1, // Some standardized API5 endpoint
        Live = 2 // User make live request to some API
    }
}
