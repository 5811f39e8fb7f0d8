/*
 * Gives typed repositories a shared base: derived classes supply the first read (GetAsync), the
 * fallback read (FetchAsync), bulk reads and persistence, and GetOrFetchAsync combines the two
 * reads into one result reporting whether the entity is new, updated, unchanged or unavailable.
 * Batching, deletion and parent lookup throw NotImplementedException unless overridden, and
 * GetFromSessionAsync yields null by default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Common.DataHandler
{
    public abstract class BaseRepository<T> : IRepository<T> where T : IBaseEntity
    {
        public abstract Task<IBaseEntity> FetchAsync(object identifier, CancellationToken cancellationToken = default(CancellationToken));

        public abstract Task<IBaseEntity> GetAsync(object identifier, CancellationToken cancellationToken = default);

        public abstract Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers,
            CancellationToken cancellationToken = default(CancellationToken));

        public abstract Task<SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null,
            bool saveChanges = true);

        public string TypeFullName => typeof(T).FullName;

        public Type Type => typeof(T);

        public virtual void BeginBatch()
        {
            throw new NotImplementedException();
        }

        public virtual Task<SaveResult> EndBatch()
        {
            throw new NotImplementedException();
        }

        public virtual Task<DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            throw new NotImplementedException();
        }

        public virtual Task<IBaseEntity> GetFromSessionAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<IBaseEntity>(null);
        }

        public virtual async Task<RepositoryCheckResult> GetOrFetchAsync(object identifier, bool checkForUpdate = false,
            CancellationToken cancellationToken = default)
        {
            // Trace: GetAsync finds the entity and checkForUpdate is false, so the result is
            // NoUpdate and an Unknown state becomes Unchanged; GetAsync finds nothing and
            // FetchAsync returns null, so the result is Failed with a null Entity.
            UpdateResult updateResult = UpdateResult.NoUpdate;
            IBaseEntity entity = await GetAsync(identifier, cancellationToken).ConfigureAwait(false);

            if (entity == null)
            {
                entity = await FetchAsync(identifier, cancellationToken).ConfigureAwait(false);

                if (entity != null)
                {
                    entity.EntityState = EntityState.Added;
                    updateResult = UpdateResult.New;
                }
                else
                {
                    updateResult = UpdateResult.Failed;
                }
            }
            else if (checkForUpdate)
            {
                // When this second fetch returns null, the entity from GetAsync is kept and the
                // result stays NoUpdate rather than Failed.
                var tmpEntity = await FetchAsync(identifier, cancellationToken).ConfigureAwait(false);

                if (tmpEntity != null)
                {
                    tmpEntity.EntityState = EntityState.Modified;
                    entity = tmpEntity;
                    updateResult = UpdateResult.Updated;
                }
            }

            // Runs after every branch, so an entity whose state was never set is reported as
            // Unchanged, while Added and Modified set above are left alone.
            if (entity?.EntityState == EntityState.Unknown)
            {
                entity.EntityState = EntityState.Unchanged;
            }

            return new RepositoryCheckResult
            {
                Entity = entity,
                Identifier = identifier,
                UpdateResult = updateResult,
                EntityType = typeof(T)
            };
        }

        public virtual Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            throw new NotImplementedException();
        }

        public virtual Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(IBaseEntity resource)
        {
            if (resource is not T)
            {
                throw new ArgumentException("resource is not of correct type", nameof(resource));
            }

            // The cast to object makes the call bind to the identifier overload whatever type
            // GetIdentifier returns, so a subclass that overrides that overload decides the
            // result.
            return GetParentsTypeWithIdentifierAsync((object)resource.GetIdentifier());
        }

        public virtual Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier,
            ICollection<Type> lookingForTypes)
        {
            // lookingForTypes is ignored here; the base answer is the full parent list for the
            // identifier.
            return GetParentsTypeWithIdentifierAsync(identifier);
        }
    }
}
