/*
 * Provides read, save, delete and bulk activation operations for urgent message configurations
 * attached to displays, and runs an access check before any repository or database work. Single
 * lookups and child collections come from repositories supplied by the repository provider. The
 * three bulk methods query player urgent message rows from the context for a group, site or
 * player. They map those rows to UrgentMessageConfig and hand them to one private method, which
 * checks update rights and persists every message within a single repository batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Util;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Data.Messages
{
    public class UrgentMessageServices : EvvavioBaseServices
    {
        public UrgentMessageServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper)
         : base(context, authorizationService, mapper, null, null, repositoryProvider: repositoryProvider)
        {

        }

        public async Task<IEnumerable<UrgentMessageConfig>> GetUrgentMessageForDisplayAsync(long displayId)
        {
            // The check runs before the query, on a stub entity that carries only the display id.
            await CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);
            // The related repository is keyed by the parent type plus the child list type, and the
            // id is the parent's id; the as cast yields null if the result is not an IEnumerable
            // of UrgentMessageConfig.
            return await _repositoryProvider.GetRepositoryRelated(typeof(DisplayDefinition), typeof(List<UrgentMessageConfig>)).GetAsync(displayId).ConfigureAwait(false) as IEnumerable<UrgentMessageConfig>;
        }

        public async Task<UrgentMessageConfig> GetUrgentMessageAsync(long urgentMessageConfigId, bool allowDeleted = false)
        {
            await CheckAccessToEntityAsync(new UrgentMessageConfig { Id = urgentMessageConfigId }, Operations.Read).ConfigureAwait(false);
            UrgentMessageConfig result = await _repositoryProvider.GetRepository(typeof(UrgentMessageConfig)).GetAsync(urgentMessageConfigId).ConfigureAwait(false) as UrgentMessageConfig;
            // A missing entity comes back as null, while a deleted one is returned only when
            // allowDeleted is true.
            if (result != null && result.Deleted && !allowDeleted)
            {
                //Throw exception if not allowed
                throw new DeletedEntityException(result);
            }
            return result;
        }

        public async Task<SaveResult> SaveUrgentMessageAsync(UrgentMessageConfig urgentMessage, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(urgentMessage, Operations.CreateOrUpdate).ConfigureAwait(false);
            // Update rights on the message and delete rights on each listed resource are both
            // checked before anything is persisted.
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(UrgentMessageConfig)).PersistAsync(urgentMessage, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<IEnumerable<UrgentMessageField>> GetUrgentMessageFieldsAsync(long Id)
        {
            await CheckAccessToEntityAsync(new UrgentMessageConfig { Id = Id }, Operations.Read).ConfigureAwait(false);
            // Here Id is the urgent message config id, and its fields come back through the
            // related repository for that parent type.
            return await _repositoryProvider.GetRepositoryRelated(typeof(UrgentMessageConfig), typeof(List<UrgentMessageField>)).GetAsync(Id).ConfigureAwait(false) as IEnumerable<UrgentMessageField>;
        }

        public async Task<UrgentMessageField> GetUrgentMessageFieldAsync(long fieldId)
        {
            await CheckAccessToEntityAsync(new UrgentMessageField { Id = fieldId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(UrgentMessageField)).GetAsync(fieldId).ConfigureAwait(false) as UrgentMessageField;
        }

        public async Task<DeleteResult> DeleteUrgentMessageAsync(long urgentMessageId)
        {
            // Deletion needs only the id, so a stub entity serves both the access check and the
            // repository delete.
            var urgentMessage = new UrgentMessageConfig { Id = urgentMessageId };
            await CheckAccessToEntityAsync(urgentMessage, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(UrgentMessageConfig)).DeleteAsync(urgentMessage).ConfigureAwait(false);
        }

        public async Task<bool> ActivateDeactivateUrgentMessagesOnGroupAsync(long groupId, bool activate)
        {
            // The players are all those found below the group in the hierarchy, resolved for the
            // current Identity.
            var players = await HierarchyUtils.GetAllPlayersBelowAccountGroupAsync(Identity, _context, _mapper, groupId).ConfigureAwait(false);
            var playerIds = players.Select(p => p.Id).ToList();
            // When activate is true the filter reduces to DefaultMessage == 1, and when false it
            // selects rows that are active or default; displays with no player are excluded. The
            // included font families and input values are carried into the mapped configs that are
            // persisted later.
            var toActivateDeactivate = (await _context.PlayerUrgentMessageConfigs
                        .Include(u => u.PlayerUrgentMessageConfigsFontFamilies)
                        .Include(u => u.PlayerUrgentMessageConfigInputValues)
                        .Where(u => ((!activate && u.Active == 1) || u.DefaultMessage == 1) && u.Display.PlayerId != null && playerIds.Contains((long)u.Display.PlayerId))
                        .ToListAsync().ConfigureAwait(false)).Select(m => _mapper.Map<UrgentMessageConfig>(m)).ToList();
            return await ActivateDeactivateUrgentMessagesAsync(toActivateDeactivate, activate).ConfigureAwait(false);
        }

        public async Task<bool> ActivateDeactivateUrgentMessagesOnSiteAsync(long siteId, bool activate)
        {
            // This uses the same filter as the group variant but is scoped through the display's
            // player to one site.
            var toActivateDeactivate = (await _context.PlayerUrgentMessageConfigs
                        .Include(u => u.PlayerUrgentMessageConfigsFontFamilies)
                        .Include(u => u.PlayerUrgentMessageConfigInputValues)
                        .Where(u => ((!activate && u.Active == 1) || u.DefaultMessage == 1) && u.Display.Player.SiteId != null && u.Display.Player.SiteId == siteId)
                        .ToListAsync().ConfigureAwait(false)).Select(m => _mapper.Map<UrgentMessageConfig>(m)).ToList();
            return await ActivateDeactivateUrgentMessagesAsync(toActivateDeactivate, activate).ConfigureAwait(false);
        }

        public async Task<bool> ActivateDeactivateUrgentMessagesOnPlayerAsync(long playerId, bool activate)
        {
            // This uses the same filter but is scoped to displays of a single player.
            var toActivateDeactivate = (await _context.PlayerUrgentMessageConfigs
                        .Include(u => u.PlayerUrgentMessageConfigsFontFamilies)
                        .Include(u => u.PlayerUrgentMessageConfigInputValues)
                        .Where(u => ((!activate && u.Active == 1) || u.DefaultMessage == 1) && u.Display.PlayerId != null && u.Display.PlayerId == playerId)
                        .ToListAsync().ConfigureAwait(false)).Select(m => _mapper.Map<UrgentMessageConfig>(m)).ToList();
            return await ActivateDeactivateUrgentMessagesAsync(toActivateDeactivate, activate).ConfigureAwait(false);
        }

        private async Task<bool> ActivateDeactivateUrgentMessagesAsync(List<UrgentMessageConfig> messages, bool activate)
        {
            bool anyChange = false;

            // Rights are checked for the whole list before the batch starts.
            await CheckAccessToEntitiesAsync(messages, Operations.CreateOrUpdate).ConfigureAwait(false);

            var repo = _repositoryProvider.GetRepository(typeof(UrgentMessageConfig));
            // Every message is marked Modified and persisted inside the batch, even when its
            // Active value does not change.
            repo.BeginBatch();
            foreach (var c in messages)
            {
                // The result reports only real flips. For example, with two default messages
                // already active and activate true, both are persisted but the method returns
                // false.
                if (c.Active != activate)
                {
                    anyChange = true;
                }
                c.Active = activate;
                c.EntityState = Calvora.Common.EntityState.Modified;
                await repo.PersistAsync(c).ConfigureAwait(false);
            }
            // The batch is closed after the loop. An empty list opens and closes the batch and
            // returns false.
            await repo.EndBatch().ConfigureAwait(false);
            return anyChange;

        }
    }
}
