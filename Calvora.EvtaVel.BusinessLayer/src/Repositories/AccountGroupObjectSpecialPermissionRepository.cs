/*
 * Repository for account group special permissions that keeps the shared base behaviour and
 * overrides only the parent lookup.
 */
using AutoMapper;
using AutoMapper.Configuration;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class AccountGroupObjectSpecialPermissionRepository : BaseJalbeNorRepository<Calvora.Common.AccountGroupObjectSpecialPermission, Calvora.DAL.Entities.GroupObjectSpecialPermission>
    {
        public AccountGroupObjectSpecialPermissionRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Reports no parents for any identifier: it returns an empty list in a completed task and
        /// never queries the database or casts the identifier.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return Task.FromResult<IList<TypeWithIdentifier>>(new List<TypeWithIdentifier>());
        }
    }

}
