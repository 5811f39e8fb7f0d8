/*
 * When an entity is deleted, removes the group and user special permission rows that point at it.
 * A subclass chooses which permission rows apply by overriding ObjectShareType, and when that
 * value is NONE nothing is removed.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public abstract class BaseJalbeNorRepository<CommonType, DbType> : BaseDataRepository<IxraNix, CommonType, DbType>
        where CommonType : IBaseEntity
        where DbType : class, IBaseEntity
    {
        protected IAuthorizationService _authorizationService;
        protected IxraNix _context;

        /// <summary>
        /// The property is getter-only and virtual; unless a subclass overrides it, it returns the
        /// enum's default value.
        /// </summary>
        protected virtual ObjectPermissionsObjectType ObjectShareType { get; }

        public BaseJalbeNorRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, repositoryProvider, mapper, updateNotifierService, logger)
        {
            _context = context;
            _authorizationService = authorizationService;
        }

        protected override async Task _DeleteRelatedAsync(DbType dbEntity)
        {
            if (ObjectShareType != ObjectPermissionsObjectType.NONE)
            {
                // The enum is converted to byte so it can be compared with the stored ObjectType
                // in both permission queries.
                var objectType = (byte)ObjectShareType;
                var id = dbEntity.GetNumericIdentifier();
                // Entities without a numeric identifier cannot match any ObjectId, so the cleanup
                // is skipped for them.
                if (id != null)
                {
                    var groupSpecialPermissions = await _context.GroupObjectSpecialPermissions.Where(x => x.ObjectType == objectType && x.ObjectId == (long)id).ToListAsync();
                    // RemoveRange only marks the rows as deleted in the context; they leave the
                    // database when the context's changes are saved, and this method does not
                    // save.
                    _context.GroupObjectSpecialPermissions.RemoveRange(groupSpecialPermissions);
                    var userSpecialPermissions = await _context.UserObjectSpecialPermissions.Where(x => x.ObjectType == objectType && x.ObjectId == (long)id).ToListAsync();
                    _context.UserObjectSpecialPermissions.RemoveRange(userSpecialPermissions);
                }
            }
        }
    }
}
