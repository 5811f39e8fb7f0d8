using Calvora.Common;
using System;
using System.Collections.Generic;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Provides repositories instances
    /// </summary>
    public interface IRepositoryProvider
    {
        /// <summary>
        ///     Get a repository instance for the specified type
        /// </summary>
        /// <param name="type">Type of the repository</param>
        /// <returns>Repository instance</returns>
        IRepository<IBaseEntity> GetRepository(Type type);

        /// <summary>
        ///     Get a repository instance for the specified type
        /// </summary>
        /// <param name="fullTypeName">Type of the repository</param>
        /// <returns>Repository instance</returns>
        IRepository<IBaseEntity> GetRepository(string fullTypeName);

        /// <summary>
        ///     Get a related repository instance
        /// </summary>
        /// <param name="type">Type of the base entities</param>
        /// <param name="relatedType">Type of the related entities</param>
        /// <returns>Related repository instance</returns>
        IRepositoryRelated<IBaseEntity, IEnumerable<IBaseEntity>, IBaseEntity> GetRepositoryRelated(Type type, Type relatedType);
    }
}
