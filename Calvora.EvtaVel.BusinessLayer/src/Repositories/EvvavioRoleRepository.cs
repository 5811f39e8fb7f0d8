/*
 * Maps database Role rows to EvvavioRole objects and tags them with the ROLE permission object
 * type. Each role is loaded with its web permissions and group links, and roles report no parents.
 */
using Calvora.DAL.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class EvvavioRoleRepository : BaseJalbeNorRepository<EvvavioRole, Role>
	{
        protected override ObjectPermissionsObjectType ObjectShareType => ObjectPermissionsObjectType.ROLE;

		public EvvavioRoleRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
		{
		}

        protected override IQueryable<Role> GetQuery()
        {
            return GetQuery(_context);
        }
        /// <summary>
        /// Static so that EvvavioRolesByAccountGroupRepository can build role lists with the same
        /// includes. ThenInclude loads each WebPermission through its link row.
        /// </summary>
        public static IQueryable<Role> GetQuery(IxraNix context)
        {
            return context.Roles
                .Include(p => p.LinkRoleWebPermissions)
                .ThenInclude(p => p.WebPermission)
                .Include(p => p.LinkRoleGroups);
        }
        /// <summary>
        /// Returns an empty list without querying the database, whatever the identifier, so a role
        /// is treated as having no parent entities.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            IList<TypeWithIdentifier> parents = new List<TypeWithIdentifier>();
            return Task.FromResult(parents);
        }
    }
}
