/*
 * Stores parkings together with their alert email rows and names the parents a parking belongs to:
 * its account group when one is set, and every clip linked to it through a parking clip.
 * ParkingsByAccountGroupRepository reuses the static GetQuery, so parkings load with the same
 * related rows there.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Playlist.Clips;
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
    public class ParkingRepository: BaseJalbeNorRepository<Parking, DAL.Entities.Parking>
    {
        public ParkingRepository(IxraNix context, IAuthorizationService authorizationService
            ,IRepositoryProvider repositoryProvider, IMapper mapper,  IUpdateNotifierService updateNotifierService = null,  ILogger logger = null) : base(context, authorizationService
            ,repositoryProvider, mapper, updateNotifierService, logger)
        {
        }


        protected override IQueryable<DAL.Entities.Parking> GetQuery()
        {
            // Routes the base's queries through the static form, so each parking carries its
            // ParkingAlertEmails.
            return GetQuery(_context);
        }

        public static IQueryable<DAL.Entities.Parking> GetQuery(IxraNix context)
        {
            return context.Parkings.Include(p => p.ParkingAlertEmails)
                ;
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();
            // The identifier goes through Convert.ToInt64 rather than an unboxing cast, so it need
            // not be a boxed long. The group is added only when GroupAccountId is not null.
            await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(_context.Parkings.Where(e => e.Id == Convert.ToInt64(identifier) && e.GroupAccountId != null).Select(e => e.GroupAccountId.Value), parents, true)
                .ConfigureAwait(false);

            // Clip parents are found through the ParkingClipParkings join rows, using each
            // ParkingClip's playlist element id. Unlike the group lookup, no true flag is passed.
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(_context.ParkingClipParkings.Where(e => e.ParkingId == Convert.ToInt64(identifier))
                    .Select(e => e.ParkingClip.PlaylistElementId), parents)
                .ConfigureAwait(false);

            return parents;
        }
    }
}
