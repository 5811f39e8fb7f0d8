/*
 * Repository for single parking entries whose only customisation is parent lookup: an entry's
 * parent is the Parking named by its ParkingId. The lookup is built as a query that has not yet
 * run and is passed to the base helper together with the list that is returned.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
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

public class ParkingEntryRepository : BaseJalbeNorRepository<EvtaVel.Data.Parkings.ParkingEntry, DbEntity>
{
    #region Constructors
    public ParkingEntryRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
    {
    }
    #endregion

    #region public

    public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var result = new List<TypeWithIdentifier>();
        // This query is deferred and selects only ParkingId; it runs inside the helper, not here.
        // An unknown entry Id produces no rows.
        var parkingSiteQuery = _context.ParkingEntries.Where(e => e.Id == Convert.ToInt64(identifier)).Select(e => e.ParkingId);

        // The type arguments give the key type, long to match ParkingId, and Parking as the parent
        // type.
        await _GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Parkings.Parking>(parkingSiteQuery, result, true).ConfigureAwait(false);
        return result;
    }

    #endregion

}
