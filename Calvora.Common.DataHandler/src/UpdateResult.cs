namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Represent the possible results of an value/entity update operation
    /// </summary>
    public enum UpdateResult
    {
        /// <summary>
        ///     Entity has not been updated
        /// </summary>
        NoUpdate,

        /// <summary>
        ///     Entity has been updated
        /// </summary>
        Updated,

        /// <summary>
        ///     Entity has been created
        /// </summary>
        New,

        /// <summary>
        ///     Operation has failed
        /// </summary>
        Failed
    }
}
