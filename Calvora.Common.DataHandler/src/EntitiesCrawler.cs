/*
 * Walks an entity graph through properties marked RelatedEntity or RelatedEntityList, filling
 * empty relations from repositories supplied by an IRepositoryProvider and recursing into whatever
 * it loads. A per-instance cache keyed by type name and identifier lets repeated references to the
 * same entity reuse one instance. The cache also records whether an entity's relations were
 * already crawled, while a processing set stops cycles within one call chain. When
 * IgnoreMissingRepositories is set, single relations without a repository are parked and filled
 * later, once an entity with that type and identifier enters the cache. Each loading step runs in
 * a retry loop that raises OnException, checks per-action and crawler-wide retry limits, and waits
 * through an IDelayer before looping. GetClosestAsync uses the same loading style to climb parent
 * links to the nearest ancestor of a requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Reflection;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    /// One instance keeps its cache, parked relations and global retry count for its whole
    /// lifetime, and nothing in this class clears them, so later crawls on the same instance see
    /// what earlier ones loaded.
    /// </summary>
    public class EntitiesCrawler
    {

        /// <summary>
        /// Keys are the full type name, an underscore and the identifier text; for example, type
        /// Ns.Item with identifier 42 gives "Ns.Item_42". AddToResults only adds keys and never
        /// replaces them, so the first instance registered under a key is the one every later
        /// lookup returns.
        /// </summary>
        private Dictionary<string, RepositoryCheckResult> _resultsDico = new Dictionary<string, RepositoryCheckResult>();
        private ILogger _logger;

        /// <summary>
        /// When false, single relations use the repository's GetAsync and lists the related
        /// repository's GetAsync instead of GetOrFetchAsync, forceUpdate has no effect and every
        /// result is marked NoUpdate.
        /// </summary>
        public bool AllowFetch { get; set; } = true;
        /// <summary>
        /// When false, a loaded single entity or list element whose IsActive is false is dropped,
        /// unless AllowedDisabledTypes contains the property's declared type (or the list's element
        /// type); Contains matches exact types, not subclasses.
        /// </summary>
        public bool AllowDisabled { get; set; } = true;
        public List<Type> AllowedDisabledTypes { get; set; } = new List<Type>();
        /// <summary>
        /// When true, a missing repository is logged and the relation left empty; when false, the
        /// InvalidOperationException raised goes through the retry loop like any other failure.
        /// </summary>
        public bool IgnoreMissingRepositories { get; set; } = false;

        /// <summary>
        /// Single relations left empty for lack of a repository, keyed by declared property type
        /// and identifier, each listing the property and owning entity to fill. AddToResults
        /// assigns the entity to all of them when a matching type and identifier is first cached,
        /// then drops the key.
        /// </summary>
        private Dictionary<(Type, object), List<(PropertyInfo, IBaseEntity)>> MissingEntities = new Dictionary<(Type, object), List<(PropertyInfo, IBaseEntity)>>();

        /// <summary>
        /// Occours when a progress event occurs.
        /// </summary>
        public event EventHandler<OnProgressEventArgs> OnProgress;
        /// <summary>
        /// Occours when an exception occours.
        /// Use the passed EventArgs to configure how to deal with the exception.
        /// </summary>
        public event EventHandler<OnExceptionEventArgs> OnException;

        /// <summary>
        /// The maximum number of retries across all actions of this crawler.
        /// </summary>
        public int MaxGlobalRetries { get; set; } = 15;
        /// <summary>
        /// The number of retries per method action. This will allow multiple retries for same actions in main methods.
        /// </summary>
        public int MaxRetriesPerAction { get; set; } = 30;
        /// <summary>
        /// Counts retries accepted by OnExceptionHandler across every method of the instance; with
        /// the default of 15, once 15 retries were accepted, the next failure that is not an
        /// EntitiesCrawlerException throws "Global max retries reached".
        /// </summary>
        private int CurrentGlobalRetries = 0;

        /// <summary>
        /// Runs first in every catch block. An EntitiesCrawlerException is rethrown as is, so a
        /// failure that already used up its retries in a nested call passes through every outer
        /// retry loop without being retried again. Any other exception is retried until the global
        /// budget is spent, at which point this method throws a new EntitiesCrawlerException itself
        /// instead of returning.
        /// </summary>
        private bool ShouldThrowException(Exception ex)
        {
            if (ex is EntitiesCrawlerException)
            {
                return true;
            }
            else if (CurrentGlobalRetries >= MaxGlobalRetries)
            {
                throw new EntitiesCrawlerException("Global max retries reached", ex);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// OnException subscribers choose the outcome by setting ShouldThrow, ShouldRetry and
        /// WaitBeforeRetry on the args. If they ask to throw or don't ask to retry, the wrapped
        /// EntitiesCrawlerException ends the whole crawl, since ShouldThrowException rethrows that
        /// type at every level. Otherwise the retry is counted and the delay runs before the caller
        /// loops again.
        /// </summary>
        protected virtual async Task<OnExceptionEventArgs> OnExceptionHandler(Exception exception, int currentRetry)
        {
            var args = new OnExceptionEventArgs(exception, currentRetry);

            OnException?.Invoke(this, args);

            if (args.ShouldThrow || !args.ShouldRetry)
            {
                throw new EntitiesCrawlerException("Failed to load related entities", exception);
            }

            // Counted only after the handler accepted the retry; a refused retry has already
            // thrown and uses no budget.
            CurrentGlobalRetries++;

            if (args.ShouldRetry)
            {
                await delayer.DelayAsync(args.WaitBeforeRetry).ConfigureAwait(false);
            }

            return args;
        }

        /// <summary>
        /// Entities whose relations are being loaded in the current call chain.
        /// LoadRelatedEntitiesAsync returns at once for a member, ending cycles such as A to B back
        /// to A, and removes the entity in a finally so a later, separate crawl can visit it again.
        /// </summary>
        private HashSet<IBaseEntity> processing = new HashSet<IBaseEntity>();

        private readonly IDelayer delayer;

        /// <summary>
        /// Without a delayer, retries wait through DefaultDelayer; without a logger, the
        /// null-conditional calls skip every debug message.
        /// </summary>
        public EntitiesCrawler(IDelayer delayer = null, ILogger logger = null)
        {
            _logger = logger;
            this.delayer = delayer ?? new DefaultDelayer();
        }

        /// <summary>
        /// Returns false when an entry exists under the entity's runtime type and identifier and
        /// its relations were already crawled, telling the caller to copy relations from the cached
        /// instance instead of loading them. Entities never cached, or cached by AddToCache or a
        /// relation load but not yet crawled, give true.
        /// </summary>
        private bool CheckBeforeUpdate(IBaseEntity entity)
        {
            RepositoryCheckResult repositoryCheckResult = null;
            _resultsDico.TryGetValue(entity.GetType().FullName + "_" + entity.GetIdentifier().ToString(), out repositoryCheckResult);

            if (repositoryCheckResult != null && repositoryCheckResult.RelatedChecked)
            {
                _logger?.LogDebug("Skipping update of entity {0} with result {1}", entity, repositoryCheckResult.UpdateResult.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks the entry under the entity's runtime type as crawled, so CheckBeforeUpdate and
        /// LoadRelatedEntityAsync skip it later. A root passed straight to LoadRelatedEntitiesAsync
        /// without AddToCache has no entry, so it stays unmarked and crawling it again loads its
        /// relations again.
        /// </summary>
        private void SetRelatedChecked(IBaseEntity entity)
        {
            var res = GetResultFromCache(entity.GetType(), entity.GetIdentifier());
            if (res != null)
            {
                res.RelatedChecked = true;
            }
        }

        /// <summary>
        /// Builds the same type-name and identifier key AddToResults uses; a lookup by a base type
        /// succeeds only if AddToResults also registered that base type.
        /// </summary>
        private RepositoryCheckResult GetResultFromCache(Type type, object identifier)
        {
            RepositoryCheckResult repositoryCheckResult = null;
            _resultsDico.TryGetValue(type.FullName + "_" + identifier.ToString(), out repositoryCheckResult);

            return repositoryCheckResult;
        }

        private IBaseEntity GetFromCache(Type type, object identifier)
        {
            var entityRes = GetResultFromCache(type, identifier);

            if (entityRes != null)
            {
                return entityRes.Entity;
            }

            return null;
        }

        public static Dictionary<IBaseEntity, List<IBaseEntity>> GetAllRelatedEntities(IBaseEntity entity, bool recursive = false, Dictionary<IBaseEntity, List<IBaseEntity>> dico = null)
        {
            return BaseEntity.GetAllRelatedEntities(entity, recursive, dico);
        }

        /// <summary>
        /// Uses one dictionary for all given entities, creating it when none is passed, so entities
        /// reachable from several roots end up under a single key set; a passed dictionary is
        /// filled and returned.
        /// </summary>
        public static Dictionary<IBaseEntity, List<IBaseEntity>> GetAllRelatedEntities(IEnumerable<IBaseEntity> entity, bool recursive = false, Dictionary<IBaseEntity, List<IBaseEntity>> dico = null)
        {
            if (dico == null)
                dico = new Dictionary<IBaseEntity, List<IBaseEntity>>();

            foreach (var e in entity)
            {
                GetAllRelatedEntities(e, recursive, dico);
            }

            return dico;
        }


        public void AddToCache(IEnumerable<IBaseEntity> entities, bool recursive = true)
        {
            foreach (var entity in entities)
            {
                AddToCache(entity, recursive);
            }
        }

        /// <summary>
        /// Seeds the cache so later crawls reuse these instances. With recursive, the keys gathered
        /// by BaseEntity.GetAllRelatedEntities are registered, and the root is added when missing
        /// from that lookup, so it is registered either way. Entries get NoUpdate and
        /// RelatedChecked false, so a later crawl still follows their relations; keys already
        /// present keep their earlier instance.
        /// </summary>
        public void AddToCache(IBaseEntity baseEntity, bool recursive = true)
        {
            Dictionary<IBaseEntity, List<IBaseEntity>> lookup;
            if (recursive)
            {
                lookup = GetAllRelatedEntities(baseEntity, true);
            }
            else
            {
                lookup = new Dictionary<IBaseEntity, List<IBaseEntity>>();
            }

            if (!lookup.ContainsKey(baseEntity))
            {
                lookup.Add(baseEntity, new List<IBaseEntity>());
            }

            foreach (var entity in lookup.Keys)
            {
                AddToResults(new RepositoryCheckResult() { Entity = entity, EntityType = entity.GetType(), Identifier = entity.GetIdentifier(), UpdateResult = UpdateResult.NoUpdate, RelatedChecked = false });
            }
        }

        /// <summary>
        /// Swaps oldElement for newElement through IList of the run-time element type called by
        /// reflection, because the list is only typed here as IEnumerable&lt;IBaseEntity&gt;; the
        /// invocation needs the list object to implement IList of that element type.
        /// </summary>
        private void ReplaceElementInList(IEnumerable<IBaseEntity> list, IBaseEntity oldElement, IBaseEntity newElement, Type type)
        {
            try
            {
                var listType = typeof(IList<>).MakeGenericType(type);
                var indexOfMethod = listType.GetMethod("IndexOf");
                var removeAtMethod = listType.GetMethod("RemoveAt");
                var insertAtMethod = listType.GetMethod("Insert");

                // The boxed index from IndexOf goes back to RemoveAt and Insert, so the new
                // element takes the old one's position and the others keep their order: [A, B, C]
                // replacing B gives [A, B', C].
                var index = indexOfMethod.Invoke(list, new object[] { oldElement });
                removeAtMethod.Invoke(list, new[] { index });
                insertAtMethod.Invoke(list, new[] { index, newElement });
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes elements whose IsActive is false through ICollection of the element type, by
        /// reflection. It does nothing for an empty list or when the element type lacks
        /// IEntityWithActivation, looked up by interface name; elements not implementing it are
        /// kept because the null-conditional result is null, not false.
        /// </summary>
        private void RemoveInactiveElementsInList(IEnumerable<IBaseEntity> list, Type type)
        {
            if (!list.Any() || type.GetInterface(nameof(IEntityWithActivation)) == null)
                return;

            var listType = typeof(ICollection<>).MakeGenericType(type);
            var removeMethod = listType.GetMethod("Remove");

            // Iterates a copy because Remove changes the list being enumerated.
            foreach (var itemToRemove in list.ToList())
            {
                if ((itemToRemove as IEntityWithActivation)?.IsActive == false)
                    removeMethod.Invoke(list, new object[] { itemToRemove });
            }
        }

        /// <summary>
        /// Crawls each root in turn with the same settings and concatenates the deleted entities
        /// each crawl reports; all roots share the cache, so later roots reuse what earlier ones
        /// loaded.
        /// </summary>
        public virtual async Task<IEnumerable<IBaseEntity>> LoadRelatedEntitiesAsync(IEnumerable<IBaseEntity> entities, IRepositoryProvider repositoryProvider, bool forceUpdate = false, List<Type> blockedTypes = null, bool isCopy = false, bool isExport = false, CancellationToken cancellationToken = default)
        {
            var deletedList = new List<IBaseEntity>();
            foreach (var entity in entities)
            {
                deletedList.AddRange(await LoadRelatedEntitiesAsync(entity, repositoryProvider, forceUpdate, blockedTypes, isCopy, isExport, cancellationToken).ConfigureAwait(false));
            }

            return deletedList;
        }

        /// <summary>
        /// Fills an entity's related properties, recursing into what it loads, and returns entities
        /// that related-list repositories reported as deleted anywhere below it. Single relations
        /// are handled before list relations, and the entity is marked crawled at the end.
        /// </summary>
        public virtual async Task<IEnumerable<IBaseEntity>> LoadRelatedEntitiesAsync(IBaseEntity entity, IRepositoryProvider repositoryProvider, bool forceUpdate = false, List<Type> blockedTypes = null, bool isCopy = false, bool isExport = false, CancellationToken cancellationToken = default)
        {
            var deletedList = new List<IBaseEntity>();

            // Reentry for an entity already higher in this chain returns an empty list; the outer
            // call finishes its relations.
            if (processing.Contains(entity))
            {
                return deletedList;
            }
            processing.Add(entity);

            try
            {
                // Raised once per entity visited, besides the events raised after each relation is
                // assigned.
                OnProgress?.Invoke(this, new OnProgressEventArgs());

                // Set only when the cache says this entity was already crawled; every marked
                // property, including Child, Single and DoNotCrawl ones, is then copied from the
                // cached instance and nothing is loaded.
                IBaseEntity entityFromCache = null;
                if (!CheckBeforeUpdate(entity))
                {
                    entityFromCache = GetFromCache(entity.GetType(), entity.GetIdentifier());
                }

                if (entityFromCache == null)
                {
                    _logger?.LogDebug("Loading related entities of {0}", entity);
                }

                var allProperties = entity.GetType().GetProperties();

                // Properties come from the runtime type, so attributes on subclass and inherited
                // properties both count.
                var props = allProperties.Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntity)));
                var relatedListProps = allProperties.Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntityList)));

                foreach (var property in props)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (entityFromCache != null)
                    {
                        property.SetValue(entity, property.GetValue(entityFromCache));
                        continue;
                    }

                    var attribute = property.GetCustomAttribute<RelatedEntity>();
                    // Child and Single relations are not followed here (GetClosestAsync climbs
                    // them), and DoNotCrawl opts a property out.
                    if (attribute.RelationType == RelationType.Child || attribute.RelationType == RelationType.Single || attribute.DoNotCrawl)
                        continue;

                    var identifierPropName = attribute.IdentifierPropertyName;
                    object identifier;
                    // Without an IdentifierPropertyName the related entity is looked up by this
                    // entity's own identifier; otherwise the named property's value serves as the
                    // foreign key.
                    if (string.IsNullOrEmpty(identifierPropName))
                    {
                        identifier = entity.GetIdentifier();
                    }
                    else
                    {
                        var idProperty = allProperties.FirstOrDefault(p => p.Name == identifierPropName);
                        identifier = idProperty.GetValue(entity);
                    }

                    // Int or long identifiers of zero or less, and null, mean no related entity;
                    // for example, a foreign key of 0 leaves the property untouched and makes no
                    // lookup.
                    if (identifier is int && (int)identifier <= 0)
                        continue;
                    if (identifier is long && (long)identifier <= 0)
                        continue;
                    if (identifier == null)
                        continue;

                    // forceUpdate reaches the repository only for Full relations, and that
                    // narrowed value is what gets passed further down, so a root crawled with
                    // forceUpdate true refreshes its Full relation B, while a Parent relation of B
                    // and everything under it are read without forcing.
                    await LoadRelatedEntityAsync(entity, property, identifier, repositoryProvider, forceUpdate && (attribute.RelationType == RelationType.Full), attribute, blockedTypes, isCopy, isExport, cancellationToken).ConfigureAwait(false);
                }

                foreach (var relatedListProp in relatedListProps)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (entityFromCache != null)
                    {
                        relatedListProp.SetValue(entity, relatedListProp.GetValue(entityFromCache));
                        continue;
                    }

                    var relatedListAttribute = relatedListProp.GetCustomAttribute<RelatedEntityList>();
                    if (relatedListAttribute.RelationType == RelationType.Child || relatedListAttribute.RelationType == RelationType.Single || relatedListAttribute.DoNotCrawl)
                        continue;

                    // List relations always read the identifier from the named property; there is
                    // no fallback to the entity's own identifier.
                    var identifierPropName = relatedListAttribute.IdentifierPropertyName;
                    var idProperty = allProperties.FirstOrDefault(p => p.Name == identifierPropName);
                    object identifier = idProperty.GetValue(entity);

                    deletedList.AddRange(await LoadRelatedEntityListAsync(entity, relatedListProp, identifier, repositoryProvider, forceUpdate && (relatedListAttribute.RelationType == RelationType.Full), relatedListAttribute.RelationType, blockedTypes, isCopy, isExport, cancellationToken).ConfigureAwait(false));
                }

                // Reached only when every relation finished without throwing, so a cancelled or
                // failed crawl leaves the entry unmarked and a later crawl tries again.
                SetRelatedChecked(entity);

                return deletedList;
            }
            finally
            {
                processing.Remove(entity);
            }
        }

        /// <summary>
        /// Registers a result under the entity's runtime type and under each base type carrying an
        /// attribute whose simple name is KnownTypeAttribute, walking up until BaseEntity,
        /// LinkBaseEntity or object. For Derived : Base, with Base marked and derived from
        /// BaseEntity, identifier 7 gives "Ns.Derived_7" and "Ns.Base_7", so a property declared as
        /// Base finds it. A null entity registers nothing.
        /// </summary>
        private void AddToResults(RepositoryCheckResult result)
        {
            bool first = true;
            for (Type t = result.Entity?.GetType(); t != null && (t != typeof(BaseEntity) && t != typeof(LinkBaseEntity) && t != typeof(object)); t = t.BaseType)
            {
                if (!first && !t.CustomAttributes.Any(a => a.AttributeType.Name == "KnownTypeAttribute"))
                {
                    continue;
                }
                var resultIdentifier = t.FullName + "_" + result.Identifier.ToString();

                if (!_resultsDico.ContainsKey(resultIdentifier))
                {
                    _resultsDico.Add(resultIdentifier, result);
                    // Parked relations were keyed by declared property type, so one parked as
                    // (Base, 7) is released here when Derived with identifier 7 is registered
                    // through its Base key; identifiers compare with Equals.
                    var key = new ValueTuple<Type, object>(t, result.Identifier);

                    if (MissingEntities.ContainsKey(key))
                    {
                        foreach (var value in MissingEntities[key])
                        {
                            // Item1 is the waiting property and Item2 the entity that owns it.
                            value.Item1.SetValue(value.Item2, result.Entity);
                        }
                        MissingEntities.Remove(key);
                    }
                }
                first = false;
            }
        }

        private void AddToResults(IBaseEntity entity, UpdateResult result)
        {
            AddToResults(new RepositoryCheckResult() { Entity = entity, UpdateResult = result, EntityType = entity.GetType(), Identifier = entity.GetIdentifier() });
        }

        /// <summary>
        /// Resolves one single relation inside a retry loop. An empty property that passes the
        /// filters is filled from the cache, or else from the repository; a property already
        /// holding an entity only has it registered. Either way a resolved entity is crawled
        /// further unless its cache entry says that was already done.
        /// </summary>
        protected virtual async Task LoadRelatedEntityAsync(IBaseEntity entity, PropertyInfo property, object identifier,
            IRepositoryProvider repositoryProvider, bool forceUpdate, RelatedEntity attribute, List<Type> blockedTypes, bool isCopy, bool isExport, CancellationToken cancellationToken)
        {
            int currentRetries = 0;
            // Read once before the loop: if a failure comes after the entity was assigned, related
            // is no longer null, so the retry skips the lookup and only re-registers and re-crawls
            // it.
            var related = (IBaseEntity)property.GetValue(entity);

            while (true)
            {
                try
                {
                    var skipCheckRelated = false;
                    // LinkSingle relations are never looked up here, only registered when already
                    // set.
                    if (attribute.RelationType != RelationType.LinkSingle && related == null)
                    {
                        // Skipped when the declared type is a blocked type or derives from one, or
                        // when a copy or export is under way and the type is marked
                        // CopyRestriction.Never; the property then stays null and nothing below
                        // runs.
                        if ((blockedTypes == null || !blockedTypes.Any(t => t.IsAssignableFrom(property.PropertyType)))
                            && !(isCopy && (property.PropertyType?.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction == CopyRestriction.Never))
                            && !(isExport && (property.PropertyType?.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction == CopyRestriction.Never)))
                        {
                            // Looked up by declared property type, so a cached subclass is found
                            // only through its KnownType base key.
                            var cachedResult = GetResultFromCache(property.PropertyType, identifier);
                            if (cachedResult != null)
                            {
                                related = cachedResult.Entity;
                                // A cache hit already crawled is not crawled again; one that was
                                // only registered is.
                                skipCheckRelated = cachedResult.RelatedChecked;
                            }
                            else
                            {
                                var repository = repositoryProvider.GetRepository(property.PropertyType);
                                if (repository == null && !IgnoreMissingRepositories)
                                {
                                    throw new InvalidOperationException($"Missing repository for {property.PropertyType.Name}");
                                }
                                else if (repository == null)
                                {
                                    // Parked so a later AddToResults for this type and identifier
                                    // fills the property; the break leaves without retrying or
                                    // crawling.
                                    AddToMissingEntities(property, identifier, entity);
                                    _logger?.LogDebug($"Missing repository for {property.PropertyType.Name}");
                                    break;
                                }
                                RepositoryCheckResult result;
                                // Session-based relations ignore the identifier and take the
                                // repository's session entity; none leaves the property empty.
                                if (attribute.SessionBased)
                                {
                                    var sessionResult = await repository.GetFromSessionAsync(cancellationToken).ConfigureAwait(false);
                                    if (sessionResult == null)
                                        break;

                                    result = new RepositoryCheckResult
                                    {
                                        Entity = sessionResult,
                                        Identifier = sessionResult.GetIdentifier(),
                                        UpdateResult = UpdateResult.NoUpdate,
                                        EntityType = property.PropertyType
                                    };
                                }
                                else
                                {
                                    if (AllowFetch)
                                    {
                                        result = await repository.GetOrFetchAsync(identifier, forceUpdate, cancellationToken).ConfigureAwait(false);
                                    }
                                    else
                                    {
                                        result = new RepositoryCheckResult()
                                        {
                                            Entity = await repository.GetAsync(identifier, cancellationToken).ConfigureAwait(false),
                                            Identifier = identifier,
                                            UpdateResult = UpdateResult.NoUpdate,
                                            EntityType = property.PropertyType
                                        };
                                    }
                                }

                                // An inactive entity is dropped before it is cached or assigned,
                                // so the property stays null and a later crawl asks the repository
                                // again.
                                if (!AllowDisabled)
                                {
                                    if ((result.Entity as IEntityWithActivation)?.IsActive == false && !AllowedDisabledTypes.Contains(property.PropertyType))
                                    {
                                        break;
                                    }
                                }
                                // Existing keys are kept, so if the runtime type's key already
                                // held another instance, the property still gets result.Entity
                                // while the cache keeps the earlier one.
                                AddToResults(result);
                                related = result.Entity;
                            }
                            property.SetValue(entity, related);
                            OnProgress?.Invoke(this, new OnProgressEventArgs());
                        }
                    }
                    else if (related != null)
                    {
                        AddToResults(related, UpdateResult.NoUpdate); //adds the found entity to cache to prevent errors
                    }


                    if (related != null && !skipCheckRelated)
                    {
                        // Nested crawls pass isExport as false, so Never only stops exported
                        // relations of the entity handed to the public method. For copies it
                        // applies at every depth.
                        await LoadRelatedEntitiesAsync(related, repositoryProvider, forceUpdate, blockedTypes, isCopy, false, cancellationToken).ConfigureAwait(false);
                    }
                    break;
                }
                catch (Exception e)
                {
                    // Crawler exceptions and a spent global budget end the loop before the
                    // per-action count is checked; with the defaults of 15 global and 30 per
                    // action, the global limit stops a run of failures first.
                    if (ShouldThrowException(e))
                        throw;

                    currentRetries++;
                    // The counter rises before the check, so the failure following
                    // MaxRetriesPerAction retries throws; with 30, that is the 31st failure.
                    if (currentRetries > MaxRetriesPerAction)
                        throw new EntitiesCrawlerException($"Failed maximum retries on {nameof(LoadRelatedEntityAsync)} for entity {entity}", e);

                    await OnExceptionHandler(e, currentRetries).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Several owners can wait on the same type and identifier, and each gets the entity when
        /// it arrives.
        /// </summary>
        private void AddToMissingEntities(PropertyInfo property, object identifier, IBaseEntity entity)
        {
            var key = (property.PropertyType, identifier);
            List<(PropertyInfo, IBaseEntity)> list;
            if (!MissingEntities.TryGetValue(key, out list)) { list = new List<(PropertyInfo, IBaseEntity)>(); MissingEntities.Add(key, list); }
            list.Add((property, entity));
        }

        /// <summary>
        /// Resolves one list relation inside a retry loop and returns the deleted entities it
        /// reports. A null or empty list is loaded from the related repository chosen by owner type
        /// and property type; a list with elements is kept as it is. Either way, elements are then
        /// matched against the cache so shared entities become one instance, and every element is
        /// crawled.
        /// </summary>
        protected async virtual Task<IEnumerable<IBaseEntity>> LoadRelatedEntityListAsync(IBaseEntity entity, PropertyInfo property, object identifier, IRepositoryProvider repositoryProvider, bool forceUpdate, RelationType relationType, List<Type> blockedTypes, bool isCopy, bool isExport, CancellationToken cancellationToken)
        {
            int currentRetries = 0;
            var deletedList = new List<IBaseEntity>();

            while (true)
            {
                try
                {
                    var list = property.GetValue(entity) as IEnumerable<IBaseEntity>;

                    // The element type is the property type's first generic argument, as in
                    // List<T>.
                    var typeOfList = property.PropertyType.GetGenericArguments()[0];

                    // Stays NoUpdate unless GetOrFetchAsync reports otherwise; each newly cached
                    // element below is stamped with it.
                    var updateResult = UpdateResult.NoUpdate;
                    // Same empty-property, blocked-type and copy or export filters as single
                    // relations, applied to the element type.
                    if (relationType != RelationType.LinkSingle && (list == null || list.Count() == 0) && (blockedTypes == null || !blockedTypes.Any(t => t.IsAssignableFrom(typeOfList)))
                        && !(isCopy && (typeOfList?.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction == CopyRestriction.Never))
                        && !(isExport && (typeOfList?.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction == CopyRestriction.Never)))
                    {
                        var repositoryRelated = repositoryProvider.GetRepositoryRelated(entity.GetType(), property.PropertyType);
                        if (repositoryRelated == null && !IgnoreMissingRepositories)
                        {
                            throw new InvalidOperationException($"Missing repository for {typeOfList.Name} of {entity.GetType().Name}");
                        }
                        else if (repositoryRelated == null)
                        {
                            _logger?.LogDebug($"Missing repository for {typeOfList.Name} of {entity.GetType().Name}");
                            // Unlike single relations, a list with no repository is not parked and
                            // stays as it was.
                            return deletedList;
                        }
                        RepositoryRelatedCheckResult result;
                        if (AllowFetch)
                        {
                            result = await repositoryRelated.GetOrFetchAsync(identifier, forceUpdate, cancellationToken).ConfigureAwait(false);
                            updateResult = result.UpdateResult;
                        }
                        else
                        {
                            result = new RepositoryRelatedCheckResult()
                            {
                                List = await repositoryRelated.GetAsync(identifier, cancellationToken).ConfigureAwait(false),
                                UpdateResult = UpdateResult.NoUpdate,
                                DeletedList = new List<IBaseEntity>()
                            };
                        }
                        list = result.List;

                        // The exemption is checked here against the element type, while activation
                        // is checked per element inside the removal.
                        if (!AllowDisabled && !AllowedDisabledTypes.Contains(typeOfList))
                        {
                            RemoveInactiveElementsInList(list, typeOfList);
                        }

                        // Deleted entities come only from GetOrFetchAsync; the GetAsync branch
                        // supplies an empty list.
                        deletedList.AddRange(result.DeletedList);
                        property.SetValue(entity, list);
                        OnProgress?.Invoke(this, new OnProgressEventArgs());
                    }

                    if (list == null)
                        return deletedList;

                    // Loops over a copy because ReplaceElementInList edits the list: [A#1, B#2]
                    // with "Ns.Elem_2" cached as B' becomes [A#1, B'], and A is registered under
                    // its runtime type.
                    foreach (var e in list.ToList())
                    {
                        var type = e.GetType();
                        var userFullType = typeOfList;
                        // Elements whose runtime type or a base class carries IndependentAttribute
                        // (inherit is true) are looked up by runtime type; others by the element
                        // type, which finds them only through AddToResults' base type keys.
                        if (type.GetCustomAttribute<IndependentAttribute>(true) != null)
                        {
                            userFullType = type;
                        }
                        var cachedResult = GetResultFromCache(userFullType, e.GetIdentifier());

                        if (cachedResult != null)
                        {
                            // When the cached entry is the element itself, this removes and
                            // reinserts it at the same position.
                            ReplaceElementInList(list, e, cachedResult.Entity, typeOfList);
                        }
                        else
                        {
                            AddToResults(new RepositoryCheckResult() { Entity = e, EntityType = e.GetType(), Identifier = e.GetIdentifier(), UpdateResult = updateResult }); //adds the found entity to cache to prevent errors
                        }
                    }

                    // Cached elements whose relations were already crawled only copy them from the
                    // cache entry.
                    foreach (var relatedEntity in list.ToList())
                    {
                        deletedList.AddRange(await LoadRelatedEntitiesAsync(relatedEntity, repositoryProvider, forceUpdate, blockedTypes, isCopy, false, cancellationToken).ConfigureAwait(false));
                    }

                    return deletedList;
                }
                catch (Exception e)
                {
                    if (ShouldThrowException(e))
                        throw;

                    currentRetries++;
                    if (currentRetries > MaxRetriesPerAction)
                        throw new EntitiesCrawlerException($"Failed maximum retries on {nameof(LoadRelatedEntityListAsync)} for entity {entity}", e);

                    await OnExceptionHandler(e, currentRetries).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Climbs relation links from entity until it reaches one assignable to ClosestType and
        /// returns it. Returns null when a step finds no usable relation or nothing loads. Each
        /// step loads only the chosen property, without filters or a nested crawl, then recurses on
        /// the loaded value.
        /// </summary>
        public async Task<ClosestType> GetClosestAsync<ClosestType>(IBaseEntity entity, IRepositoryProvider repositoryProvider) where ClosestType : class, IBaseEntity
        {
            OnProgress?.Invoke(this, new OnProgressEventArgs());

            int currentRetries = 0;
            while (true)
            {
                try
                {
                    var properties = entity.GetType().GetProperties();
                    var props = properties.Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntity)));
                    RelatedEntity relatedAttribute = null;
                    PropertyInfo property = null;

                    foreach (var currentProp in props)
                    {
                        var attr = currentProp.GetCustomAttribute<RelatedEntity>();
                        // Child relations, and Parent relations to the type looked for (a
                        // clip's playlist), are preferred as the parent link and Single is the
                        // fallback. When several properties match, the last one wins: the base
                        // class's come last, so a playlist clip's own playlist wins over the
                        // playlist it shows.
                        if (attr.RelationType == RelationType.Child || (attr.RelationType == RelationType.Parent && typeof(ClosestType).IsAssignableFrom(currentProp.PropertyType)))
                        {
                            property = currentProp;
                            relatedAttribute = attr;
                        }

                    }
                    // Single relations are considered only when no Child or matching Parent
                    // relation exists; again the last match wins.
                    if (property == null)
                    {
                        foreach (var currentProp in props)
                        {
                            var attr = currentProp.GetCustomAttribute<RelatedEntity>();
                            if (attr.RelationType == RelationType.Single)
                            {
                                property = currentProp;
                                relatedAttribute = attr;
                            }
                        }
                    }

                    if (relatedAttribute != null)
                    {
                        var identifierPropName = relatedAttribute.IdentifierPropertyName;
                        object identifier;
                        if (string.IsNullOrEmpty(identifierPropName))
                        {
                            identifier = entity.GetIdentifier();
                        }
                        else
                        {
                            var idProperty = properties.FirstOrDefault(p => p.Name == identifierPropName);
                            identifier = idProperty.GetValue(entity);
                        }

                        // Stops with null only when the property is empty and the identifier is
                        // missing, zero or negative; a property already holding a value is
                        // followed even without an identifier.
                        if (property.GetValue(entity) == null && ((identifier is int && (int)identifier <= 0) || (identifier is long && (long)identifier <= 0) || (identifier == null)))
                            return null;

                        // forceUpdate is false, so the climb reads through GetOrFetchAsync or
                        // GetAsync without forcing a refresh.
                        await LoadParentRelatedEntityAsync(entity, property, identifier, repositoryProvider, false, relatedAttribute).ConfigureAwait(false);

                        if (property.GetValue(entity) is IBaseEntity parent)
                        {
                            if (typeof(ClosestType).IsAssignableFrom(parent.GetType()))
                            {
                                return parent as ClosestType;
                            }
                            else
                            {
                                // The recursive call starts its own retry loop and counter for the
                                // parent, while the global retry budget stays shared.
                                return await GetClosestAsync<ClosestType>(parent, repositoryProvider).ConfigureAwait(false);
                            }
                        }
                    }

                    return null;
                }
                catch (Exception e)
                {
                    if (ShouldThrowException(e))
                        throw;

                    currentRetries++;
                    if (currentRetries > MaxRetriesPerAction)
                        throw new EntitiesCrawlerException($"Failed maximum retries on {nameof(GetClosestAsync)} for entity {entity}", e);

                    await OnExceptionHandler(e, currentRetries).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Loads one relation for GetClosestAsync. Compared with LoadRelatedEntityAsync it skips
        /// the cache lookup, type filters and the disabled check, and it does not crawl the result:
        /// an empty, non-LinkSingle property goes straight to the repository, and the result is
        /// cached and assigned.
        /// </summary>
        protected virtual async Task LoadParentRelatedEntityAsync(IBaseEntity entity, PropertyInfo property, object identifier,
            IRepositoryProvider repositoryProvider, bool forceUpdate, RelatedEntity attribute, bool loadRelated = false, CancellationToken cancellationToken = default)
        {
            int currentRetries = 0;

            while (true)
            {
                try
                {
                    var related = (IBaseEntity)property.GetValue(entity);

                    if (attribute.RelationType != RelationType.LinkSingle && related == null)
                    {
                        var repository = repositoryProvider.GetRepository(property.PropertyType);
                        if (repository == null && !IgnoreMissingRepositories)
                        {
                            throw new InvalidOperationException($"Missing repository for {property.PropertyType.Name}");
                        }
                        else if (repository == null)
                        {
                            AddToMissingEntities(property, identifier, entity);
                            _logger?.LogDebug($"Missing repository for {property.PropertyType.Name}");
                            return;
                        }
                        RepositoryCheckResult result;
                        if (attribute.SessionBased)
                        {
                            var sessionResult = await repository.GetFromSessionAsync(cancellationToken).ConfigureAwait(false);
                            // No session entity leaves the property empty and ends the loop.
                            if (sessionResult == null)
                                break;

                            result = new RepositoryCheckResult
                            {
                                Entity = sessionResult,
                                Identifier = sessionResult.GetIdentifier(),
                                UpdateResult = UpdateResult.NoUpdate,
                                EntityType = property.PropertyType
                            };
                        }
                        else
                        {
                            if (AllowFetch)
                            {
                                result = await repository.GetOrFetchAsync(identifier, forceUpdate, cancellationToken).ConfigureAwait(false);
                            }
                            else
                            {
                                result = new RepositoryCheckResult()
                                {
                                    Entity = await repository.GetAsync(identifier, cancellationToken).ConfigureAwait(false),
                                    Identifier = identifier,
                                    UpdateResult = UpdateResult.NoUpdate,
                                    EntityType = property.PropertyType
                                };
                            }
                        }

                        // An entry already under the key is kept, so a fetched instance is
                        // assigned to the property here but does not replace one cached earlier.
                        AddToResults(result);
                        related = result.Entity;
                        property.SetValue(entity, related);
                        OnProgress?.Invoke(this, new OnProgressEventArgs());

                    }
                    else if (related != null)
                    {
                        AddToResults(related, UpdateResult.NoUpdate); //adds the found entity to cache to prevent errors
                    }
                    break;
                }
                catch (Exception e)
                {
                    if (ShouldThrowException(e))
                        throw;

                    currentRetries++;
                    if (currentRetries > MaxRetriesPerAction)
                        throw new EntitiesCrawlerException($"Failed maximum retries on {nameof(LoadParentRelatedEntityAsync)} for entity {entity}", e);

                    await OnExceptionHandler(e, currentRetries).ConfigureAwait(false);
                }
            }
        }
    }
}
