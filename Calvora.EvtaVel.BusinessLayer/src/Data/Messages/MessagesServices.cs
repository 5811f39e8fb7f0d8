/*
 * Service for message collections, messages and message fields. Most public methods first have the
 * base class check the caller's access to the target entity, often a stub holding only an id, and
 * then call a repository from the provider. The repository is chosen by entity type, or by a
 * parent type and child list type pair for related lists, and its untyped result is cast with
 * `as`. Saves and deletes go through PersistAsync and DeleteAsync. A static routine, also reached
 * through an instance wrapper, turns off messages that use a file and deletes clips tied to it.
 */
using AutoMapper;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Data.Messages;
using SaveResult = Calvora.Common.SaveResult;
using EntityState = Calvora.Common.EntityState;
using MessageItem = Calvora.EvtaVel.Data.Messages.MessageItem;
using MessageCollection = Calvora.EvtaVel.Data.Messages.MessageCollection;
using MessageClip = Calvora.EvtaVel.Playlist.Clips.MessageClip;

namespace Calvora.EvtaVel.BusinessLayer.Data.Messages
{
    #region public

    public class MessagesServices : EvvavioBaseServices
    {
        /// <summary>
        /// Only the context, authorization service, mapper and repository provider are supplied;
        /// every other base dependency is passed as null.
        /// </summary>
        public MessagesServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper)
            : base(context, authorizationService, mapper, null, null, repositoryProvider, null, null, null)
        {
        }

        #region Collections

