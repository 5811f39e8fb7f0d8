/*
 * Exposes reading, saving and deleting of transport message collections, display group
 * collections, messages and display groups. Most methods follow one path: an inherited access
 * check runs against the target entity, then the call goes to a repository that the shared
 * _repositoryProvider resolves by entity type. Single-entity reads and deletes build a stub
 * holding only the Id for both the check and the repository call. Saves check the entity and every
 * resource to delete before persisting. Data-provider lookups skip the access check and query the
 * link sets on _context directly.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using TransportMessageCollection = Calvora.EvtaVel.Data.Transport.TransportMessageCollection;
using TransportMessageDisplayGroupCollection = Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection;
using TransportMessageItem = Calvora.EvtaVel.Data.Transport.TransportMessageItem;
using TransportMessageDisplayGroup = Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroup;
using DataGroup = Calvora.Common.DataGroup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Data.Transport;

/// <summary>
/// Adds no state of its own; the identity, context, repository provider and access-check helpers it
/// uses come from EvvavioBaseServices.
/// </summary>
public class TransportServices : EvvavioBaseServices
{
    /// <summary>
    /// Passes the mapper and repository provider to the base by name, so the base constructor's
    /// optional parameters are bound regardless of their order.
    /// </summary>
    public TransportServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, AutoMapper.IMapper mapper) : base(context, authorizationService, mapper: mapper, repositoryProvider: repositoryProvider)
    {
    }

    #region Transport

    /// <summary>
    /// With no accountGroup argument, the caller's own account group is used; access is checked by
    /// default, unlike the data-group overloads further down.
    /// </summary>
    public async Task<IEnumerable<TransportMessageCollection>> GetMessageCollectionsAsync(long? accountGroup = null, bool validateAccess = true)
    {
        // A null accountGroup is replaced here, so the later .Value reads are given a value
        // whenever Identity.AccountGroupId is non-null.
        if (!accountGroup.HasValue)
        {
            accountGroup = Identity.AccountGroupId;
        }

        if (validateAccess)
        {
            // The check is run against a new AccountGroup holding only the id, so any rule that
            // needs other fields of the group will not find them on this stub.
            await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroup.Value }, Operations.Read).ConfigureAwait(false);
        }

        // The related repository is keyed by parent type and child list type; the id of the parent
        // selects the children. The result is cast with as, so a repository returning another type
        // yields null rather than an exception.
        return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<TransportMessageCollection>)).GetAsync(accountGroup.Value).ConfigureAwait(false) as IEnumerable<TransportMessageCollection>;
    }

    /// <summary>
    /// The read check is made against a stub collection with only the id set, then the full
    /// collection is loaded from its repository.
    /// </summary>
    public async Task<TransportMessageCollection> GetMessageCollectionByIdAsync(long collectionId)
    {
        await CheckAccessToEntityAsync(new TransportMessageCollection { Id = collectionId }, Operations.Read).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageCollection)).GetAsync(collectionId).ConfigureAwait(false) as TransportMessageCollection;
    }

    public async Task<TransportMessageDisplayGroupCollection> GetMessageDisplayGroupCollectionByIdAsync(long collectionId)
    {
        await CheckAccessToEntityAsync(new TransportMessageDisplayGroupCollection { Id = collectionId }, Operations.Read).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageDisplayGroupCollection)).GetAsync(collectionId).ConfigureAwait(false) as TransportMessageDisplayGroupCollection;
    }

    /// <summary>
    /// Access is checked on the parent collection, not on each message; the messages are returned
    /// as the related list of that collection.
    /// </summary>
    public async Task<IEnumerable<TransportMessageItem>> GetMessageCollectionMessagesAsync(long collectionId)
    {
        await CheckAccessToEntityAsync(new TransportMessageCollection { Id = collectionId }, Operations.Read).ConfigureAwait(false);

        return await _repositoryProvider.GetRepositoryRelated(typeof(TransportMessageCollection), typeof(List<TransportMessageItem>)).GetAsync(collectionId).ConfigureAwait(false) as IEnumerable<TransportMessageItem>;
    }

    /// <summary>
    /// As with messages, read rights on the display group collection cover all display groups
    /// returned for it.
    /// </summary>
    public async Task<IEnumerable<TransportMessageDisplayGroup>> GetMessageDisplayGroupCollectionDisplayGroupsAsync(long collectionId)
    {
        await CheckAccessToEntityAsync(new TransportMessageDisplayGroupCollection { Id = collectionId }, Operations.Read).ConfigureAwait(false);

        return await _repositoryProvider.GetRepositoryRelated(typeof(TransportMessageDisplayGroupCollection), typeof(List<TransportMessageDisplayGroup>)).GetAsync(collectionId).ConfigureAwait(false) as IEnumerable<TransportMessageDisplayGroup>;
    }

    /// <summary>
    /// The id is used as a DataGroup key for both the check and the related repository lookup.
    /// validateAccess defaults to false, so callers get no check unless they ask for it.
    /// </summary>
    public async Task<IEnumerable<TransportMessageDisplayGroupCollection>> GetMessageDisplayGroupCollectionsAsync(long accountGroupId, bool validateAccess = false)
    {
        if (validateAccess)
        {
            await CheckAccessToEntityAsync(new DataGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);
        }
        return await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<TransportMessageDisplayGroupCollection>)).GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<TransportMessageDisplayGroupCollection>;
    }

    /// <summary>
    /// Same shape as the display group collection lookup: a DataGroup id selects the message
    /// collections, and the check runs only when validateAccess is true.
    /// </summary>
    public async Task<IEnumerable<TransportMessageCollection>> GetMessageCollectionsByDataGroupAsync(long dataGroupId, bool validateAccess = false)
    {
        if (validateAccess)
        {
            await CheckAccessToEntityAsync(new DataGroup { Id = dataGroupId }, Operations.Read).ConfigureAwait(false);
        }

        return await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<TransportMessageCollection>)).GetAsync(dataGroupId).ConfigureAwait(false) as IEnumerable<TransportMessageCollection>;
    }

    public async Task<TransportMessageDisplayGroup> GetDisplayGroupAsync(long groupId)
    {
        await CheckAccessToEntityAsync(new TransportMessageDisplayGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageDisplayGroup)).GetAsync(groupId).ConfigureAwait(false) as TransportMessageDisplayGroup;
    }

    /// <summary>
    /// The parameter is named message but holds a display group; the entity itself needs
    /// CreateOrUpdate rights and every entity in resourcesToDelete needs Delete rights.
    /// </summary>
    public async Task<SaveResult> SaveDisplayGroupAsync(TransportMessageDisplayGroup message, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await CheckAccessToEntityAsync(message, Operations.CreateOrUpdate).ConfigureAwait(false);
        // Both checks are awaited before PersistAsync, so persisting only starts after both have
        // completed.
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        // The repository receives the entity and the deletions together in one call.
        return await _repositoryProvider.GetRepository(typeof(TransportMessageDisplayGroup)).PersistAsync(message, resourcesToDelete).ConfigureAwait(false);
    }

    public async Task<TransportMessageItem> GetMessageAsync(long messageId)
    {
        await CheckAccessToEntityAsync(new TransportMessageItem { Id = messageId }, Operations.Read).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageItem)).GetAsync(messageId).ConfigureAwait(false) as TransportMessageItem;
    }

    /// <summary>
    /// Same check-then-persist order as the display group save, applied to a single message and its
    /// deletions.
    /// </summary>
    public async Task<SaveResult> SaveMessageAsync(TransportMessageItem message, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await CheckAccessToEntityAsync(message, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageItem)).PersistAsync(message, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// Persists a message collection together with any entities listed for deletion, after both
    /// access checks.
    /// </summary>
    public async Task<SaveResult> SaveMessageCollectionAsync(TransportMessageCollection collection, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await CheckAccessToEntityAsync(collection, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageCollection)).PersistAsync(collection, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// Persists a display group collection the same way; the delete list may be omitted and is
    /// passed on as given.
    /// </summary>
    public async Task<SaveResult> SaveMessageDisplayGroupCollectionAsync(TransportMessageDisplayGroupCollection collection, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await CheckAccessToEntityAsync(collection, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageDisplayGroupCollection)).PersistAsync(collection, resourcesToDelete).ConfigureAwait(false);
    }

    public async Task<DeleteResult> DeleteMessageCollectionAsync(long collectionId)
    {
        // Only the id is set, and the same stub is passed to the check and to DeleteAsync, so the
        // repository deletes by id alone.
        var collection = new TransportMessageCollection { Id = collectionId };
        await CheckAccessToEntityAsync(collection, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageCollection)).DeleteAsync(collection).ConfigureAwait(false);
    }

    public async Task<DeleteResult> DeleteMessageAsync(long messageId)
    {
        var message = new TransportMessageItem { Id = messageId };
        await CheckAccessToEntityAsync(message, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageItem)).DeleteAsync(message).ConfigureAwait(false);
    }

    public async Task<DeleteResult> DeleteDisplayGroupAsync(long groupId)
    {
        // The variable is named message but is a display group stub with only its id set.
        var message = new TransportMessageDisplayGroup { Id = groupId };
        await CheckAccessToEntityAsync(message, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageDisplayGroup)).DeleteAsync(message).ConfigureAwait(false);
    }

    public async Task<DeleteResult> DeleteDisplayGroupCollectionAsync(long collectionId)
    {
        var collection = new TransportMessageDisplayGroupCollection { Id = collectionId };
        await CheckAccessToEntityAsync(collection, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(TransportMessageDisplayGroupCollection)).DeleteAsync(collection).ConfigureAwait(false);
    }
    #endregion

    #region DataProviders

    /// <summary>
    /// Reads the link rows between data providers and message collections straight from the
    /// context, with no access check. For provider 7 with links to collections 3 and 9 it returns
    /// two entries, each with DataProviderId 7; with no links it returns an empty list.
    /// </summary>
    public async Task<List<DataProviderConfigurationTransportMessageCollection>> GetMessageCollectionsForDataProviderAsync(long dataProviderId)
    {
        return await _context.TransportMessageCollectionDataProviders
            .Where(f => f.DataProviderId == dataProviderId)
            .Select(f => new DataProviderConfigurationTransportMessageCollection
            {
                DataProviderId = dataProviderId,
                TransportMessageCollectionId = f.TransportMessageCollectionId
            }).ToListAsync()
              .ConfigureAwait(false);
    }

    /// <summary>
    /// Mirrors the message collection lookup for display group collections: DataProviderId is
    /// copied from the argument, and only the collection id is taken from each link row.
    /// </summary>
    public async Task<List<DataProviderConfigurationTransportMessageDisplayGroupCollection>> GetMessageDisplayGroupCollectionsForDataProviderAsync(long dataProviderId)
    {
        return await _context.TransportMessageDisplayGroupCollectionDataProviders
            .Where(f => f.DataProviderId == dataProviderId)
            .Select(f => new DataProviderConfigurationTransportMessageDisplayGroupCollection
            {
                DataProviderId = dataProviderId,
                TransportMessageDisplayGroupCollectionId = f.TransportMessageDisplayGroupCollectionId
            }).ToListAsync()
              .ConfigureAwait(false);
    }
    #endregion

}
