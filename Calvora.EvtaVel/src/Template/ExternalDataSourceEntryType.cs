namespace Calvora.EvtaVel.Template
{
    /// <summary>
    /// Specifikt mallen. T.ex: Immo, Nyheter, Meteorologiska data
    /// </summary>
    public enum ExternalDataSourceEntryType
    {
        /// <summary>
        /// Explicit entered
        /// </summary>
        INLINE = 1,

        /// <summary>
        /// Placed on URL
        /// </summary>
        URL = 2,

        /// <summary>
        /// Uploaded to EvtaVel CMS
        /// </summary>
        FILE = 3,

        /// <summary>
        /// Uses some API,
        /// </summary>
        INTERNAL = 4
    }
}
