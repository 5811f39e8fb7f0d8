/*
 * Loads real estate component entities with their linked data filters, finds and caches the
 * component that belongs to the current player, and reports each component's display template as
 * its parent. The session lookup runs at most once per repository instance; later calls return the
 * cached result, even when that result is null.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.RealEstate.EvtaVel;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories
{
    public class RealEstateComponentRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Components.RealEstateComponent, DAL.Entities.RealEstateComponent>
    {
        private PlayerInfo _playerInfo;
        public RealEstateComponentRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider,
            IMapper mapper, PlayerInfo playerInfo = null, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) 
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
            _playerInfo = playerInfo;
        }

        /// <summary>
        /// Returns null unless the identifier is a positive int, a positive long or a non-empty
        /// string. Strings are parsed with Convert.ToInt64, so "42" loads Id 42. The link rows and
        /// their ImmoDataFilter are loaded eagerly with the entity.
        /// </summary>
        protected override async Task<RealEstateComponent> _GetDatabaseEntityAsync(object identifier)
        {
            RealEstateComponent dbEntity = null;

            // && binds tighter than ||, so each type test pairs only with its own range test: int
            // 0 gives null, and long 7 runs the query.
            if (identifier is int && (int) identifier > 0 || identifier is long && (long) identifier > 0 || identifier is string && !string.IsNullOrEmpty((string) identifier))
            {
                var id = Convert.ToInt64(identifier);
                dbEntity = await _context.RealEstateComponents
                    .Where(c => c.Id == id)
                    .Include(c => c.LinkRealEstateComponentImmoDataFilters)
                    .ThenInclude(c => c.ImmoDataFilter)
                    .FirstOrDefaultAsync();
            }

            return dbEntity;
        }

        public override async Task<IBaseEntity> GetFromSessionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!SessionChecked)
            {
                // Takes the first component whose display template's display has the player's
                // PlayerId. If there is none, FirstOrDefaultAsync yields 0.
                var id = await _context.RealEstateComponents
                    .Where(c => c.DisplayTemplate.Display.PlayerId == _playerInfo.PlayerId)
                    .Select(c => c.Id)
                    .FirstOrDefaultAsync();

                if (id > 0)
                {
                    var result = await GetAsync(id, cancellationToken);
                    SessionData = result as Calvora.EvtaVel.Components.RealEstateComponent;
                }

                // This is set even when no component was found, so a miss is not queried again on
                // this instance.
                SessionChecked = true;
            }

            return SessionData;
        }

        private Calvora.EvtaVel.Components.RealEstateComponent SessionData { get; set; }
        private bool SessionChecked { get; set; }

        /// <summary>
        /// The identifier must be a boxed long, because unboxing a boxed int with (long) throws
        /// InvalidCastException. The list is empty when no component has that Id.
        /// </summary>
        public override async Task<System.Collections.Generic.IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parentType = typeof (Calvora.EvtaVel.Display.DisplayTemplateLink);

            var parents = await _context.RealEstateComponents
                .Where(c => c.Id == (long) identifier)
                .Select(p => new TypeWithIdentifier { EntityType = parentType, Identifier = p.DisplayTemplateId })
                .ToListAsync();

            return parents;
        }
    }
}
