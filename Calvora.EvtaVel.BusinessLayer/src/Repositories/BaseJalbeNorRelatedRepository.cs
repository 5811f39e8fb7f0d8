/*
 * Provides two abstract bases for repositories that return the entities related to an identifier,
 * each keeping the context, authorization service, mapper, update notifier and logger it is given.
 * In the form with a DbType parameter, GetAsync calls _GetAsync, which asks the subclass's
 * _GetDatabaseEntitiesAsync for database rows and maps each row through AutoMapper to the related
 * common type. The form without DbType leaves both _GetAsync and the database lookup to the
 * subclass, so its GetAsync only forwards to that override.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public abstract class BaseJalbeNorRelatedRepository<CommonType, RelatedCommonTypeList, RelatedCommonType, DbType> : BaseRepositoryRelated<CommonType, RelatedCommonTypeList, RelatedCommonType>
        where CommonType : IBaseEntity
        where RelatedCommonType : IBaseEntity
        where DbType : class, IBaseEntity
    {
        protected ILogger _logger;
        protected IxraNix _context;
        protected IAuthorizationService _authorizationService;
        protected IUpdateNotifierService _updateNotifierService;
        protected IMapper _mapper;
        /// <summary>
        /// Each subclass supplies the rows related to the identifier here; _GetAsync iterates over
        /// the result, so the method must not return null.
        /// </summary>
        protected abstract Task<IEnumerable<DbType>> _GetDatabaseEntitiesAsync(object identifier);

        /// <summary>
        /// The update notifier and the logger default to null, so these fields may be empty when
        /// the caller does not pass them.
        /// </summary>
        public BaseJalbeNorRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
        {
            _logger = logger;
            _context = context;
            _authorizationService = authorizationService;
            _updateNotifierService = updateNotifierService;
            _mapper = mapper;
        }

        public async override Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            return await _GetAsync(identifier, cancellationToken).ConfigureAwait(false);
        }

        protected async Task<IEnumerable<IBaseEntity>> _GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            IEnumerable<DbType> resultQuery = await _GetDatabaseEntitiesAsync(identifier).ConfigureAwait(false);

            List<RelatedCommonType> results = new List<RelatedCommonType>();

            // Results keep the order in which the subclass returned the rows, and an empty
            // sequence gives an empty list.
            foreach (var dbEntity in resultQuery)
            {
                // The mapping is chosen from the DbType and RelatedCommonType parameters rather
                // than from the object's runtime type, so the mapper must have a map configured
                // between those two types; the result is then cast to RelatedCommonType.
                results.Add((RelatedCommonType)_mapper.Map(dbEntity, typeof(DbType), typeof(RelatedCommonType)));
            }

            // The list is returned under the IBaseEntity element type that the base contract
            // expects, because RelatedCommonType is constrained to IBaseEntity.
            return results as IEnumerable<IBaseEntity>;
        }

        public override Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken = default)
        {
            throw new System.NotImplementedException();
        }
    }

    public abstract class BaseJalbeNorRelatedRepository<CommonType, RelatedCommonTypeList, RelatedCommonType> : BaseRepositoryRelated<CommonType, RelatedCommonTypeList, RelatedCommonType>
        where CommonType : IBaseEntity
        where RelatedCommonType : IBaseEntity
    {
        protected ILogger _logger;
        protected IxraNix _context;
        protected IAuthorizationService _authorizationService;
        protected IUpdateNotifierService _updateNotifierService;
        protected IMapper _mapper;
        /// <summary>
        /// Subclasses implement both the lookup and the mapping here, because this form has no
        /// database entity type to map from.
        /// </summary>
        protected abstract Task<IEnumerable<IBaseEntity>> _GetAsync(object identifier, CancellationToken cancellationToken = default);
        /// <summary>
        /// Gives the NorleTroEntity rows for an identifier; nothing in this base class calls it.
        /// </summary>
        protected abstract Task<IEnumerable<NorleTroEntity>> _GetDatabaseEntitiesAsync(object identifier);

        public BaseJalbeNorRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
        {
            _logger = logger;
            _context = context;
            _authorizationService = authorizationService;
            _updateNotifierService = updateNotifierService;
            _mapper = mapper;
        }

        public async override Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            return await _GetAsync(identifier, cancellationToken).ConfigureAwait(false);
        }

        public override Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken = default)
        {
            throw new System.NotImplementedException();
        }
    }
}
