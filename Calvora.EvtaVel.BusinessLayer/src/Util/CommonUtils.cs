/*
 * Gathers business-layer helpers built on the repository provider, Entity Framework and
 * AutoMapper. The resource walk starts at GetEntitiesUsingResourceAsync, which seeds a result list
 * and recurses through the private overload. That overload resolves each entity's repository,
 * loads its parents and records entities whose type is a stop type. The Get*UsingResourceAsync
 * wrappers each fix one stop type. The remaining members set Entity Framework states over entity
 * graphs, merge child collections into Added, Modified and Deleted states, filter entity-update
 * records, persist user fields and build a data-group path string.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.EvtaVel.BusinessLayer.Util
{
    public static class CommonUtils
    {
        #region Private Members
        #endregion

        #region Properties
        public static long EvvavioGroupId => Calvora.Common.Utils.CommonUtils.EvvavioGroupId;
        #endregion

        #region Public Methods
        public static async Task<IList<TypeWithIdentifier>> GetAccountGroupUsingResourceAsync(string entityName, object entityIdentifier, IRepositoryProvider repositoryProvider)
        {
            return await _GetEntitiesUsingResourceAsync<Calvora.Common.AccountGroup>(new()
            {
                EntityType = Calvora.Common.ReflectionUtils.GetTypeFromString(entityName, true),
                Identifier = entityIdentifier,
                IsDirectParent = true
            }, repositoryProvider).ConfigureAwait(false);
        }

        /// <summary>
        /// Each collected identifier is unboxed to long, so an identifier boxed as any other type
        /// throws InvalidCastException.
        /// </summary>
        public static async Task<IList<long>> GetClipIdsUsingResourceAsync(string entityName, object entityIdentifier, IRepositoryProvider repositoryProvider)
        {
            return
                (
                    await _GetEntitiesUsingResourceAsync<Clip>
                    (new()
                        {
                            EntityType = Calvora.Common.ReflectionUtils.GetTypeFromString(entityName, true),
                            Identifier = entityIdentifier,
                            IsDirectParent = true
                        }, repositoryProvider)
                        .ConfigureAwait(false)
                )
                .Select(c => (long)c.Identifier)
                .ToList();
        }

        /// <summary>
        /// Same walk as the clip helper, stopping at PlayerDefinition and unboxing each identifier
        /// to long.
        /// </summary>
        public static async Task<IList<long>> GetPlayerIdsUsingResourceAsync(string entityName, object entityIdentifier, IRepositoryProvider repositoryProvider)
        {
            return
                (
                    await _GetEntitiesUsingResourceAsync<Calvora.EvtaVel.Products.Player.PlayerDefinition>
                        (
                        new()
                        {
                            EntityType = Calvora.Common.ReflectionUtils.GetTypeFromString(entityName, true),
                            Identifier = entityIdentifier,
                            IsDirectParent = true
                        }, repositoryProvider).ConfigureAwait(false)
                )
                .Select(p => (long)p.Identifier)
                .ToList();
        }

        /// <summary>
        /// Resolves the repository through the string overload of GetRepository, so entityName must
        /// be a full type name. Throws when no repository or no entity is found; otherwise returns
        /// whatever the entity's GetParent reports.
        /// </summary>
        public static async Task<ParentDefinition> GetDirectParent(string entityName, object entityIdentifier, IRepositoryProvider repositoryProvider)
        {
            IRepository<IBaseEntity> repository = repositoryProvider.GetRepository(entityName);

            if (repository is null)
            {
                throw new InvalidOperationException($"Repositoty not found for {entityName}");
            }

            var entity = await repository.GetAsync(entityIdentifier).ConfigureAwait(false);

            if (entity is null)
            {
                throw new InvalidOperationException($"Entity not found {entityName} with identifier {entityIdentifier.ToString()}");
            }

            return entity.GetParent();
        }

        /// <summary>
        /// stopAtTypes must not be null, because the walk calls Contains on it. Results accumulate
        /// depth-first in the order reached. Entities of stop types are recorded at most once per
        /// type and identifier; entities of includeAdditionalTypes are recorded on every visit.
        /// </summary>
        public static async Task<IList<TypeWithIdentifier>> GetEntitiesUsingResourceAsync(TypeWithIdentifier typeWithIdentifier,
                                                                                          IRepositoryProvider repositoryProvider,
                                                                                          ICollection<Type> stopAtTypes,
                                                                                          ICollection<Type> includeAdditionalTypes = null)
        {
            List<TypeWithIdentifier> ReturnResult = new();
            await _GetEntitiesUsingResourceAsync(typeWithIdentifier, repositoryProvider, ReturnResult, stopAtTypes, includeAdditionalTypes, true).ConfigureAwait(false);
            return ReturnResult;
        }

        /// <summary>
        /// The generic argument is used only as the single stop type.
        /// </summary>
        private static Task<IList<TypeWithIdentifier>> _GetEntitiesUsingResourceAsync<stopAtType>(TypeWithIdentifier typeWithIdentifier, IRepositoryProvider repositoryProvider)
        {
            return GetEntitiesUsingResourceAsync(typeWithIdentifier, repositoryProvider, new List<Type>() { typeof(stopAtType) });
        }

        private static async Task _GetEntitiesUsingResourceAsync(TypeWithIdentifier typeWithIdentifier,
                                                                 IRepositoryProvider repositoryProvider,
                                                                 IList<TypeWithIdentifier> list,
                                                                 ICollection<Type> stopAtTypes,
                                                                 ICollection<Type> includeAdditionalTypes = null,
                                                                 bool firstRun = false)
        {
            // On the first run the root is forced to count as a direct parent for the walk, and
            // the finally block restores the caller's flag.
            bool wasDirectParent = typeWithIdentifier.IsDirectParent;

            if (firstRun)
            {
                typeWithIdentifier.IsDirectParent = true;
            }

            try
            {
                IRepository<IBaseEntity> repository = repositoryProvider.GetRepository(typeWithIdentifier.EntityType);

                if (repository is null)
                {
                    throw new InvalidOperationException($"Repositoty not found for {typeWithIdentifier.EntityType.FullName}");
                }

                IList<TypeWithIdentifier> parents = await repository.GetParentsTypeWithIdentifierAsync(typeWithIdentifier.Identifier, stopAtTypes).ConfigureAwait(false);

                // An entity is recorded when its repository's type is a stop type and none of its
                // returned parents has that same type. In a chain of same-typed entities, the walk
                // therefore continues past inner ones. The comparison uses repository.Type, which
                // can be a base-type repository found by the provider's base-class fallback.
                if (stopAtTypes.Contains(repository.Type) && !parents.Select(t => t.EntityType).ToList().Any(t => t.Equals(repository.Type)))
                {
                    if (!list.Any(t => t.EntityType == typeWithIdentifier.EntityType && t.Identifier.Equals(typeWithIdentifier.Identifier)))
                    {
                        list.Add(typeWithIdentifier);
                    }

                    return;
                }

                foreach (var parent in parents)
                {
                    // Parent objects are mutated: once a node is not a direct parent, every
                    // ancestor reached through it is flagged as not direct either.
                    if (!typeWithIdentifier.IsDirectParent)
                    {
                        parent.IsDirectParent = false;
                    }

                    // Additional-type entries are added without a duplicate check, and recursion
                    // still continues through them.
                    if (includeAdditionalTypes?.Contains(parent.EntityType) == true)
                    {
                        list.Add(parent);
                    }

                    // Parents are visited one after another, so repository calls never overlap.
                    await _GetEntitiesUsingResourceAsync(parent, repositoryProvider, list, stopAtTypes, includeAdditionalTypes, false).ConfigureAwait(false);
                }
            }
            finally
            {
                if (firstRun)
                {
                    typeWithIdentifier.IsDirectParent = wasDirectParent;
                }
            }
        }

        /// <summary>
        /// Handles one node of a ChangeTracker.TrackGraph traversal; entities that are not
        /// IBaseEntity are left alone. An explicit EntityState is converted directly. An Unknown
        /// state with a positive int or long, or a non-empty string identifier, copies the state of
        /// the entry it was reached from. The same case at the root returns with the entity still
        /// Detached, so EF does not traverse its children. Any other Unknown entity, such as one
        /// with identifier 0, becomes Added.
        /// </summary>
        public static void SetEntityState(EntityEntryGraphNode entityEntry)
        {
            if (!(entityEntry.Entry.Entity is IBaseEntity)) return;

            var entity = entityEntry.Entry.Entity as IBaseEntity;

            var newState = NorleTroEntity.CommonStateToEntityFrameworkState(entity.EntityState);

            if (entity.EntityState == EntityState.Unknown)
            {
                object identifier = entity.GetIdentifier();

                if ((identifier is int && (int)identifier > 0) ||
                    (identifier is long && (long)identifier > 0) ||
                    (identifier is string && !string.IsNullOrEmpty(identifier as string)))
                {
                    if (entityEntry.SourceEntry is not null)
                    {
                        newState = entityEntry.SourceEntry.State;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    newState = Microsoft.EntityFrameworkCore.EntityState.Added;
                }
            }

            entityEntry.Entry.State = newState;
        }

        /// <summary>
        /// Calls SetEntityState for every EntityEntry and returns true if it was the first time it was called, emulating an EntityEntry collection
        /// </summary>
        public static bool SetEntityState(EntityEntryGraphNode<List<IBaseEntity>> entityEntry)
        {
            // Callback for the stateful TrackGraph overload, where the shared list records
            // processed entities. Returning false stops traversal below this node. Duplicates are
            // skipped, either as the same instance or, for positive long and non-empty string
            // identifiers, as the same runtime type with an equal identifier.
            if (!(entityEntry.Entry.Entity is IBaseEntity)) return false;

            var entity = entityEntry.Entry.Entity as IBaseEntity;

            var nodeState = entityEntry.NodeState;

            if (nodeState.Contains(entity)) return false;

            var identifier = entity.GetIdentifier();

            if ((identifier is long && (long)identifier > 0) || (identifier is string && !string.IsNullOrEmpty(identifier as string)))
            {
                if (entityEntry.NodeState.Any(e => e.GetType() == entity.GetType()
                                                && e.GetIdentifier().Equals(entity.GetIdentifier())))
                {
                    return false;
                }
            }

            var newState = NorleTroEntity.CommonStateToEntityFrameworkState(entity.EntityState);

            if (entity.EntityState == EntityState.Unknown)
            {
                // Unlike the single-node overload, an Unknown entity with an identifier always
                // becomes Modified, whatever state its source entry has.
                if ((identifier is int && (int)identifier > 0) || (identifier is long && (long)identifier > 0) || (identifier is string && !string.IsNullOrEmpty((string)identifier)))
                {
                    // Id is already set, newState is Modified
                    newState = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
                else
                {
                    newState = Microsoft.EntityFrameworkCore.EntityState.Added;
                }
            }

            entityEntry.Entry.State = newState;
            // The entity is recorded even when Detached, so a later encounter is treated as a
            // duplicate.
            nodeState.Add(entity);

            // A Detached entity is not traversed further.
            if (newState == Microsoft.EntityFrameworkCore.EntityState.Detached) return false;

            return true;
        }

        public static ChildType ConvertParentToChild<ParentType, ChildType>(IMapper mapper, ParentType parent)
            where ParentType : class
        {
            // A null parent yields default(ChildType) without calling the mapper.
            if (parent == null) return default;

            return mapper.Map<ParentType, ChildType>(parent);
        }

        /// <summary>
        /// Elements with an explicit state keep it. Unknown elements become Modified when the old
        /// list holds an equal identifier, otherwise Added. Old items missing from the new list are
        /// appended and marked Deleted. Example: old {1, 2} and new {2, 3}, both Unknown, give [2
        /// Modified, 3 Added, 1 Deleted]. States are set on the passed objects themselves.
        /// </summary>
        public static ICollection<T> MergeList<T>(ICollection<T> oldList, ICollection<T> newList)
            where T : IBaseEntity
        {
            List<T> outputList = new();

            foreach (T element in newList)
            {
                if (element.EntityState == EntityState.Unknown)
                {
                    if (oldList.Any(e => e.GetIdentifier().Equals(element.GetIdentifier())))
                    {
                        // Id is already set, newState is Modified
                        element.EntityState = EntityState.Modified;
                    }
                    else
                    {
                        element.EntityState = EntityState.Added;
                    }
                }

                outputList.Add(element);
            }

            foreach (var removedItem in oldList.Where(e => !newList.Any(element => e.GetIdentifier().Equals(element.GetIdentifier()))))
            {
                outputList.Add(removedItem);
                removedItem.EntityState = EntityState.Deleted;
            }

            return outputList;
        }

        public static async Task<IEnumerable<Calvora.Common.EntityUpdate>> GetEntityUpdates(IxraNix context, IMapper mapper, IEnumerable<long> accountGroups,
                                                                                             DateTimeOffset from, DateTimeOffset to, string filter = "")
        {
            // The window is half-open, from inclusive and to exclusive. A record qualifies when
            // any of its group-account links is in accountGroups.
            var UpdateEntityUpdates = await context.EntityUpdates.Include(e => e.User)
                                                      .Where(u => from <= u.LastUpdate &&
                                                                  u.LastUpdate < to &&
                                                                  u.GroupAccountEntityUpdates.Any(g => accountGroups.Contains(g.GroupAccountId))).ToListAsync().ConfigureAwait(false);

            // Filtering runs in memory after the query because JsonContainsFilter cannot be
            // translated to SQL. A null or empty filter keeps every record; otherwise records with
            // null Content are dropped.
            var FilteredEntityUpdates = UpdateEntityUpdates.Where(u => string.IsNullOrEmpty(filter) ||
                                                                       (u.Content is not null && JsonContainsFilter(u.Content, filter))).ToList();

            List<Calvora.Common.EntityUpdate> OutputEntityUpdates = new();

            foreach (var EntityUpdate in FilteredEntityUpdates)
            {
                OutputEntityUpdates.Add(mapper.Map<Calvora.Common.EntityUpdate>(EntityUpdate));
            }

            return OutputEntityUpdates;
        }

        /// <summary>
        /// Reads the JSON token by token and stops at the first match. Only string, number and
        /// boolean values are compared, as case-insensitive substrings, so property names never
        /// match.
        /// </summary>
        private static bool JsonContainsFilter(string content, string filter)
        {
            var retValue = false;
            using var reader = new JsonTextReader(new StringReader(content));

            while (reader.Read() && !retValue)
            {
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Float ||
                    reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.Boolean)
                    {
                        retValue = reader.Value.ToString().IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
                    }
                }
            }

            return retValue;
        }

        public static async Task<string> GetEmailBody(HttpClient httpClient, string emailBodyContentURL)
        {
            using var response = await httpClient.GetAsync(emailBodyContentURL).ConfigureAwait(false);
            // A non-success status throws HttpRequestException before the body is read.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public static bool IsValidEmail(string sendTo)
        {
            try
            {
                var addr = new MailAddress(sendTo);
                return addr.Address == sendTo;
            }
            catch
            {
                return false;
            }
        }

        public static async Task AssignRoleToUser(IxraNix DbContext, Iuser user, int defaultRoleId)
        {
            // Loads with tracking and the role links included, so a new link added to the
            // collection is saved by SaveChangesAsync. The role is added only when missing;
            // changes are saved either way.
            var DALUser = await DbContext.Iusers.AsTracking().Include(u => u.LinkIuserRoles)
                                                         .Where(u => u.Id == user.Id).FirstOrDefaultAsync().ConfigureAwait(false);

            if (DALUser is null)
            {
                throw new Exception("User doesn't exist");
            }

            if (!DALUser.LinkIuserRoles.Select(r => r.RoleId).Contains(defaultRoleId))
            {
                DALUser.LinkIuserRoles.Add(new LinkIuserRole() { IuserId = user.Id, RoleId = defaultRoleId });
            }

            await DbContext.SaveChangesAsync().ConfigureAwait(false);
        }

        public static async Task<Iuser> GetUserByResetPasswordToken(DAL.Entities.IxraNix DbContext, string token)
        {
            // Returns null when no user holds the token.
            return await DbContext.Iusers.Where(u => u.ResetPasswordToken == token).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Copies only the listed fields onto the tracked row and sets LastUpdate to the current
        /// time instead of taking it from user. Throws when no row has user.Id.
        /// </summary>
        public static async Task SaveDalUserAsync(DAL.Entities.IxraNix DbContext, Iuser user)
        {
            var DALUser = await DbContext.Iusers.AsTracking().Where(u => u.Id == user.Id).FirstOrDefaultAsync().ConfigureAwait(false);

            if (DALUser is null)
            {
                throw new Exception("User doesn't exist");
            }

            DALUser.FirstName = user.FirstName;
            DALUser.LastName = user.LastName;
            DALUser.LastUpdate = DateTimeOffset.Now;
            DALUser.Active = user.Active;
            DALUser.GroupAccountId = user.GroupAccountId;
            DALUser.ExpirationDate = user.ExpirationDate;
            DALUser.DiskSpaceAllowed = user.DiskSpaceAllowed;
            DALUser.ActivationKey = user.ActivationKey;
            DALUser.EvaluationMode = user.EvaluationMode;
            DALUser.AccessFailedCount = user.AccessFailedCount;
            DALUser.TwoFactorFailedCount = user.TwoFactorFailedCount;
            DALUser.MustChangePassword = user.MustChangePassword;
            DALUser.ResetPasswordToken = user.ResetPasswordToken;
            DALUser.NewFreeTrialUser = user.NewFreeTrialUser;
            DALUser.ActivationToConfirm = user.ActivationToConfirm;

            await DbContext.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Appends the group's name and each ancestor's name while following ParentGroup, then the
        /// account-group breadcrumb, window and "Configuration", and finally reverses the list.
        /// With group C under root B, the result is "Configuration -&gt; window -&gt; breadcrumb
        /// -&gt; B -&gt; C". Entries already in clipPathNodes end up last, and the caller's list is
        /// modified in place.
        /// </summary>
        public static async Task<(string dataGroupPath, long groupAccountId)> GetDataGroupPath(IxraNix context, List<string> clipPathNodes, Calvora.DAL.Entities.DataGroup dataGroup, string window)
        {
            clipPathNodes.Add(dataGroup.Name);

            while (dataGroup.ParentGroup.HasValue)
            {
                // One query runs per ancestor level.
                dataGroup = await context.Datagroups.Where(d => d.Id == dataGroup.ParentGroup).FirstOrDefaultAsync().ConfigureAwait(false);
                clipPathNodes.Add(dataGroup.Name);
            }

            // The breadcrumb comes from the database function for the root group's account,
            // because dataGroup now holds the top of the chain. The interpolated value is sent as
            // a SQL parameter.
            var groupAccountBreadCrumb = context.AccountGroupBreadcrumb.FromSql($"SELECT dbo.GetAccountGroupBreadcrumb({dataGroup.GroupAccountId}) as Value")
                                        .Select(a => a.Value).FirstOrDefault();

            clipPathNodes.Add(groupAccountBreadCrumb);
            clipPathNodes.Add(window);
            clipPathNodes.Add("Configuration");

            clipPathNodes.Reverse();

            // The returned account id is the root group's, not the starting group's.
            return (string.Join(" -> ", clipPathNodes), dataGroup.GroupAccountId.Value);
        }
        #endregion
    }
}
