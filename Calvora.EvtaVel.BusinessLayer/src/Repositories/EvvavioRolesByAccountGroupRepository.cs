/*
 * Lists the roles of one account group, mapped to EvvavioRole objects through the
 * related-repository base class. Rows are filtered on GroupAccountId and loaded with the same
 * includes as the single-role repository, so a role fetched either way carries the same linked
 * permissions and groups.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class EvvavioRolesByAccountGroupRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<EvvavioRole>, EvvavioRole, Role>
    {
        public EvvavioRolesByAccountGroupRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<Role>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier must be a boxed long, or the cast throws. Uses the same includes as
            // EvvavioRoleRepository.
            return await EvvavioRoleRepository.GetQuery(_context).Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
