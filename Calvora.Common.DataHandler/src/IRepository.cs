using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Base repository
    /// </summary>
    /// <typeparam name="T">Base entity type used by the repository</typeparam>
    public interface IRepository<out T> where T : IBaseEntity
    {
        /// <summary>
        ///     Get an entity from session (not from global cache)
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>The entity</returns>
        Task<IBaseEntity?> GetFromSessionAsync(CancellationToken cancellationToken = default);

        /// <summary>
        ///     Get an entity from the repository
        /// </summary>
        /// <param name="identifier">Identifier of the entity to retrieve</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>The entity</returns>
        Task<IBaseEntity?> GetAsync(object identifier, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Get a list of entities by identifier (from database only)
        /// </summary>
        /// <param name="identifiers">List of identifiers of entities to retrieve</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>The list of entities</returns>
        Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Get an entity from the repository without checking for updates
        /// </summary>
        /// <param name="identifier">Identifier of the entity to retrieve</param>
        /// <param name="checkForUpdate">Should the repository fetch the entity even if its present in the cache</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>Result of the GetOrFetch operation</returns>
        Task<RepositoryCheckResult> GetOrFetchAsync(object identifier, bool checkForUpdate = false, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Fetch an entity from the repository
        /// </summary>
        /// <param name="identifier">Identifier of the entity to fetch</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>Entity retrieved from the external system</returns>
        Task<IBaseEntity?> FetchAsync(object identifier, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Persist an entity changes in the repository
        /// </summary>
        /// <param name="resource">Entity to persists changes for</param>
        /// <param name="resourcesToDelete">If not null -> all entities not in this enumeration will be deleted in database</param>
        /// <param name="saveChanges">Should the changes be saved immediately, or only on disk</param>
        /// <returns>Result of the persist operation</returns>
        Task<SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null, bool saveChanges = true);

        /// <summary>
        ///     Delete an entity from the repository
        /// </summary>
        /// <param name="resource">Entity to delete from the repository</param>
        /// <param name="saveChanges">Should the changes be saved immediately, or only on disk</param>
        /// <returns>Result of the persist operation</returns>
        Task<DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true);

        /// <summary>
        ///     Get every parent types and identifiers of the entity
        /// </summary>
        /// <param name="identifier">Identifier of the entity to find the parents</param>
        /// <returns>List of parents type and identifiers</returns>
        Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier);

        /// <summary>
        ///     Get every parent types and identifiers of the entity
        /// </summary>
        /// <param name="resource">Entity to find the parents</param>
        /// <returns>List of parents type and identifiers</returns>
        Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(IBaseEntity resource);

        /// <summary>
        ///     Get every parent types and identifiers of the entity
        /// </summary>
        /// <param name="identifier">Identifier of the entity to find the parents</param>
        /// <param name="lookingForTypes">Collection of types to stop laking for</param>
        /// <returns>List of parents type and identifiers</returns>
        Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier, ICollection<Type> lookingForTypes);

        /// <summary>
        ///     Full name of the type of base entities this repository manages
        /// </summary>
        string TypeFullName { get; }

        /// <summary>
        ///     Type of base entities this repository manages
        /// </summary>
        Type Type { get; }

        /// <summary>
        ///     Begin a batch of repository transaction
        /// </summary>
        void BeginBatch();

        /// <summary>
        ///     Save and end repository's batch of operations
        /// </summary>
        /// <returns>Result of the end batch operation</returns>
        Task<SaveResult> EndBatch();
    }
}
