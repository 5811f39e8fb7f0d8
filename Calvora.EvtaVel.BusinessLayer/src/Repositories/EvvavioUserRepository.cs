/*
 * Maps user records and their per-object special permissions between stored rows and business
 * models, through repository subclasses that mostly choose which rows to load. The user repository
 * builds one eager-loading query, and the account-group related repository reuses it, so users
 * listed by group carry the same roles, permissions and pages as users loaded directly. Special
 * permissions are listed per user id, and neither users nor permission rows report parent
 * entities.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories {
    /// <summary>
    /// The EvvavioUser model is stored as Iuser rows; only the query and the parent lookup are
    /// overridden here.
    /// </summary>
    public class EvvavioUserRepository : BaseJalbeNorRepository<EvvavioUser, Iuser> {
        public EvvavioUserRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , Microsoft.Extensions.Logging.ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) {
        }

        protected override IQueryable<Iuser> GetQuery() {
            return GetQuery(_context);
        }

        /// <summary>
        /// This is static so related repositories can apply the same include graph to their own
        /// context; role permissions are reached four levels deep, through role, link and
        /// WebPermission.
        /// </summary>
        public static IQueryable<Iuser> GetQuery(IxraNix context) {
            // AsSplitQuery loads each included collection in its own SQL query, so the collections
            // do not multiply in a single join: a user with 3 roles and 4 landing pages yields 7
            // child rows, not 12 combined rows.
            return context.Iusers
                .Include(p => p.LinkIUserGroupAccounts).ThenInclude(p => p.GroupAccount)
                .Include(p => p.LinkIuserRoles).ThenInclude(p => p.Role).ThenInclude(p => p.LinkRoleWebPermissions).ThenInclude(p => p.WebPermission)
                .Include(p => p.LinkIuserWebPermissions).ThenInclude(p => p.WebPermission)
                .Include(p => p.PlayerAlertUserPreferences)
                .Include(p => p.LandingPages).ThenInclude(p => p.LandingPageParameters)
                .Include(p => p.LinkPartnerUserPlayers)
                .AsSplitQuery();
        }

        /// <summary>
        /// Users have no parent entities, so an empty list is returned as an already completed
        /// task.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier) {
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
        }
    }
    public class EvvavioUsersByAccountGroupRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<EvvavioUser>, EvvavioUser, Iuser> {
        public EvvavioUsersByAccountGroupRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , Microsoft.Extensions.Logging.ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// Loads every user whose GroupAccountId equals the identifier, which must hold a long,
        /// with the full include graph from GetQuery.
        /// </summary>
        protected override async Task<IEnumerable<Iuser>> _GetDatabaseEntitiesAsync(object identifier) {
            return await EvvavioUserRepository.GetQuery(_context).Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
    public class EvvavioUserEvvavioUserObjectSpecialPermissionsRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<EvvavioUser, List<EvvavioUserObjectSpecialPermission>, EvvavioUserObjectSpecialPermission, UserObjectSpecialPermission> {
        public EvvavioUserEvvavioUserObjectSpecialPermissionsRepositoryRelatedRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , Microsoft.Extensions.Logging.ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// This is a plain filter on IuserId with no includes; the identifier must hold the user's
        /// id as a long.
        /// </summary>
        protected override async Task<IEnumerable<UserObjectSpecialPermission>> _GetDatabaseEntitiesAsync(object identifier) {
            return await _context.UserObjectSpecialPermissions.Where(f => f.IuserId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
    public class EvvavioUserObjectSpecialPermissionRepository : BaseJalbeNorRepository<EvvavioUserObjectSpecialPermission, UserObjectSpecialPermission> {
        public EvvavioUserObjectSpecialPermissionRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , Microsoft.Extensions.Logging.ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// Permission rows report no parents here, even though the related repository lists them
        /// per user.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier) {
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
        }
    }
}
