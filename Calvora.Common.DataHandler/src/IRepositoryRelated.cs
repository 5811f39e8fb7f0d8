using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Repository managing related entities
    /// </summary>
    /// <typeparam name="Base">Entity used to get related entities</typeparam>
    /// <typeparam name="RelatedList">Related entities</typeparam>
    /// <typeparam name="Related">Related entity</typeparam>
    public interface IRepositoryRelated<out Base, out RelatedList, out Related>
    {
        /// <summary>
        ///     Get related entities
        /// </summary>
        /// <param name="identifier">Identifier of the base entity</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>List of related entities</returns>
        Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Get related entities or fetch them if they are not available
        /// </summary>
        /// <param name="identifier">Identifier of the base entity</param>
        /// <param name="checkForUpdate">Should entities be fetched even if they are available</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>Result of the GetOrFetchAsync operation</returns>
        Task<RepositoryRelatedCheckResult> GetOrFetchAsync(object identifier, bool checkForUpdate = false, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Fetch related entities from the external system
        /// </summary>
        /// <param name="identifier">Identifier of the base entity</param>
        /// <param name="cancellationToken">Cancellation token to stop the process</param>
        /// <returns>List of related entities</returns>
        Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken = default);
    }
}
