/*
 * Wraps entity loading for one entity type behind a per-instance memory cache. Subclasses supply
 * two separate loading routes: fetch, whose API errors are turned into repository exceptions, and
 * get, whose errors pass through unchanged. Each route marks a shared CachedEntity as tried, so a
 * miss (null) is remembered and that identifier is not requested again on that route. Save and
 * delete go through wrappers that log the call and return a Failed result instead of throwing.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public abstract class BaseIClientRepository<T> : BaseRepository<T> where T : IBaseEntity
    {
        /// <summary>
        /// Optional; every use goes through ?. so a null logger simply turns logging off.
        /// </summary>
        protected ICalvoraLogger _logger;

        public BaseIClientRepository(ICalvoraLogger logger = null)
        {
            this._logger = logger;
        }

        protected abstract Task<SaveResult> _PersistAsync(IBaseEntity result, IEnumerable<IBaseEntity> resourcesToDelete = null);

        protected abstract Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken);

        protected abstract Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// One entry per identifier, shared by both routes: Entity holds whatever the latest route
        /// stored, including null, and the two flags record which routes have already run.
        /// </summary>
        protected class CachedEntity
        {
            public IBaseEntity Entity { get; set; }

            public bool TriedGet { get; set; }
            public bool TriedFetch { get; set; }
        }

        protected enum GetMethod
        {
            Get,
            Fetch
        }

        /// <summary>
        /// Keys use object equality, so a boxed long 5 and a boxed int 5 are different keys and are
        /// cached separately.
        /// </summary>
        protected Dictionary<object, CachedEntity> _memoryCache = new Dictionary<object, CachedEntity>();

        public override async Task<IBaseEntity> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            CachedEntity cachedEntity;
            // Only the dictionary lookup is locked. The remote call below runs outside the lock,
            // so concurrent callers for the same identifier can each load it, and the last one to
            // finish writes the entry.
            lock (_memoryCache)
                _memoryCache.TryGetValue(identifier, out cachedEntity);
            // An entity cached by GetAsync alone does not count here: with TriedGet true and
            // TriedFetch false the code still calls _FetchAsync and overwrites the entry.
            if (cachedEntity != null && cachedEntity.Entity != null && cachedEntity.TriedFetch)
                return cachedEntity.Entity;
            // Already fetched, entity is null
            if (cachedEntity != null && cachedEntity.TriedFetch)
                return null;
            try
            {
                // Only long identifiers are logged, because the value is cast to long for the log
                // call; an int or string identifier is fetched without a log entry.
                if (identifier is long)
                    _logger?.LogCode(LogCode.Iclient_FetchEntity, typeof(T), (long)identifier);
                var result = await this._FetchAsync(identifier, cancellationToken).ConfigureAwait(false);
                _AddToCache(identifier, result, GetMethod.Fetch);
                return result;
            }
            catch (CalvoraApiException apiException)
            {
                // Failures are not cached, so the next call tries again. A 403 is logged and
                // wrapped with the flag false, a 410 becomes a DeletedEntityException, and any
                // other status is wrapped with the flag true.
                switch (apiException.StatusCode)
                {
                    case 403:
                        if (identifier is long)
                            _logger?.LogCode(LogCode.Api_Unauthorized_Exception, typeof(T), (long)identifier, apiException);
                        throw new RepositoryException("Not authorized to retrieve the request resource", apiException, false);
                    case 410:
                        throw new EvtaVel.BusinessLayer.DeletedEntityException("Entity is deleted", apiException);
                    default:
                        throw new RepositoryException("Failed to retrieve the request resource", apiException, true);
                }
            }
        }

        public override async Task<IBaseEntity> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            // Try getting from cache
            CachedEntity cachedEntity;
            lock (_memoryCache)
                _memoryCache.TryGetValue(identifier, out cachedEntity);
            // Unlike FetchAsync, this accepts any non-null cached entity, whichever route loaded
            // it; a null left by a fetch does not stop this get attempt.
            if (cachedEntity != null && cachedEntity.Entity != null)
                return cachedEntity.Entity;
            // Already tried, entity is null
            if (cachedEntity != null && cachedEntity.TriedGet)
                return null;
            // Not in cache, get the entity
            var entity = await _GetAsync(identifier, cancellationToken).ConfigureAwait(false);
            _AddToCache(identifier, entity, GetMethod.Get);
            return entity;
        }

        /// <summary>
        /// Creates the entry on first use, then stores the entity even when it is null, so a later
        /// miss replaces an earlier hit from the other route. Only the flag of the route that ran
        /// is set.
        /// </summary>
        protected void _AddToCache(object identifier, IBaseEntity entity, GetMethod method)
        {
            lock (_memoryCache)
            {
                if (!_memoryCache.TryGetValue(identifier, out var cachedEntity))
                {
                    cachedEntity = new CachedEntity();
                    _memoryCache.Add(identifier, cachedEntity);
                }
                cachedEntity.Entity = entity;
                switch (method)
                {
                    case GetMethod.Get:
                        cachedEntity.TriedGet = true;
                        break;
                    case GetMethod.Fetch:
                        cachedEntity.TriedFetch = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Logs, then delegates to _PersistAsync. Any exception from the save is logged and
        /// returned as Failed with Identifier 0, so callers must check Result rather than catch.
        /// saveChanges is not passed on.
        /// </summary>
        public override async Task<SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null, bool saveChanges = true)
        {
            try
            {
                _logger?.LogCode(LogCode.Iclient_SaveEntity, typeof(T), (long)resource.GetIdentifier());
                return await _PersistAsync(resource, resourcesToDelete).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                _logger?.LogCode(LogCode.Iclient_SaveEntityError, typeof(T), (long)resource.GetIdentifier(), exception);
                return new SaveResult { Identifier = 0, Result = SaveResultTypes.Failed };
            }
        }

        public override async Task<DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            try
            {
                _logger?.LogCode(LogCode.Iclient_SaveEntity, typeof(T), (long)resource.GetIdentifier());
                return await _DeleteAsync(resource).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                _logger?.LogCode(LogCode.Iclient_SaveEntityError, typeof(T), (long)resource.GetIdentifier(), exception);
                return new DeleteResult { Identifier = 0, Result = DeleteResultTypes.Failed };
            }
        }

        /// <summary>
        /// Default for repositories without delete support: DeleteAsync catches the exception
        /// thrown here and reports it as a Failed DeleteResult.
        /// </summary>
        protected virtual Task<DeleteResult> _DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            throw new NotImplementedException("Delete is not supported");
        }

        public override Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, System.Threading.CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }
    }
}
