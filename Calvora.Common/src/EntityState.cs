namespace Calvora.Common
{
    // CAUTION : numeric values are stored in database!!!
    public enum EntityState
    {
        /// <summary>
        /// Unknown is 0, the default and BaseEntity's initial state.
        /// </summary>
        Unknown,
        Unchanged,
        Deleted,
        Modified,
        Added,
        Detached
    }
}
