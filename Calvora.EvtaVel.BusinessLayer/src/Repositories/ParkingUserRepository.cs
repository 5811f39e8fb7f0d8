/*
 * Stores parking users together with their ParkingUserParkings links and gives each user one
 * parent: its account group. ParkingUsersByAccountGroupRepository reuses the static GetQuery, so
 * users load with the same links there.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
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
using ParkingUser = Calvora.EvtaVel.Data.Parkings.ParkingUser;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class ParkingUserRepository: BaseJalbeNorRepository<ParkingUser, DAL.Entities.ParkingUser>
    {
        public ParkingUserRepository(IxraNix context, IAuthorizationService authorizationService
            ,IRepositoryProvider repositoryProvider, IMapper mapper,  IUpdateNotifierService updateNotifierService = null,  ILogger logger = null) : base(context, authorizationService
            ,repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        protected override IQueryable<DAL.Entities.ParkingUser> GetQuery()
        {
            // Routes the base's queries through the static form, so users always come with their
            // parking links.
            return GetQuery(_context);
        }

        public static IQueryable<DAL.Entities.ParkingUser> GetQuery(IxraNix context)
        {
            return context.ParkingUsers.Include(p => p.ParkingUserParkings)
                ;
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();
            // GroupAccountId is selected directly as a long with no null filter, unlike the
            // parking lookup. Convert.ToInt64 lets the identifier be any convertible value, not
            // only a boxed long.
            await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(_context.ParkingUsers.Where(e => e.Id == Convert.ToInt64(identifier)).Select(e => e.GroupAccountId), parents, true)
                .ConfigureAwait(false);
            return parents;
        }
    }
}
