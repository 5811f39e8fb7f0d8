/*
 * Lists the parking users of one account group, so the related-repository base can map each DAL
 * ParkingUser to the data-layer ParkingUser. Here the alias ParkingUser names the DAL entity, so
 * the data type is written out in full.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Parkings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ParkingUser = Calvora.DAL.Entities.ParkingUser;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class ParkingUsersByAccountGroupRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<EvtaVel.Data.Parkings.ParkingUser>,
        EvtaVel.Data.Parkings.ParkingUser, ParkingUser>
    {
        public ParkingUsersByAccountGroupRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper,
            IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService,
            mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<ParkingUser>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Reuses ParkingUserRepository.GetQuery, so each user carries its ParkingUserParkings.
            // Convert.ToInt64 means the identifier need not be a boxed long, and no ordering is
            // applied.
            return await ParkingUserRepository.GetQuery(_context).Where(f => f.GroupAccountId == Convert.ToInt64(identifier)).ToListAsync()
                .ConfigureAwait(false);
        }
    }
}
