/*
 * Abstract base for real estate repositories that read one entity by identifier, either fetched
 * from the remote API or read through local services, with a per-instance memory cache. FetchAsync
 * and GetAsync look in _memoryCache first. On a miss they call the subclass's _FetchAsync or
 * _GetAsync and record the result with _AddToCache. PersistAsync logs, then delegates to
 * _PersistAsync, and turns any exception into a null result. Subclasses pass in only the clients
 * and services they use.
 */
using Calvora.Api.Client;
using Calvora.Api.Client.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public abstract class BaseRealEstateRepository<T> : BaseRepository<T> where T : IBaseEntity
    {
        protected IRealEstateClient _realEstateClient;
        protected IListingsClient _listingsClient;
        protected IMembersClient _membersClient;

        protected RealEstateServices? _realEstateServices;
        protected MembersServices? _membersServices;
        protected ListingsServices? _listingsServices;

        protected ICalvoraLogger? _logger;

        protected abstract Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null);
        protected abstract Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken);
        protected abstract Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken);

        /// <summary>
        /// Keyed by the identifier object as passed, so a boxed long 5 and the string "5" are
        /// separate entries. Every access takes a lock on the dictionary so that concurrent calls
        /// do not corrupt it.
        /// </summary>
        protected Dictionary<object, CachedEntity> _memoryCache = [];

        /// <summary>
        /// One cache slot holds the last entity stored and flags for the sources already asked, so
        /// an empty answer is remembered instead of requested again.
        /// </summary>
        protected class CachedEntity
        {
            public IBaseEntity? Entity { get; set; }
            public bool TriedGet { get; set; }
            public bool TriedFetch { get; set; }
        }

        public BaseRealEstateRepository(RealEstateServices? realEstateServices = null,
                                        IRealEstateClient? realEstateClient = null,
                                        ListingsServices? listingsServices = null,
                                        IListingsClient? listingsClient = null,
                                        MembersServices? membersServices = null,
                                        IMembersClient? membersClient = null,
                                        ICalvoraLogger? logger = null)
        {
            _realEstateClient = realEstateClient;
            _listingsClient = listingsClient;
            _membersClient = membersClient;

            _realEstateServices = realEstateServices;
            _listingsServices = listingsServices;
            _membersServices = membersServices;

            _logger = logger;
        }

        public override async Task<IBaseEntity?> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            CachedEntity? cacheEntity;
            lock (_memoryCache)
                _memoryCache.TryGetValue(identifier, out cacheEntity);
            // A fetch is answered from cache only after an earlier fetch; an entity stored by
            // GetAsync alone does not count. If an earlier fetch found nothing, null is returned
            // without calling the API again.
            if (cacheEntity is not null && cacheEntity.Entity is not null && cacheEntity.TriedFetch)
            {
                return cacheEntity.Entity;
            }
            else if (cacheEntity is not null && cacheEntity.TriedFetch)
            {
                return null;
            }

            try
            {
                if (identifier is long)
                {
                    _logger?.LogCode(LogCode.Iclient_FetchEntity, typeof(T), (long)identifier);
                }

                var resource = await _FetchAsync(identifier, cancellationToken);
                _AddToCache(identifier, resource, GetMethod.Fetch);

                return resource;
            }
            catch (CalvoraApiException ex)
            {
                // Only CalvoraApiException is caught. A 403 is logged as unauthorized and any
                // other status as unexpected, with the identifier logged as 0 unless it is a long.
                // Nothing is cached, so the next fetch calls the API again.
                if (ex.StatusCode == 403)
                {
                    _logger?.LogCode(LogCode.Api_Unauthorized_Exception, typeof(T), identifier as long? ?? 0, ex);
                }
                else
                {
                    _logger?.LogCode(LogCode.Api_Unexpected_Exception, typeof(T), identifier as long? ?? 0, ex);
                }
            }

            return null;
        }

        public override async Task<IBaseEntity?> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            CachedEntity? cacheEntity;
            lock (_memoryCache)
                _memoryCache.TryGetValue(identifier, out cacheEntity);
            // Any cached entity answers a get, including one stored by FetchAsync. Null is
            // returned without asking only when an earlier get came back empty.
            if (cacheEntity is not null && cacheEntity.Entity is not null)
            {
                return cacheEntity.Entity;
            }
            else if (cacheEntity is not null && cacheEntity.TriedGet)
            {
                return null;
            }

            // Errors from _GetAsync are not caught here and reach the caller, with nothing cached.
            var resource = await _GetAsync(identifier, cancellationToken);
            _AddToCache(identifier, resource, GetMethod.Get);

            return resource;
        }

        /// <summary>
        /// Creates the slot on first use, then overwrites Entity with the latest result, even when
        /// that result is null. For example, a get that found an entity followed by a fetch that
        /// returned null leaves Entity null with both flags set, so later calls of either kind
        /// return null.
        /// </summary>
        protected void _AddToCache(object identifier, IBaseEntity? entity, GetMethod method)
        {
            lock (_memoryCache)
            {
                if (!_memoryCache.TryGetValue(identifier, out var cacheEntity))
                {
                    cacheEntity = new CachedEntity();
                    _memoryCache.Add(identifier, cacheEntity);
                }

                cacheEntity.Entity = entity;

                switch (method)
                {
                    case GetMethod.Get:
                        cacheEntity.TriedGet = true;
                        break;
                    case GetMethod.Fetch:
                        cacheEntity.TriedFetch = true;
                        break;
                }
            }
        }

        protected enum GetMethod
        {
            Get,
            Fetch
        }

        /// <summary>
        /// Any exception is logged with the resource's identifier (0 when it is not a long) and
        /// returned as null instead of being thrown.
        /// </summary>
        public override async Task<SaveResult?> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity?>? resourcesToDelete = null, bool saveChanges = true)
        {
            try
            {
                _logger?.LogCode(LogCode.Iclient_SaveEntity, typeof(T), resource.GetIdentifier() as long? ?? 0);
                return await _PersistAsync(resource, resourcesToDelete);
            }
            catch (Exception ex)
            {
                _logger?.LogCode(LogCode.Iclient_SaveEntityError, typeof(T), resource.GetIdentifier() as long? ?? 0, ex);
            }

            return null;
        }

        public override Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }
    }
}