        public async Task<IEnumerable<MessageCollection>> GetCollectionsAsync(long? accountGroup = null, bool validateAccess = true)
        {
            // With no group given, the caller's own account group from Identity is used, so the
            // access check and the query below always have a value.
            if (accountGroup == null)
                accountGroup = Identity.AccountGroupId;
            // Passing validateAccess as false skips the Read check on the account group entirely.
            if (validateAccess)
                await CheckAccessToEntityAsync(new AccountGroup() { Id = accountGroup.Value }, Operations.Read).ConfigureAwait(false);

            // The related repository keyed by AccountGroup and List<MessageCollection> is queried
            // with the group id; if it returns another type, the `as` cast yields null instead of
            // throwing.
            return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(System.Collections.Generic.List<MessageCollection>)).GetAsync(accountGroup.Value).ConfigureAwait(false) as System.Collections.Generic.IEnumerable<MessageCollection>;
        }

        public async Task<MessageCollection> GetCollectionByIdAsync(long collectionId)
        {
            // The Read check runs on a stub carrying only the id, before the collection is loaded.
            await CheckAccessToEntityAsync(new MessageCollection() { Id = collectionId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(MessageCollection)).GetAsync(collectionId).ConfigureAwait(false) as MessageCollection;
        }
        public async Task<IEnumerable<MessageItem>> GetCollectionMessagesAsync(long collectionId)
        {
            await CheckAccessToEntityAsync(new MessageCollection() { Id = collectionId }, Operations.Read).ConfigureAwait(false);
            // The messages are fetched through the collection, so access is judged on the parent
            // collection and not on each message.
            return await _repositoryProvider.GetRepositoryRelated(typeof(MessageCollection), typeof(List<MessageItem>)).GetAsync(collectionId).ConfigureAwait(false) as IEnumerable<MessageItem>;
        }

        #endregion

        #region Message

        public async Task<MessageItem> GetMessageAsync(long messageId)
        {
            await CheckAccessToEntityAsync(new MessageItem() { Id = messageId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(MessageItem)).GetAsync(messageId).ConfigureAwait(false) as MessageItem;
        }

        public async Task<SaveResult> SaveMessageAsync(MessageItem message, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The message itself needs CreateOrUpdate access, and every entity listed for removal
            // needs Delete access, before anything is persisted.
            await CheckAccessToEntityAsync(message, Operations.CreateOrUpdate).ConfigureAwait(false);

            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            // The removal list goes into the same PersistAsync call as the message.
            return await _repositoryProvider.GetRepository(typeof(MessageItem)).PersistAsync(message, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<SaveResult> SaveCollectionAsync(MessageCollection collection, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(collection, Operations.CreateOrUpdate).ConfigureAwait(false);

            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(MessageCollection)).PersistAsync(collection, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<DeleteResult> DeleteCollectionAsync(long collectionId)
        {
            var collection = new MessageCollection() { Id = collectionId };
            await CheckAccessToEntityAsync(collection, Operations.Delete).ConfigureAwait(false);

            // Deletion is done with the id-only stub; no entity is loaded first.
            return await _repositoryProvider.GetRepository(typeof(MessageCollection)).DeleteAsync(collection).ConfigureAwait(false);
        }

        #endregion

        #region MessageField

        public async Task<IEnumerable<MessageField>> GetMessageFieldsAsync(long messageId)
        {
            await CheckAccessToEntityAsync(new MessageItem() { Id = messageId }, Operations.Read).ConfigureAwait(false);
            // Fields are listed through their parent message, so the Read check above is on the
            // message.
            return await _repositoryProvider.GetRepositoryRelated(typeof(MessageItem), typeof(List<MessageField>)).GetAsync(messageId).ConfigureAwait(false) as IEnumerable<MessageField>;
        }

        public async Task<MessageField> GetMessageFieldAsync(long messageFieldId)
        {
            await CheckAccessToEntityAsync(new MessageField() { Id = messageFieldId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(MessageField)).GetAsync(messageFieldId).ConfigureAwait(false) as MessageField;
        }

        public async Task<SaveResult> SaveMessageFieldAsync(MessageField messageField, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(messageField, Operations.CreateOrUpdate).ConfigureAwait(false);

            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(MessageField)).PersistAsync(messageField, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<DeleteResult> DeleteMessageAsync(long messageId)
        {
            var message = new MessageItem() { Id = messageId };
            await CheckAccessToEntityAsync(message, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(MessageItem)).DeleteAsync(message).ConfigureAwait(false);
        }

        /// <summary>
        /// This query runs on the context with no access check. It yields one id per matching input
        /// value, so a message with two inputs that use the file appears twice.
        /// </summary>
        public async Task<List<long>> GetMessagesUsingFileAsync(long fileId)
        {
            return await _context.MessageInputValues.Where(f => f.FileId == fileId).Select(f => f.MessageItemId)
                .ToListAsync()
                .ConfigureAwait(false);
        }

        public async Task DisableMessagesUsingFileAsync(long fileId)
        {
            await DisableMessagesUsingFileAsync(fileId, _repositoryProvider, _mapper, _context).ConfigureAwait(false);
        }
        #endregion


        #endregion

        #region Internal methods

        /// <summary>
        /// Static so it can run without a service instance; it makes no access checks.
        /// </summary>
        public static async Task DisableMessagesUsingFileAsync(long fileId, IRepositoryProvider repositoryProvider, IMapper mapper, IxraNix context)
        {
            var repo = repositoryProvider.GetRepository(typeof(MessageItem));
            // Only messages whose collection is NotGenerated are picked, and each DAL entity is
            // mapped to MessageItem before the repository sees it.
            var messages = (await context.MessageInputValues.Where(f => f.FileId == fileId && f.MessageItem.MessageCollection.Generated == (byte)MessageCollectionGenerated.NotGenerated).Select(f => f.MessageItem).ToListAsync().ConfigureAwait(false)).Select(m => mapper.Map<MessageItem>(m)).ToList();


            // The persists between BeginBatch and EndBatch form one batch, and the changes are
            // committed only when EndBatch is awaited.
            repo.BeginBatch();
            foreach (var message in messages)
            {
                message.Active = false;
                // Marking the entity Modified makes PersistAsync treat it as an update of an
                // existing message, not an insert.
                message.EntityState = EntityState.Modified;
                await repo.PersistAsync(message).ConfigureAwait(false);
            }
            await repo.EndBatch().ConfigureAwait(false);


            // This second query takes collections whose Generated value is 2, compared as a raw
            // number, and collects the PlaylistElementId of each clip linked to their messages.
            var clipIds = await context.MessageInputValues.Where(f => f.FileId == fileId && f.MessageItem.MessageCollection.Generated == 2).SelectMany(f => f.MessageItem.MessageClipItems.Select(c => c.MessageClip.PlaylistElementId)).ToListAsync().ConfigureAwait(false);

            repo = repositoryProvider.GetRepository(typeof(Clip));

            repo.BeginBatch();
            // Distinct makes each clip deleted once, even when it is reached through several
            // messages or input values.
            foreach (var id in clipIds.Distinct())
            {
                // The clip is deleted through the Clip repository using a MessageClip stub whose
                // Id is the playlist element id.
                await repo.DeleteAsync(new MessageClip() { Id = id }).ConfigureAwait(false);
            }
            await repo.EndBatch().ConfigureAwait(false);

        }

        #endregion

        #region Apply template

        public async Task<SaveResult> ChangeMessageCollectionTemplateAsync(long collectionId, long templateId)
        {

            // The collection is loaded through the Read-checked getter; if it comes back null, the
            // next line throws a NullReferenceException.
            var c = await GetCollectionByIdAsync(collectionId).ConfigureAwait(false);
            c.EntityState = EntityState.Modified;
            c.TemplateId = templateId;

            // Saving goes through SaveCollectionAsync, so a CreateOrUpdate check follows the Read
            // check done above.
            return await SaveCollectionAsync(c).ConfigureAwait(false);
        }
        #endregion
    }
}
