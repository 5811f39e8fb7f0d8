using System.Collections.Generic;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Result of a RepositoryRelated getOrFetch
    /// </summary>
    public class RepositoryRelatedCheckResult
    {
        /// <summary>
        ///     List of retrieved entities
        /// </summary>
        public IEnumerable<IBaseEntity>? List { get; set; }

        /// <summary>
        ///     State of the update
        /// </summary>
        public UpdateResult UpdateResult { get; set; }

        /// <summary>
        ///     List of entities that has been deleted during the GetOrFetch operation
        /// </summary>
        public IEnumerable<IBaseEntity>? DeletedList { get; set; }
    }
}
