namespace Calvora.EvtaVel.Products.Player
{
    /// <summary>
    /// Posibble states PlayerLog
    /// </summary>
    public enum PlayerLogLevel
    {
        /// <summary>
        /// Default value / Same as PlayerLogLevelstate
        /// </summary>
        Default,

        /// <summary>
        /// Trace level
        /// </summary>
        Trace,

        /// <summary>
        /// Debug level
        /// </summary>
        Debug,

        /// <summary>
        /// Info level
        /// </summary>
        Info,

        /// <summary>
        /// Waring level
        /// </summary>
        Warn,

        /// <summary>
        /// Error level
        /// </summary>
        Error,

        /// <summary>
        /// Fatal level
        /// </summary>
        Fatal,

        /// <summary>
        /// Turn off logging
        /// </summary>
        Off
    }
}
