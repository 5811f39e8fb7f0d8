/*
 * Reads transport message collections and the records linked to them through Entity Framework
 * Core. The collection repository builds one eager-loading query and exposes it as a static
 * method, so the related repositories below can filter the same query; it also reports which
 * parent objects a collection belongs to. Each related repository loads the child entities of one
 * parent by matching a foreign key against the identifier it is given. It reuses the static query
 * of the child's own repository, so children come back with the same includes as when that
 * repository loads them directly.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.DAL.Entities;
using Calvora.Common.DataHandler;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Repository for transport message collections. The base class receives both the
    /// Data.Transport model type and the DAL entity type, and this subclass supplies the query, the
    /// parent lookup and the permission object type.
    /// </summary>
    public class TransportMessageCollectionRepository : BaseJalbeNorRepository<EvtaVel.Data.Transport.TransportMessageCollection, DAL.Entities.TransportMessageCollection>
    {
        /// <summary>
        /// Tells the base class which ObjectPermissionsObjectType value objects of this repository
        /// carry.
        /// </summary>
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.TRANSPORT_MESSAGE_COLLECTION;
        public TransportMessageCollectionRepository(IxraNix context, 
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Delegates to the static overload, so this repository and the two related repositories
        /// that call it directly load identical navigation collections.
        /// </summary>
        protected override IQueryable<DAL.Entities.TransportMessageCollection> GetQuery()
        {
            return GetQuery(this._context);
        }

        /// <summary>
        /// Eagerly loads five collections of each row: languages, data providers, display group
        /// collections, library parents and preview templates. The result is still an unexecuted
        /// query, so callers can add Where clauses that are translated to SQL before it runs.
        /// </summary>
        public static IQueryable<DAL.Entities.TransportMessageCollection> GetQuery(IxraNix context)
        {
            return context.TransportMessageCollections
                .Include(p => p.TransportMessageCollectionLanguages)
                .Include(p => p.TransportMessageCollectionDataProviders)
                .Include(p => p.TransportMessageCollectionDisplayGroupCollections)
                .Include(p => p.TransportMessageCollectionLibrariesParents)
                .Include(p => p.TransportMessageCollectionPreviewTemplates);
        }

        /// <summary>
        /// Collects parents in a fixed order: data providers first, then the account group, then
        /// the data group. The identifier must hold a boxed long, because unboxing it to long fails
        /// for any other boxed type, including a boxed int.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            List<TypeWithIdentifier> parents = new List<TypeWithIdentifier>();

            // Data providers come from a link table, so a collection can have zero, one or many of
            // them. The query is deferred and only runs inside the base helper.
            IQueryable<long> dataProviderIds = this._context.TransportMessageCollectionDataProviders
                .Where(p => p.TransportMessageCollectionId == (long)identifier)
                .Select(p => p.DataProviderId);
            // The helper appends to the shared parents list. The flag is false for this
            // many-valued link and true for the two single foreign keys below.
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.DataProviderConfiguration>(dataProviderIds, parents, false).ConfigureAwait(false);

            // AccountGroupId is nullable, so rows without one are filtered out before .Value is
            // read; a collection with no account group yields no id here.
            IQueryable<long> accountGroupIds = this._context.TransportMessageCollections
                .Where(p => p.Id == (long)identifier && p.AccountGroupId != null)
                .Select(p => p.AccountGroupId.Value);
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(accountGroupIds, parents, true).ConfigureAwait(false);

            // Same pattern as the account group: only a non-null DataGroupId is selected.
            IQueryable<long> dataGroupIds = this._context.TransportMessageCollections
                .Where(p => p.Id == (long)identifier && p.DataGroupId != null)
                .Select(p => p.DataGroupId.Value);
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.DataGroup>(dataGroupIds, parents, true).ConfigureAwait(false);
            return parents;
        }
    }

    /// <summary>
    /// Loads the message items that belong to one transport message collection, given that
    /// collection's identifier.
    /// </summary>
    public class TransportMessageCollectionMessagesRelatedRepository : BaseJalbeNorRelatedRepository<EvtaVel.Data.Transport.TransportMessageCollection, List<EvtaVel.Data.Transport.TransportMessageItem>, EvtaVel.Data.Transport.TransportMessageItem, DAL.Entities.TransportMessageItem>
    {
        public TransportMessageCollectionMessagesRelatedRepository(IxraNix context,
             IAuthorizationService authorizationService,
             IMapper mapper,
             IUpdateNotifierService updateNotifierService = null,
             ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected async override Task<IEnumerable<DAL.Entities.TransportMessageItem>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Reuses TransportMessageRepository's split query, so items arrive with their
            // contents, dates and targets. An identifier that no item references yields an empty
            // list.
            return await TransportMessageRepository.GetQuery(this._context).Where(f => f.TransportMessageCollectionId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads the display groups that belong to one display group collection.
    /// </summary>
    public class TransportMessageDisplayGroupsCollectionGroupsRelatedRepository : BaseJalbeNorRelatedRepository<EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection, List<EvtaVel.Data.Transport.TransportMessageDisplayGroup>, EvtaVel.Data.Transport.TransportMessageDisplayGroup, DAL.Entities.TransportMessageDisplayGroup>
    {
        public TransportMessageDisplayGroupsCollectionGroupsRelatedRepository(IxraNix context,
             IAuthorizationService authorizationService,
             IMapper mapper,
             IUpdateNotifierService updateNotifierService = null,
             ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected async override Task<IEnumerable<DAL.Entities.TransportMessageDisplayGroup>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Uses TransportMessageDisplayGroupRepository's query, so each group arrives with its
            // targets already loaded.
            return await TransportMessageDisplayGroupRepository.GetQuery(this._context).Where(f => f.TransportMessageDisplayGroupCollectionId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads the display group collections assigned to a data group. That repository's query has no
    /// includes, so only the collection rows themselves are loaded.
    /// </summary>
    public class DataGroupTransportMessageDisplayGroupsRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.DataGroup, List<EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection>, EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection, DAL.Entities.TransportMessageDisplayGroupCollection>
    {
        public DataGroupTransportMessageDisplayGroupsRelatedRepository(IxraNix context,
             IAuthorizationService authorizationService,
             IMapper mapper,
             IUpdateNotifierService updateNotifierService = null,
             ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected async override Task<IEnumerable<DAL.Entities.TransportMessageDisplayGroupCollection>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await TransportMessageDisplayGroupCollectionRepository.GetQuery(this._context).Where(f => f.DataGroupId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads every transport message collection assigned to one account group.
    /// </summary>
    public class AccountGroupTransportMessageCollectionsRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<EvtaVel.Data.Transport.TransportMessageCollection>, EvtaVel.Data.Transport.TransportMessageCollection, DAL.Entities.TransportMessageCollection>
    {
        public AccountGroupTransportMessageCollectionsRelatedRepository(IxraNix context,
             IAuthorizationService authorizationService,
             IMapper mapper,
             IUpdateNotifierService updateNotifierService = null,
             ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected async override Task<IEnumerable<DAL.Entities.TransportMessageCollection>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The comparison runs against a nullable column, so collections without an account
            // group never match. Results carry the five includes of the collection query.
            return await TransportMessageCollectionRepository.GetQuery(this._context).Where(c => c.AccountGroupId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Works like the account group variant, except that it matches on DataGroupId.
    /// </summary>
    public class DataGroupTransportMessageCollectionsRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.DataGroup, List<EvtaVel.Data.Transport.TransportMessageCollection>, EvtaVel.Data.Transport.TransportMessageCollection, DAL.Entities.TransportMessageCollection>
    {
        public DataGroupTransportMessageCollectionsRelatedRepository(IxraNix context,
             IAuthorizationService authorizationService,
             IMapper mapper,
             IUpdateNotifierService updateNotifierService = null,
             ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected async override Task<IEnumerable<DAL.Entities.TransportMessageCollection>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await TransportMessageCollectionRepository.GetQuery(this._context).Where(c => c.DataGroupId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
