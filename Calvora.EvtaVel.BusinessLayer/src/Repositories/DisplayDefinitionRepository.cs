/*
 * Reads and soft-deletes player displays, stored as PlayerDisplay rows and exposed as
 * DisplayDefinition. Every read goes through one query that eager-loads the preview links and
 * three config records. Single and batch lookups both drop rows flagged Deleted. Parent lookup
 * reports the display's player and, separately, its scenario.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Preview = Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.Products.Player;
using DisplayScenario = Calvora.EvtaVel.Display.DisplayScenario;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayDefinitionRepository : BaseJalbeNorRepository<DisplayDefinition, PlayerDisplay>
    {
        public DisplayDefinitionRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper
            , IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        protected override async Task<PlayerDisplay> _GetDatabaseEntityAsync(object identifier)
        {
            long displayId = (long)identifier;
            // The id is unboxed outside the expression, so a non-long identifier throws here
            // before any query runs.
            return await this.GetQuery().FirstOrDefaultAsync(d => d.Id == displayId && d.Deleted == false).ConfigureAwait(false);
        }

        protected override async Task<IEnumerable<PlayerDisplay>> _GetDatabaseEntitiesAsync(IEnumerable<object> identifiers)
        {
            var ids = identifiers.Select(i => (long)i);
            // Contains becomes an SQL IN list. Ids with no live display are simply absent, so the
            // result can be shorter than the input.
            return await this.GetQuery().Where(d => ids.Contains(d.Id) && d.Deleted == false).ToListAsync().ConfigureAwait(false);
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var results = new List<TypeWithIdentifier>();

            // The player is reported as a parent only when the display has one and the player, its
            // site and the site's group account are all undeleted.
            var queryPlayerId = this._context.PlayerDisplay.Where(c=>c.Id==(long)identifier && c.PlayerId.HasValue && c.Player.Deleted==false && c.Player.Site.Deleted==false && c.Player.Site.GroupAccount.Deleted==false).Select(p=>p.PlayerId.Value);
            await this._GetParentsTypeWithIdentifierAsync<long, PlayerDefinition>(queryPlayerId, results).ConfigureAwait(false);

            // The scenario comes from a separate query, so it can be reported even when the player
            // was filtered out above. Both calls receive the same results list, player first.
            var queryScenarioAccountId = this._context.PlayerDisplay.Where(p => p.Id == (long)identifier && p.ScenarioId.HasValue).Select(p => p.ScenarioId.Value);
                            await this._GetParentsTypeWithIdentifierAsync<long, DisplayScenario>(queryScenarioAccountId, results).ConfigureAwait(false);

            
            return results;
        }

        /// <summary>
        /// Soft delete that keeps the row. Setting the tracked entry to Unchanged resets EF's
        /// snapshot, and setting Deleted afterwards leaves only that property detected as modified.
        /// Swapping the last two steps would lose the flag change.
        /// </summary>
        protected override Task _DeleteAsync(IBaseEntity resource, PlayerDisplay dbEntity)
        {
            resource.EntityState = Calvora.Common.EntityState.Deleted;
            dbEntity.EntityState = Calvora.Common.EntityState.Modified;
            this._context.Entry(dbEntity).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            dbEntity.Deleted = true;
            return Task.CompletedTask;
        }

        protected override IQueryable<PlayerDisplay> GetQuery()
        {
            return GetQuery(this._context);
        }

        /// <summary>
        /// Static so the same include set can be built on any context.
        /// </summary>
        public static IQueryable<PlayerDisplay> GetQuery(IxraNix context)
        {
            return context.PlayerDisplay
                .Include(p => p.PlayerDisplayPreviewLinks)
                .Include(p => p.DisplayConfigCzled)
                .Include(p => p.DisplayConfigWatchdog)
                .Include(p => p.DisplayConfigLedNet)
            ;
        }
    }
}
