/*
 * Maps database scenario rows to display-layer scenarios and reports each scenario's data group as
 * its parent. When a scenario is deleted, it first removes the player displays in that scenario
 * and the playlists placed on those displays.
 */
using Microsoft.EntityFrameworkCore;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Display;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.Common;
using Microsoft.Extensions.Logging;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class ScenarioRepository : BaseJalbeNorRepository<EvtaVel.Display.DisplayScenario, DAL.Entities.DisplayScenario>
    {
        public ScenarioRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var type = typeof(DataGroup);
            // Projects the scenario's DataGroupId into a single parent entry; an id that matches
            // no scenario gives an empty list.
            return await _context.DisplayScenarios.Where(c => c.Id == (long)identifier).Select(p => new TypeWithIdentifier { EntityType = type, Identifier = p.DataGroupId }).ToListAsync().ConfigureAwait(false);
        }

        protected override async Task _DeleteAsync(IBaseEntity resource, DAL.Entities.DisplayScenario dbEntity)
        {

            // Removals are staged on the context before the base delete runs. The display ids are
            // captured first because the playlist query matches zones by display id. With no
            // displays, the id list is empty and no playlist matches.
            var displaysOfScenarioToDelete = await _context.PlayerDisplay.Where(f => f.ScenarioId == dbEntity.Id).ToListAsync().ConfigureAwait(false);
            var displaysIdsToDelete = displaysOfScenarioToDelete.Select(d => d.Id).ToList();
            _context.RemoveRange(displaysOfScenarioToDelete);

            var playlistsToDelete = await _context.Playlists
                .Where(f => f.DisplayPlaylistsZones.Any(z => displaysIdsToDelete.Contains(z.DisplayId)))
                .ToListAsync()
                .ConfigureAwait(false);
            _context.RemoveRange(playlistsToDelete);

            await base._DeleteAsync(resource, dbEntity).ConfigureAwait(false);
        }
    }
}
