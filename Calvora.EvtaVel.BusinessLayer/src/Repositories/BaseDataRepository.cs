/*
 * Persists and reads domain objects (CommonType) by mapping them with AutoMapper to and from
 * Entity Framework entities (DbType) held in one shared DbContext. Each persist or delete puts the
 * domain object and its database entity, in step, onto two parallel lists. EndBatch calls
 * SaveChanges, copies the stored identifier and the date-attributed values back to the domain
 * objects, sends change notifications, clears the lists and detaches the tracked entities. Without
 * BeginBatch, a persist or delete with saveChanges true ends the batch at once. After BeginBatch,
 * saving waits until EndBatch is called.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    using Common = Calvora.Common;

    /// <summary>
    /// DbContextType is the EF context, CommonType the domain type handed to callers, and DbType
    /// the mapped entity type that EF tracks. Each closed generic instance keeps its own batch
    /// lists and flag.
    /// </summary>
    public abstract class BaseDataRepository<DbContextType, CommonType, DbType> : BaseRepository<CommonType> where DbContextType : DbContext where CommonType : IBaseEntity where DbType : class, IBaseEntity
    {
        /// <summary>
        /// While true, saving waits for EndBatch, and a failed persist throws
        /// RepositoryPersistException instead of returning a Failed result, so the caller sees the
        /// batch fail.
        /// </summary>
        private bool isBatching = false;
        protected ILogger _logger;
        protected DbContextType _dbContext;
        protected IUpdateNotifierService _updateNotifierService;
        private IRepositoryProvider _repositoryProvider;
        protected IMapper _mapper;

        public abstract override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier);

        /// <summary>
        /// Subclasses return false to keep EndBatch from calling the notifier for this repository's
        /// entities.
        /// </summary>
        protected virtual bool SendNotification => true;
        /// <summary>
        /// When true, a persist loads the stored row to choose between create and update. When
        /// false, it relies on the EntityState carried by the mapped object.
        /// </summary>
        protected virtual bool ValidateStateInDatabase => true;

        /// <summary>
        /// Set through AttachIdentity and passed to the notifier with each entity update.
        /// </summary>
        public IEvvavioIdentity Identity { get; private set; }

        /// <summary>
        /// The notifier and the logger may be null. Every logger call uses ?. and notifications are
        /// skipped when no notifier is given.
        /// </summary>
        public BaseDataRepository(DbContextType context, IRepositoryProvider repositoryProvider, IMapper mapper,
            IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
        {
            _logger = logger;
            _dbContext = context;
            _updateNotifierService = updateNotifierService;
            _repositoryProvider = repositoryProvider;
            _mapper = mapper;
        }

        public override Task<IBaseEntity> FetchAsync(object identifier, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Resolves to null (default) when no row matches the identifier.
        /// </summary>
        public override async Task<IBaseEntity> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            return await _GetAsync(identifier, cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
        {
            return (IEnumerable<IBaseEntity>)(await _GetByListAsync(identifiers, cancellationToken).ConfigureAwait(false));
        }

        /// <summary>
        /// Persists with the repository's own CommonType as the type the resource is checked
        /// against.
        /// </summary>
        public override async Task<Common.SaveResult> PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete, bool saveChanges = true)
        {
            return await PersistAsync<CommonType>(resource, resourcesToDelete, saveChanges).ConfigureAwait(false);
        }
        /// <summary>
        /// A null resource also fails the is-not check, so it gets ArgumentException. That
        /// exception is thrown before the try block and is never turned into a Failed result.
        /// </summary>
        protected async Task<Common.SaveResult> PersistAsync<commonType>(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete, bool saveChanges = true) where commonType : IBaseEntity
        {
            if (resource is not commonType)
            {
                throw new ArgumentException("Resource is of invalid type", nameof(resource));
            }

            try
            {
                _logger?.LogDebug($"Saving {typeof(commonType).Name} with identifier {resource.GetIdentifier()} to database");
                return await _PersistAsync<commonType>((commonType)resource, resourcesToDelete, saveChanges).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "An error occured while trying to save {0} with identifier {1} to database", typeof(commonType).Name, resource.GetIdentifier());
                var returnResult = new Common.SaveResult()
                {
                    Identifier = resource.GetIdentifier(),
                    Result = Common.SaveResultTypes.Failed,
                    EntityType = resource.GetType().Name,
                    Exception = e
                };
                // Inside a batch the failure is rethrown, wrapped, so the caller can stop the
                // whole batch. Outside a batch it comes back as a result.
                if (isBatching)
                {
                    throw new RepositoryPersistException(returnResult);
                }
                else
                {
                    return returnResult;
                }
            }

        }

        /// <summary>
        /// Builds or updates the tracked database entity, queues any deletions on the same context
        /// and adds the pair to the batch lists. It saves right away only when no batch is open and
        /// saveChanges is true.
        /// </summary>
        protected async Task<Common.SaveResult> _PersistAsync<commonType>(commonType entity, IEnumerable<IBaseEntity> resourcesToDelete, bool saveChanges = true) where commonType : IBaseEntity
        {
            var identifier = entity.GetIdentifier();
            DbType? dbEntity;
            SaveResultTypes saveResult;
            if (ValidateStateInDatabase == true)
            {
                dbEntity = await _GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
                if (dbEntity != null)
                {
                    // Maps onto the loaded entity. A Deleted state is kept, so a mapping that
                    // flags a deletion is not turned into Modified.
                    _mapper.Map(entity, dbEntity);
                    if (dbEntity.EntityState != Calvora.Common.EntityState.Deleted)
                    {
                        dbEntity.EntityState = Calvora.Common.EntityState.Modified;
                    }
                    saveResult = SaveResultTypes.Updated;
                }
                else
                {
                    dbEntity = _mapper.Map<DbType>(entity);
                    dbEntity.EntityState = Calvora.Common.EntityState.Added;
                    saveResult = SaveResultTypes.Created;
                }
            }
            else
            {
                // Nothing is looked up. Any state other than Added on the mapped entity is
                // reported as Updated.
                dbEntity = _mapper.Map<DbType>(entity);
                saveResult = dbEntity.EntityState == Calvora.Common.EntityState.Added ? SaveResultTypes.Created : SaveResultTypes.Updated;
            }
            // Walks dbEntity and every entity reachable from it. Each node is handed to
            // Util.CommonUtils.SetEntityState, which decides the EF state of that node.
            _dbContext.ChangeTracker.TrackGraph(dbEntity, new List<IBaseEntity>(), e => Util.CommonUtils.SetEntityState(e));
            if (resourcesToDelete != null)
            {
                foreach (var item in resourcesToDelete)
                {
                    // The repository is chosen by the item's runtime type. Passing false to
                    // DeleteAsync only queues the removal, so it is written by the same
                    // SaveChanges as the persisted entity.
                    var repository = _repositoryProvider.GetRepository(item.GetType());
                    if (repository != null)
                    {
                        await repository.DeleteAsync(item, false).ConfigureAwait(false);
                    }
                    else
                    {
                        _logger?.LogError("Could not find repository to delete " + item.ToString());
                    }
                }
            }
            // Both lists are filled in the same order. EndBatch pairs batchedEntities[i] with
            // batchedDbEntities[i], so they must always be added together.
            batchedEntities.Add(entity);
            batchedDbEntities.Add(dbEntity);
            if (isBatching == false && saveChanges == true)
            {
                await EndBatch().ConfigureAwait(false);
            }

            // When EndBatch has already run, this identifier includes any key the database
            // generated. When saving was deferred, it is whatever the mapped entity holds at this
            // point.
            return new Common.SaveResult()
            {
                Identifier = dbEntity.GetIdentifier(),
                Result = saveResult
            };
        }

        protected List<IBaseEntity> batchedEntities = new List<IBaseEntity>();
        protected List<DbType> batchedDbEntities = new List<DbType>();
        /// <summary>
        /// Only sets the flag. Entities keep collecting until EndBatch is called.
        /// </summary>
        public override void BeginBatch()
        {
            isBatching = true;
        }
        /// <summary>
        /// Clears the batch flag first, so later persists save at once again even if this call
        /// throws.
        /// </summary>
        public override async Task<Common.SaveResult> EndBatch()
        {
            isBatching = false;
            // Stays 0 unless the batch holds exactly one entity.
            object? identifier = 0;
            var saveResult = SaveResultTypes.Skipped;
            // A result is chosen only for a single entity in state Modified or Added. Two or more
            // entities, an empty batch or a Deleted entity all give Skipped.
            if (batchedDbEntities.Count == 1)
            {
                switch (batchedDbEntities.First().EntityState)
                {
                    case Calvora.Common.EntityState.Modified:
                        saveResult = SaveResultTypes.Updated;
                        break;
                    case Calvora.Common.EntityState.Added:
                        saveResult = SaveResultTypes.Created;
                        break;
                }
            }
            try
            {
                await _dbContext.SaveChangesAsync().ConfigureAwait(false);
            }
            catch
            {
                // On a failed save, the lists are cleared and every tracked IBaseEntity is
                // detached, so the next persist starts from an empty context. The exception is
                // then rethrown.
                this.batchedDbEntities.Clear();
                this.batchedEntities.Clear();
                foreach (var item in _dbContext.ChangeTracker.Entries().Where(e => e.Entity is IBaseEntity).ToList())
                {
                    item.State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
                throw;
            }

            try
            {
                // Remembers which parents have already been notified in this batch. For example,
                // deleting three children of parent 7 sends one update for parent 7, not three.
                Dictionary<Type, List<Object>> parentsCache = new Dictionary<Type, List<object>>();
                for (var i = 0; i < batchedEntities.Count; ++i)
                {
                    // Copies the key that SaveChanges stored, for example a database-generated id,
                    // back to the caller's domain object.
                    batchedEntities[i].SetIdentifier(batchedDbEntities[i].GetIdentifier());
                  
                    DateTimeOffset? creationDate= null;
                    // Only the first ModificationDate-attributed property of the database entity
                    // is read. Its value is then written to every such property on the domain
                    // object.
                    foreach (var prop in batchedDbEntities[i].GetType().GetProperties().Where(p => Attribute.GetCustomAttribute(p, typeof(ModificationDateAttribute)) != null))
                    {
                        creationDate = prop.GetValue(batchedDbEntities[i]) as DateTimeOffset?;
                        break;
                    }
                    if (creationDate!=null)
                    {
                        foreach (var prop in batchedEntities[i].GetType().GetProperties().Where(p => Attribute.GetCustomAttribute(p, typeof(ModificationDateAttribute)) != null))
                        {
                            prop.SetValue(batchedEntities[i],creationDate);
                        }
                    }
                    DateTimeOffset? exprireDate= null;
                    // Same pattern for the CreationDate-attributed property. Nothing is written
                    // when the stored value is null or is not a DateTimeOffset.
                    foreach (var prop in batchedDbEntities[i].GetType().GetProperties().Where(p => Attribute.GetCustomAttribute(p, typeof(CreationDateAttribute)) != null))
                    {
                        exprireDate = prop.GetValue(batchedDbEntities[i]) as DateTimeOffset?;
                        break;
                    }
                    if (exprireDate!=null)
                    {
                        foreach (var prop in batchedEntities[i].GetType().GetProperties().Where(p => Attribute.GetCustomAttribute(p, typeof(CreationDateAttribute)) != null))
                        {
                            prop.SetValue(batchedEntities[i],exprireDate);
                        }
                    }


                    // Only a single-entity batch reports an identifier in the returned SaveResult.
                    if (batchedEntities.Count == 1)
                    {
                        identifier = batchedEntities[i].GetIdentifier();
                    }
                    if (_updateNotifierService != null && SendNotification)
                    {
                        var batchedDbEntity = batchedDbEntities[i];

                        // Notify about the entity itself unless it is hard-deleted: not
                        // IEntitySoftDelete, state Removed, and not EvvavioUser. A hard-deleted
                        // entity can no longer be looked up, so its parent is notified instead.
                        if ((batchedEntities[i] is not IEntitySoftDelete &&
                                batchedEntities[i].EntityState == Calvora.Common.EntityState.Deleted &&
                                batchedEntities[i] is not EvvavioUser) == false)
                        {

                            await _updateNotifierService.UpdateEntityByReferenceAsync(batchedEntities[i], Identity).ConfigureAwait(false);
                        }
                        else if (batchedEntities[i].EntityState == Calvora.Common.EntityState.Deleted)
                        {
                            // The parent is found by mapping the stored entity back to CommonType,
                            // because the domain object may no longer carry that information.
                            var parent = _mapper.Map<CommonType>(batchedDbEntity).GetParent();
                            if (parent != null)
                            {
                                if (parentsCache.ContainsKey(parent.ParentType) == false || parentsCache[parent.ParentType].Contains(parent.ParentIdentifier) == false)
                                {
                                    // The parent is notified by its type's full name and its
                                    // identifier.
                                    await _updateNotifierService.UpdateEntityAsync(parent.ParentType.FullName, parent.ParentIdentifier).ConfigureAwait(false);
                                    if (parentsCache.ContainsKey(parent.ParentType) == false)
                                    {
                                        parentsCache.Add(parent.ParentType, new List<object>());
                                    }
                                    parentsCache[parent.ParentType].Add(parent.ParentIdentifier);
                                }
                            }
                        }
                    }


                }
            }
            finally
            {
                // The lists are emptied even when a notification throws, so a failed batch never
                // leaks into the next one.
                this.batchedDbEntities.Clear();
                this.batchedEntities.Clear();
            }

            // Reached only when every notification succeeds. Each entity is reset to Unchanged and
            // detached, so the next persist reloads its row instead of reusing a tracked instance.
            foreach (var item in _dbContext.ChangeTracker.Entries().Where(e => e.Entity is IBaseEntity).ToList())
            {
                var entity = (IBaseEntity)item.Entity;
                entity.EntityState = Calvora.Common.EntityState.Unchanged;
                item.State = Microsoft.EntityFrameworkCore.EntityState.Detached;
            }

            return new Common.SaveResult()
            {
                Identifier = identifier,
                Result = saveResult
            };
        }


        protected Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps through the runtime-type overload of Map, which returns object and is cast to
        /// CommonType. Returns default when nothing is found.
        /// </summary>
        protected async Task<CommonType?> _GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            var dbEntity = await _GetDatabaseEntityAsync(identifier).ConfigureAwait(false);
            if (dbEntity != null)
            {
                return (CommonType)_mapper.Map(dbEntity, typeof(DbType), typeof(CommonType));
            }
            else
            {
                return default;
            }
        }

        /// <summary>
        /// The Select is lazy, so each entity is mapped only when the result is enumerated. A null
        /// lookup result gives an empty list. The lookup comes from _GetDatabaseEntitiesAsync,
        /// which a subclass supplies.
        /// </summary>
        protected async Task<IEnumerable<CommonType>> _GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
        {
            var result = await _GetDatabaseEntitiesAsync(identifiers).ConfigureAwait(false);
            if (result != null)
            {
                return result.Select(e => (CommonType)_mapper.Map(e, typeof(DbType), typeof(CommonType)));
            }
            else
            {
                return new List<CommonType>();
            }
        }

        /// <summary>
        /// Queries only for a positive int or long, or a non-empty string. For example, 0, -3, an
        /// empty string or a Guid returns null without touching the database.
        /// </summary>
        protected async virtual Task<DbType?> _GetDatabaseEntityAsync(object identifier)
        {
            DbType? parentEntity = null;
            if (identifier is int i && i > 0 ||
                identifier is long l && l > 0 ||
                identifier is string s && string.IsNullOrEmpty(s) == false)
            {
                var query = GetQuery();
                // With the plain DbSet, FindAsync is used, which checks the entities the context
                // already tracks before it queries.
                if (query is DbSet<DbType> dbSetQuery)
                {
                    parentEntity = await dbSetQuery.FindAsync(identifier).ConfigureAwait(false);
                }
                else if (query is IQueryable<Common.INumericalId>)
                {
                    if (identifier is long || identifier is int)
                    {
                        // The dynamic cast lets the runtime bind WhereId's TEntity to the query's
                        // actual element type.
                        IQueryable<DbType> idQuery = WhereId((dynamic)query, identifier);
                        parentEntity = await idQuery.FirstOrDefaultAsync().ConfigureAwait(false);
                    }

                }
            }

            return parentEntity;
        }

        /// <summary>
        /// Builds the expression e =&gt; (long)identifier == e.Id, which EF can translate to SQL.
        /// For example, an int 5 becomes a constant of type int that is converted to 5L before the
        /// comparison.
        /// </summary>
        protected IQueryable<TEntity> WhereId<TEntity>(IQueryable<TEntity> source, object identitfier) where TEntity : class, INumericalId
        {
            ParameterExpression e = Expression.Parameter(typeof(TEntity), "e");
            return source.Where<TEntity>(Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(Expression.Convert(Expression.Constant(identitfier), typeof(long)), Expression.Property(e, typeof(INumericalId).GetMethod("get_Id"))), new ParameterExpression[1] { e }));
        }

        protected virtual Task<IEnumerable<DbType>> _GetDatabaseEntitiesAsync(IEnumerable<object> identifiers)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The default query is the whole set. An override changes which lookup path
        /// _GetDatabaseEntityAsync takes.
        /// </summary>
        protected virtual IQueryable<DbType> GetQuery()
        {
            return _dbContext.Set<DbType>();
        }

        /// <summary>
        /// Helper for subclasses that build parent lists. Each value projected by the query becomes
        /// one TypeWithIdentifier tagged with OutType and the given direct-parent flag, appended to
        /// the caller's list.
        /// </summary>
        protected async Task _GetParentsTypeWithIdentifierAsync<IdentitierType, OutType>(IQueryable<IdentitierType> query, List<TypeWithIdentifier> list, bool isDirectParent = false)
        {
            var type = typeof(OutType);
            var parentsList = await query.Select(p => new TypeWithIdentifier()
            {
                EntityType = type,
                Identifier = p,
                IsDirectParent = isDirectParent
            }).ToListAsync().ConfigureAwait(false);
            list.AddRange(parentsList);
        }

        /// <summary>
        /// Looks the entity up by DbType and the resource's identifier. A missing row comes back
        /// from _DeleteAsync as NotFound.
        /// </summary>
        public override async Task<Common.DeleteResult> DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            var dbEntity = (DbType)(await _dbContext.FindAsync(typeof(DbType), resource.GetIdentifier()).ConfigureAwait(false));
            return await _DeleteAsync(resource, dbEntity, saveChanges).ConfigureAwait(false);
        }

        /// <summary>
        /// Steps run in this order: the entity-specific delete, then related deletions, then
        /// queuing in the batch lists, then an immediate save if no batch is open. Only
        /// DbUpdateException becomes a Failed result; any other exception propagates.
        /// </summary>
        protected async Task<Common.DeleteResult> _DeleteAsync(IBaseEntity resource, DbType? dbEntity, bool saveChanges = true)
        {
            var deleteResult = new Common.DeleteResult()
            {
                Identifier = resource.GetIdentifier()
            };
            if (dbEntity != null)
            {
                try
                {
                    await _DeleteAsync(resource, dbEntity).ConfigureAwait(false);
                    await _DeleteRelatedAsync(dbEntity).ConfigureAwait(false);
                    this.batchedEntities.Add(resource);
                    this.batchedDbEntities.Add(dbEntity);
                    if (this.isBatching == false && saveChanges == true)
                    {
                        await this.EndBatch().ConfigureAwait(false);
                    }
                    deleteResult.Result = Common.DeleteResultTypes.Deleted;
                }
                catch (DbUpdateException e)
                {
                    _logger?.LogError(e, "Failed to delete entity");
                    deleteResult.Result = Common.DeleteResultTypes.Failed;
                    deleteResult.Exception = e;
                }
            }
            else
            {
                _logger?.LogDebug("Could not find entity to delete " + resource.ToString());
                deleteResult.Result = Common.DeleteResultTypes.NotFound;
            }
            return deleteResult;
        }

        /// <summary>
        /// A resource implementing IEntitySoftDelete is only flagged as deleted, so the save
        /// becomes an update. Any other resource is removed from the context.
        /// </summary>
        protected virtual Task _DeleteAsync(IBaseEntity resource, DbType dbEntity)
        {
            if (resource is IEntitySoftDelete)
            {
                // Attaching starts tracking the loaded entity, so setting Deleted afterwards is
                // written on save.
                _dbContext.Attach(dbEntity);
                dbEntity.OnUpdate();
                resource.Deleted = true;
                dbEntity.Deleted = true;
            }
            else
            {
                // Marking both objects Deleted sends EndBatch down the parent-notification path
                // for hard deletes.
                resource.EntityState = Calvora.Common.EntityState.Deleted;
                dbEntity.EntityState = Calvora.Common.EntityState.Deleted;
                _dbContext.Remove(dbEntity);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hook for subclasses to queue deletions of dependent rows before the batch is saved. The
        /// default does nothing.
        /// </summary>
        protected virtual Task _DeleteRelatedAsync(DbType dbEntity)
        {
            return Task.CompletedTask;
        }
        public void AttachIdentity(IEvvavioIdentity identity)
        {
            _AttachIdentity(identity);
        }

        /// <summary>
        /// Virtual so a subclass can pass the identity on to other objects. The base version only
        /// stores it for notifications.
        /// </summary>
        protected virtual void _AttachIdentity(IEvvavioIdentity identity)
        {
            Identity = identity;
        }
    }
}
