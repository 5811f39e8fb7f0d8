using System;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Result of a repository getOrFetch or other function
    /// </summary>
    public class RepositoryCheckResult
    {
        /// <summary>
        ///     Type of entity that has been retrivied
        /// </summary>
        public Type EntityType { get; set; } = null!;

        /// <summary>
        ///     Identifier of the requested entity
        /// </summary>
        public object Identifier { get; set; } = null!;

        /// <summary>
        ///     Entity that has been retrieved
        /// </summary>
        public IBaseEntity? Entity { get; set; }

        /// <summary>
        ///     Update state of the entity
        /// </summary>
        public UpdateResult UpdateResult { get; set; }

        /// <summary>
        ///     Does this entity's children relations has been checked
        /// </summary>
        public bool RelatedChecked { get; set; }
    }
}
