/*
 * Records a change to an entity as one EntityUpdate row with child rows, then optionally signals
 * the affected players. UpdateEntityByReferenceAsync picks the entity's recorded type by walking
 * its base types and serializes the entity. It hands off to UpdateEntityAsync, which uses
 * CommonUtils to find the player definitions, account groups and reference clips tied to the
 * entity. WriteToDatabaseAsync builds and saves the rows, and if a signal service was given, the
 * collected player ids are signalled afterwards. Every update goes through the shared context, and
 * each one ends in its own SaveChangesAsync call.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Text.Json;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public class BaseUpdateNotifier : IUpdateNotifierService
    {        
        protected readonly DAL.Entities.IxraNix context;
        protected readonly IRepositoryProvider repositoryProvider;
        protected readonly IUpdateSignalNotifierService updateSignalNotifierService;
        private readonly ICalvoraLogger logger;
        /// <summary>
        /// The logger and the signal service may both be null; without a signal service, updates
        /// are only written to the database.
        /// </summary>
        public BaseUpdateNotifier(DAL.Entities.IxraNix context, IRepositoryProvider repositoryProvider,
            ICalvoraLogger logger = null, IUpdateSignalNotifierService updateSignalNotifierService = null)
        {
            this.context = context;
            this.repositoryProvider = repositoryProvider;
            this.updateSignalNotifierService = updateSignalNotifierService;
            this.logger = logger;
        }
       
        /// <summary>
        /// Items are awaited one after another, and each ends in its own save, so an exception
        /// partway through leaves earlier items saved and later ones unprocessed.
        /// </summary>
        public async Task UpdateEntitiesListAsync(IEnumerable<UpdateObject> list, IEvvavioIdentity identity = null)
        {
            foreach (var item in list)
            {
                await UpdateEntityByReferenceAsync(item.Entity, identity).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Passes EntityState.Unknown and no timestamp, so the update is stamped with the current
        /// time.
        /// </summary>
        public virtual async Task UpdateEntityAsync(string entityName, object entityIdentifier)
        {
            await UpdateEntityAsync(entityName, entityIdentifier, null, null, null, null, Calvora.Common.EntityState.Unknown, null).ConfigureAwait(false);
        }

        private static Version weatherSupportedReferenceVersion = new Version(7, 2, 3, 0);
        public virtual async Task UpdateEntityAsync(string entityName, object entityIdentifier, string parentName = null, object parentIdentifier = null, IEvvavioIdentity identity = null,
            string serializedContent = null, Calvora.Common.EntityState entityState = Calvora.Common.EntityState.Unknown, DateTimeOffset? lastUpdate = null)
        {
            // relatedTypes are the kinds of related entities looked up; includeTypes are the kinds
            // eligible for the related list built below, here only ReferenceClip.
            var relatedTypes = new List<Type> { typeof(AccountGroup), typeof(PlayerDefinition) };
            var includeTypes = new List<Type> { typeof(ReferenceClip) };
            // One timestamp is fixed here so the database rows and the signal carry the same
            // value.
            if (!lastUpdate.HasValue)
            {
                lastUpdate = DateTimeOffset.Now;
            }

            // The resolved Type is both the lookup key and the reference type the related filter
            // checks against.
            var type = ReflectionUtils.GetTypeFromString(entityName, true);
            var typesWithIdentifier = await CommonUtils.GetEntitiesUsingResourceAsync(new TypeWithIdentifier { EntityType = type, Identifier = entityIdentifier, IsDirectParent = true }, repositoryProvider, relatedTypes, includeTypes).ConfigureAwait(false);
            // Logging is wrapped so that a failure to serialize the lookup result cannot stop the
            // update.
            try
            {
                logger?.Log(LogLevel.Information, "UpdateEntityAsync: Found {0} related entities for {1} with identifier {2}", typesWithIdentifier.Count, entityName, entityIdentifier);
                if (typesWithIdentifier.Count > 0)
                {
                    logger?.Log(LogLevel.Information, JsonConvert.SerializeObject(typesWithIdentifier));
                }
            }
            catch (Exception e)
            {
                logger?.Log(LogLevel.Warning, e, "Failed to log UpdateEntityAsync");
            }

            // Keeps only ReferenceClip entries whose referencing type is the updated type or one
            // of its base types, and whose referencing identifier equals this entity's identifier.
            var related = typesWithIdentifier.Where(t => t.ReferencedFrom != null && includeTypes.Contains(t.EntityType) && t.ReferencedFrom.IsAssignableFrom(type) && t.ReferencedFromIdentifier.Equals(entityIdentifier)).ToList();

            // The database write comes before the signal, so if saving throws, no signal is sent.
            await WriteToDatabaseAsync(entityName, entityIdentifier, parentName, parentIdentifier, typesWithIdentifier, identity, serializedContent, entityState, lastUpdate, related).ConfigureAwait(false);

            if (updateSignalNotifierService != null)
            {
                // Unboxing to long requires player identifiers to be boxed longs; any other boxed
                // type throws InvalidCastException.
                var playerIds = typesWithIdentifier.Where(t => t.EntityType.Equals(typeof(PlayerDefinition))).Select(t => (long)t.Identifier).ToList();
                try
                {
                    logger?.Log(LogLevel.Information, "UpdateEntityAsync: Found {0} players for {1} with identifier {2}", playerIds.Count, entityName, entityIdentifier);
                    if (playerIds.Count > 0)
                    {
                        logger?.Log(LogLevel.Information, JsonConvert.SerializeObject(playerIds));
                    }
                }
                catch (Exception e)
                {
                    logger?.Log(LogLevel.Warning, e, "Failed to log UpdateEntityAsync");
                }
                // Related entries are sent as full type name strings with their identifiers rather
                // than Type objects.
                await updateSignalNotifierService.SendSignalAsync(playerIds, entityName, entityIdentifier, parentName, parentIdentifier, lastUpdate, related.Select(t => new TypeNameWithIdentifier { EntityType = t.EntityType.FullName, Identifier = t.Identifier }).ToList()).ConfigureAwait(false);
            }
        }

        public virtual Task UpdateEntityByReferenceAsync(IBaseEntity entity, IEvvavioIdentity identity = null)
        {
            // An entity without a parent produces null parent name and identifier in the update.
            var parent = entity.GetParent();
            var type = entity.GetType();
            // Walks up the base types to the first type whose full name starts with "Calvora" and
            // whose name does not end in "vm" in any case. If no such type exists, nothing is
            // recorded or signalled.
            while (type != null && (!type.FullName.StartsWith("Calvora") || type.Name.ToLower().EndsWith("vm")))
            {
                type = type.BaseType;
            }
            if (type == null)
            {
                return Task.CompletedTask;
            }

            // If serialization fails, the error is logged and the update is still recorded, with
            // null content.
            string serializedContent = null;
            try
            {
                serializedContent = JsonConvert.SerializeObject(entity);
            }
            catch (Exception e)
            {
                logger?.LogCode(LogCode.SerializationError, type, (long)entity.GetIdentifier(), e);
            }
            // Entities that do not carry dates pass null here, which UpdateEntityAsync replaces
            // with the current time.
            var lastUpdate = (entity as IBaseEntityWithDates)?.LastUpdate;
            // The inner task is returned without being awaited here, so its exceptions surface to
            // the caller's await.
            return UpdateEntityAsync(type.FullName, entity.GetIdentifier(), parent?.ParentType.FullName, parent?.ParentIdentifier, identity, serializedContent, entity.EntityState, lastUpdate);
        }

        protected async Task WriteToDatabaseAsync(string entityName, object entityIdentifier, string parentName = null, object parentIdentifier = null, IList<TypeWithIdentifier> typesWithIdentifier = null, IEvvavioIdentity identity = null,
            string serializedContent = null, Calvora.Common.EntityState entityState = Calvora.Common.EntityState.Unknown, DateTimeOffset? lastUpdate = null, List<TypeWithIdentifier> related = null)
        {
            // When no timestamp is given, the same current time is used for the parent row and
            // every child row.
            DateTimeOffset d = lastUpdate.HasValue ? lastUpdate.GetValueOrDefault() : DateTimeOffset.Now;

            // An empty parent name is stored as null, UserId is set only for a UserIdentity, and
            // the entity state is stored as its byte value.
            var upd = new DAL.Entities.EntityUpdate
            {
                Name = entityName,
                Identifier = entityIdentifier.ToString(),
                LastUpdate = d,
                ParentName = string.IsNullOrEmpty(parentName) ? null : parentName,
                ParentIdentifier = parentIdentifier != null ? parentIdentifier.ToString() : null,
                UserId = (identity is UserIdentity) ? ((UserIdentity)identity).Id : default(long?),
                Content = serializedContent,
                Operation = (byte)entityState,
            };
            // Example: a lookup returning two PlayerDefinition entries, one AccountGroup and one
            // ReferenceClip gives two player rows and one group row, while the clip only reaches
            // the else branch and is logged.
            if (typesWithIdentifier != null)
            {
                foreach (var item in typesWithIdentifier)
                {
                    if (item.EntityType.Equals(typeof(PlayerDefinition)))
                    {
                        upd.PlayerEntityUpdates.Add(new DAL.Entities.PlayerEntityUpdate { EntityUpdate = upd, LastUpdate = d, PlayerId = (long)item.Identifier });
                    }
                    else if (item.EntityType.Equals(typeof(AccountGroup)))
                    {
                        upd.GroupAccountEntityUpdates.Add(new DAL.Entities.GroupAccountEntityUpdate { EntityUpdate = upd, LastUpdate = d, GroupAccountId = (long)item.Identifier });
                    }
                    else
                    {
                        try
                        {
                            logger?.Log(LogLevel.Information, "Got unexpected related type for {1} with identifier {2}", item.EntityType?.FullName, item.Identifier);
                            // Reaching this branch with PlayerDefinition's full name means Equals
                            // returned false for types with the same name. The log records
                            // assembly identity, load context and location of both types to show
                            // how they differ.
                            if (item.EntityType?.FullName == "Calvora.EvtaVel.Products.Player.PlayerDefinition")
                            {
                                var expected = typeof(Calvora.EvtaVel.Products.Player.PlayerDefinition);
                                var actual = item.EntityType;
                                if (logger != null)
                                {
                                    logger.Log(LogLevel.Information,
                                        "PlayerDefinition compare: equal={0} sameAsm={1} actualAqn={2} actualAlc={3} actualLoc={4} expectedAqn={5} expectedAlc={6} expectedLoc={7} handleEqual={8}",
                                        actual.Equals(expected), ReferenceEquals(actual.Assembly, expected.Assembly), actual.AssemblyQualifiedName,
                                        System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(actual.Assembly)?.Name ?? "<null>", actual.Assembly.Location, 
                                        expected.AssemblyQualifiedName, System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(expected.Assembly)?.Name ?? "<null>", expected.Assembly.Location,
                                        actual.TypeHandle.Equals(expected.TypeHandle));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger?.Log(LogLevel.Warning, e, "Failed to log WriteToDatabaseAsync");
                        }
                    }
                }
            }
            // Each related entry becomes a row holding the full type name and the identifier's
            // string form.
            if (related != null)
            {
                foreach (var item in related)
                {
                    upd.EntityUpdateRelated.Add(new DAL.Entities.EntityUpdateRelated { EntityUpdate = upd, Name = item.EntityType.FullName, Identifier = item.Identifier.ToString()});
                }
            }
            // Child rows are attached through the update's navigation collections, so adding the
            // parent lets the context track them with it.
            context.Add(upd);
            try
            {
                // Diagnostic logging for EntityUpdate and related updates
                logger?.Log(LogLevel.Information, System.Text.Json.JsonSerializer.Serialize(new
                {
                    upd.Name,
                    upd.Identifier,
                    Players = upd.PlayerEntityUpdates.Select(p => p.PlayerId),
                    Groups = upd.GroupAccountEntityUpdates.Select(g => g.GroupAccountId),
                    Related = upd.EntityUpdateRelated.Select(r => new { r.Name, r.Identifier })
                }));
            }
            catch (Exception e)
            {
                logger?.Log(LogLevel.Warning, e, "Failed to log WriteToDatabaseAsync");
            }
            // A single save writes the EntityUpdate together with its player, group and related
            // child rows.
            await context.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
