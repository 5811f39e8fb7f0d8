/*
 * Builds a related-entity list for an owner identifier by reconciling what GetAsync returns with
 * what FetchAsync returns, marking each entity Added, Modified or Unchanged and collecting entries
 * that only GetAsync returned as deletions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.DataHandler
{
    public abstract class BaseRepositoryRelated<Base, RelatedList, Related> : IRepositoryRelated<Base, RelatedList, Related>
        where Related : IBaseEntity
    {
        public abstract Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier,
            CancellationToken cancellationToken = default);

        public abstract Task<IEnumerable<IBaseEntity>> GetAsync(object identifier,
            CancellationToken cancellationToken = default);

        public virtual async Task<RepositoryRelatedCheckResult> GetOrFetchAsync(object identifier, bool checkForUpdate = false,
            CancellationToken cancellationToken = default)
        {
            UpdateResult updateResult = UpdateResult.NoUpdate;

            var localList = (await GetAsync(identifier, cancellationToken).ConfigureAwait(false)).ToList();
            IList<Related> computedList = new List<Related>();
            IList<Related> deletedList = new List<Related>();

            foreach (var localEntity in localList)
            {
                // Every entity from GetAsync starts as Unknown, so those later put in DeletedList
                // keep that state.
                localEntity.EntityState = EntityState.Unknown;
            }

            if (checkForUpdate || localList.Count == 0)
            {
                var remoteList = await FetchAsync(identifier, cancellationToken).ConfigureAwait(false);

                foreach (var entity in remoteList)
                {
                    // Remove runs inside the predicate only after type and identifier both match,
                    // and Any stops at that first true result, so each matched entry leaves
                    // localList once. Example: GetAsync gives ids 1 and 2, FetchAsync gives 2 and
                    // 3; 2 becomes Modified, 3 Added, and 1 is left over for DeletedList.
                    if (localList.Any(l => l.GetType() == entity.GetType() &&
                                           l.GetIdentifier().Equals(entity.GetIdentifier()) &&
                                           localList.Remove(l)))
                    {
                        entity.EntityState = EntityState.Modified;
                    }
                    else
                    {
                        entity.EntityState = EntityState.Added;
                    }
                    // Every fetched entity must be a Related, or this cast throws
                    // InvalidCastException.
                    computedList.Add((Related)entity);
                }
                // The result is New whenever the fetch ran, even if nothing differed from the
                // entities GetAsync returned.
                updateResult = UpdateResult.New;

                foreach (var resourceToDelete in localList)
                {
                    deletedList.Add((Related)resourceToDelete);
                }
            }
            else
            {
                foreach (var localEntity in localList)
                {
                    localEntity.EntityState = EntityState.Unchanged;
                    computedList.Add((Related) localEntity);
                }
                updateResult = UpdateResult.NoUpdate;
            }

            return new RepositoryRelatedCheckResult
            {
                List = (IEnumerable<IBaseEntity>)computedList,
                DeletedList = (IEnumerable<IBaseEntity>)deletedList,
                UpdateResult = updateResult
            };
        }
    }
}
