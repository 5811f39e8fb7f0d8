/*
 * Stores urgent message configurations per display, with their input values and font families.
 * Deletion is soft: the row gets a Deleted flag, and the shared GetQuery hides flagged rows unless
 * told otherwise. When a batch ends, configs newly set as default demote the other defaults of the
 * same display. Parent lookups walk upward from input value to config to display.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories {

    public class UrgentMessageConfigRepository : BaseJalbeNorRepository<UrgentMessageConfig, PlayerUrgentMessageConfig> {

        public UrgentMessageConfigRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// Resolves the display that owns a config by passing the deferred DisplayId query and the
        /// DisplayDefinition type to the base helper, which fills parents.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier) {
            var parents = new List<TypeWithIdentifier>();

            var displayIds = _context.PlayerUrgentMessageConfigs.Where(e => e.Id == (long)identifier).Select(e => e.DisplayId);
            await _GetParentsTypeWithIdentifierAsync<long, DisplayDefinition>(displayIds, parents).ConfigureAwait(false);

            return parents;
        }

        /// <summary>
        /// Passing allowDeleted = true keeps soft-deleted configs reachable by id through this
        /// repository.
        /// </summary>
        protected override IQueryable<PlayerUrgentMessageConfig> GetQuery() {
            return GetQuery(_context, true);
        }

        /// <summary>
        /// By default, rows with Deleted set are hidden; when allowDeleted is true, the OR makes
        /// the filter true for every row.
        /// </summary>
        public static IQueryable<PlayerUrgentMessageConfig> GetQuery(IxraNix context, bool allowDeleted = false) {
            return context.PlayerUrgentMessageConfigs
                .Where(u => allowDeleted || !u.Deleted)
                .Include(p => p.PlayerUrgentMessageConfigInputValues)
                .Include(u => u.PlayerUrgentMessageConfigsFontFamilies);
        }

        /// <summary>
        /// Example: display 7 stores config 3 as default, and the batch sets DefaultMessage = 1 on
        /// config 9 of display 7. The group for key 7 holds config 9. Config 3 is not in that
        /// group, so it drops to 0, while config 9 is skipped. Configs whose own state is Deleted
        /// are left unchanged.
        /// </summary>
        public override async Task<SaveResult> EndBatch() {
            // Buscar en items movidos y si hay algun con DefaultMessage = 1 cambiar los items del player de destino a DefaultMessage = 0
            foreach (var display in batchedDbEntities.Where(c => c.DefaultMessage == 1).GroupBy(c => c.DisplayId)) {
                // AsTracking makes the context track these rows, so that setting DefaultMessage
                // below is recorded as a change.
                var defaultMessages = await _context.PlayerUrgentMessageConfigs.AsTracking()
                    .Where(c => c.DisplayId == display.Key && c.DefaultMessage == 1)
                    .ToListAsync()
                    .ConfigureAwait(false);
                foreach (var cc in defaultMessages.Where(c => c.EntityState != Calvora.Common.EntityState.Deleted).ToList().Where(c => !display.Any(dc => dc.Id == c.Id && dc.DefaultMessage == 1))) {
                    cc.DefaultMessage = 0;
                }
            }

            // The demotions run first, so they are already on the context when the base batch
            // ends.
            return await base.EndBatch().ConfigureAwait(false);
        }

        /// <summary>
        /// The caller's model is marked Deleted, while the stored row is marked Modified and keeps
        /// existing with its Deleted flag set.
        /// </summary>
        protected override Task _DeleteAsync(IBaseEntity resource, PlayerUrgentMessageConfig dbEntity) {
            resource.EntityState = Calvora.Common.EntityState.Deleted;
            dbEntity.EntityState = Calvora.Common.EntityState.Modified;
            // Setting the entry to Unchanged before the flag changes keeps the context from
            // removing the row.
            _context.Entry(dbEntity).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
            dbEntity.Deleted = true;
            return Task.CompletedTask;
        }

    }

    public class UrgentMessageConfigRelatedRepository : BaseJalbeNorRelatedRepository<DisplayDefinition, List<UrgentMessageConfig>, UrgentMessageConfig, PlayerUrgentMessageConfig> {
        public UrgentMessageConfigRelatedRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// This uses the default GetQuery, so a display's list omits soft-deleted configs.
        /// </summary>
        protected override async Task<IEnumerable<PlayerUrgentMessageConfig>> _GetDatabaseEntitiesAsync(object identifier) {
            return await UrgentMessageConfigRepository.GetQuery(_context).Where(f => f.DisplayId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }

    public class UrgentMessageConfigFieldRepository : BaseJalbeNorRepository<UrgentMessageField, PlayerUrgentMessageConfigInputValue> {
        public UrgentMessageConfigFieldRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// Finds the config that owns an input value, the same way configs find their display.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier) {
            var parents = new List<TypeWithIdentifier>();

            var urgentMessageConfigIds = _context.PlayerUrgentMessageConfigInputValues.Where(e => e.Id == (long)identifier).Select(e => e.PlayerUrgentMessageConfigId);
            await _GetParentsTypeWithIdentifierAsync<long, UrgentMessageConfig>(urgentMessageConfigIds, parents).ConfigureAwait(false);

            return parents;
        }
    }
    public class UrgentMessageConfigFieldRelatedRepository : BaseJalbeNorRelatedRepository<UrgentMessageConfig, List<UrgentMessageField>, UrgentMessageField, PlayerUrgentMessageConfigInputValue> {
        public UrgentMessageConfigFieldRelatedRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// No config is joined here, so the input values of a soft-deleted config are still listed.
        /// </summary>
        protected override async Task<IEnumerable<PlayerUrgentMessageConfigInputValue>> _GetDatabaseEntitiesAsync(object identifier) {
            return await _context.PlayerUrgentMessageConfigInputValues.Where(f => f.PlayerUrgentMessageConfigId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
