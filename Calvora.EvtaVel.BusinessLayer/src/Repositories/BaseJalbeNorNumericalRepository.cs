/*
 * Loads the database entities for a batch of identifiers when the entity type has a numeric Id, by
 * filtering the base repository's query on those ids and returning the matching rows as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public abstract class BaseJalbeNorNumericalRepository<CommonType, DbType> : BaseJalbeNorRepository<CommonType, DbType>
        where CommonType : IBaseEntity
        where DbType : class, IBaseEntity, INumericalId
    {
        public BaseJalbeNorNumericalRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DbType>> _GetDatabaseEntitiesAsync(IEnumerable<object> identifiers)
        {
            IEnumerable<DbType> knownEntities = null;
            if (identifiers != null && identifiers.Count() > 0)
            {
                // Each identifier is unboxed to long, so it must be a boxed long; zero and
                // negative values are dropped and duplicates removed, e.g. {5, 5, 0, 7} becomes
                // [5, 7].
                var ids = identifiers.Where(i => (long)i > 0).Select(i => (long)i).Distinct().ToList();

                // Contains over the id list lets EF Core run a single IN query instead of one
                // query per id.
                var query = GetQuery().Where(e => ids.Contains(e.Id));
                knownEntities = await query.ToListAsync().ConfigureAwait(false);
            }
            // A null or empty identifier list leaves knownEntities null, so callers get an empty
            // list instead.
            if (knownEntities == null)
            {
                knownEntities = new List<DbType>();
            }

            return knownEntities;
        }
    }
}
