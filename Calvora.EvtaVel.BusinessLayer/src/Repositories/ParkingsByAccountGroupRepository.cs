/*
 * Lists the parkings of one account group, so the related-repository base can map them to
 * data-layer Parking objects. Here the Parking alias names the data type, so the entity is written
 * as DAL.Entities.Parking.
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
using Parking = Calvora.EvtaVel.Data.Parkings.Parking;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class ParkingsByAccountGroupRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<Parking>,
        Parking, DAL.Entities.Parking>
    {
        public ParkingsByAccountGroupRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper,
            IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService,
            mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.Parking>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Built on ParkingRepository.GetQuery, so alert email rows load with each parking. The
            // identifier is converted with Convert.ToInt64, and no ordering is applied.
            return await ParkingRepository.GetQuery(_context).Where(f => f.GroupAccountId == Convert.ToInt64(identifier)).ToListAsync()
                .ConfigureAwait(false);
        }
    }
}
