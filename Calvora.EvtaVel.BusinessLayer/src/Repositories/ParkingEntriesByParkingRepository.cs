/*
 * Supplies the loader that BaseJalbeNorRelatedRepository uses to fetch a parking's entries, keyed
 * by the parking identifier and typed as a list of EvtaVel.Data.Parkings.ParkingEntry.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbEntity = Calvora.DAL.Entities.ParkingEntry;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ParkingEntriesByParkingRepository : BaseJalbeNorRelatedRepository<EvtaVel.Data.Parkings.Parking, List<EvtaVel.Data.Parkings.ParkingEntry>, EvtaVel.Data.Parkings.ParkingEntry, DbEntity>
{
    #region Constructors
    public ParkingEntriesByParkingRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) :
        base(context, authorizationService, mapper, updateNotifierService, logger)
    {
    }
    #endregion

    #region Protected

    /// <summary>
    /// Although the result is list-shaped, OrderByDescending on Id followed by Take(1) keeps only
    /// the entry with the highest Id. For example, if parking 12 has entries 3, 9 and 5, only entry
    /// 9 is returned. A parking with no entries yields an empty list.
    /// </summary>
    protected override async Task<IEnumerable<DbEntity>> _GetDatabaseEntitiesAsync(object identifier) => await _context.ParkingEntries.Where(h => h.ParkingId == Convert.ToInt64(identifier)).OrderByDescending(h => h.Id).Take(1).ToListAsync().ConfigureAwait(false);

    #endregion
}
