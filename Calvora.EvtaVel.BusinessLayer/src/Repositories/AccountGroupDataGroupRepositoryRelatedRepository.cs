/*
 * Six related-repository classes each supply the database rows linked to one account group by
 * overriding _GetDatabaseEntitiesAsync on the shared generic base. The generic arguments name the
 * parent type, the returned list and item types, and the entity type loaded. Two classes read data
 * groups by GroupAccountId, two read direct child group accounts by ParentGroup, one reads sites
 * and one reads special permission rows. Every query casts the identifier to long and materializes
 * the rows with ToListAsync before returning. Each constructor passes the context, authorization
 * service, mapper and the optional notifier and logger straight to the base.
 */
using AutoMapper;
using AutoMapper.Configuration;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Loads the data groups whose GroupAccountId equals the account group id; unlike the site and
    /// child group queries below, rows flagged Deleted are not filtered out.
    /// </summary>
    public class AccountGroupDataGroupRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<Calvora.Common.DataGroup>, Calvora.Common.DataGroup, Calvora.DAL.Entities.DataGroup>
    {
        public AccountGroupDataGroupRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// The identifier is unboxed with a (long) cast, so it must be a boxed long: a boxed int
        /// such as 5 throws InvalidCastException before any query runs, and null throws
        /// NullReferenceException.
        /// </summary>
        protected override async Task<IEnumerable<DAL.Entities.DataGroup>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.Datagroups.Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Uses the same filter as the data group repository above, but its items are
    /// DataGroupWithChildren, so the same entity rows feed a different result type.
    /// </summary>
    public class AccountGroupDataGroupWitchChildrenRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<DataGroupWithChildren>, DataGroupWithChildren, Calvora.DAL.Entities.DataGroup>
    {
        public AccountGroupDataGroupWitchChildrenRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.DataGroup>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.Datagroups.Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns direct children only: rows whose ParentGroup matches the id and that are not
    /// Deleted, so grandchildren are not fetched here.
    /// </summary>
    public class AccountGroupChildrenRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<Calvora.Common.AccountGroup>, Calvora.Common.AccountGroup, Calvora.DAL.Entities.GroupAccount>
    {
        public AccountGroupChildrenRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.GroupAccount>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.GroupAccounts.Where(f => f.ParentGroup == (long)identifier && !f.Deleted).ToListAsync().ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Returns the account group's sites as Products.Site items, skipping sites flagged Deleted.
    /// </summary>
    public class AccountGroupSitesRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<Calvora.EvtaVel.Products.Site>, Calvora.EvtaVel.Products.Site, Calvora.DAL.Entities.Site>
    {
        public AccountGroupSitesRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.Site>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.Sites.Where(f => f.GroupAccountId == (long)identifier && !f.Deleted).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Runs the same child query as AccountGroupChildrenRepositoryRelatedRepository and differs
    /// only in its AccountGroupWithChildren item type.
    /// </summary>
    public class AccountGroupAccountGroupWitchChildrenRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<AccountGroupWithChildren>, AccountGroupWithChildren, Calvora.DAL.Entities.GroupAccount>
    {
        public AccountGroupAccountGroupWitchChildrenRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.GroupAccount>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.GroupAccounts.Where(f => f.ParentGroup == (long)identifier && !f.Deleted).ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads special permission rows keyed by GroupAccountId, with no Deleted filter.
    /// </summary>
    public class AccountGroupAccountGroupObjectSpecialPermissionsRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<Calvora.Common.AccountGroupObjectSpecialPermission>, Calvora.Common.AccountGroupObjectSpecialPermission, Calvora.DAL.Entities.GroupObjectSpecialPermission>
    {
        public AccountGroupAccountGroupObjectSpecialPermissionsRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<GroupObjectSpecialPermission>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.GroupObjectSpecialPermissions.Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
