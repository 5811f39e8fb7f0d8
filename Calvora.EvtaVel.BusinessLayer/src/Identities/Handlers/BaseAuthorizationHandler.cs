/*
 * Generic base for per-entity authorization handlers. ValidateAsync decides whether the identity
 * may perform one operation on one entity, routing to creation, read or update rules that
 * subclasses override. Handlers chain into each other through Identity.GetHandler, so an entity's
 * right usually comes from a parent's. Creation asks for InsertInto on the parent, updates ask for
 * EditContent on the stored and new parents, and reads try the user's access graph, then the
 * direct parent, then each parent the repository reports. Results are memoised in the
 * requirement's Cache, which chained handlers share, and some successful reads are recorded in the
 * identity's access graph.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Hierarchy;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    public abstract class BaseAuthorizationHandler<EntityType, IdentifierType> : IAuthorizationHandler where EntityType : IBaseEntity
    {
        /// <summary>
        /// Subclasses supply two views of the parent, one from the stored row and one from the
        /// incoming entity; null means there is none.
        /// </summary>
        protected abstract Task<ParentDefinition> GetDataBaseParentDefinition();
        protected abstract Task<ParentDefinition> GetParentDefinition();

        protected EntityType Entity { get; }
        protected JalbeNorAuthorizationRequirement Requirement { get; }
        protected AuthorizationHandlerContext Context { get; }
        /// <summary>
        /// The database context and repository provider come from the requirement, so handlers
        /// chained with the same requirement share them.
        /// </summary>
        protected IxraNix DbContext => Requirement.Context;
        protected virtual IdentifierType Identifier => (IdentifierType)Entity.GetIdentifier();
        protected Operations Operation { get; private set; }
        protected IdentityWithHandlers Identity { get; }
        private IRepositoryProvider RepositoryProvider => Requirement.RepositoryProvider;
        /// <summary>
        /// Resolved once per handler for EntityType and used only to list an entity's parents
        /// during reads.
        /// </summary>
        private IRepository<IBaseEntity> Repository { get; }

        protected AccessGraph AccessGraph => Identity.AccessGraph;

        /// <summary>
        /// An explicit operation wins over the requirement's. This lets chained checks ask for
        /// Read, InsertInto or EditContent on a parent under the same requirement.
        /// </summary>
        public BaseAuthorizationHandler(EntityType entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null)
        {
            Repository = requirement.RepositoryProvider.GetRepository(typeof(EntityType));
            Entity = entity;
            Requirement = requirement;
            Context = context;
            if (operation.HasValue)
            {
                Operation = operation.Value;
            }
            else
            {
                Operation = requirement.Operation;
            }

            Identity = identity;
        }

        public virtual async Task<bool> ValidateAsync()
        {
            // Write-like operations fail when the handler is read-only, or when it has no opinion
            // (null) and the identity is forced read-only. This early return neither caches nor
            // consults subclass rules. Context may be null for nested checks.
            if (Operation != Operations.Read && (IsReadOnly == true || IsReadOnly == null && Identity.ForcedReadOnly))
            {
                Context?.Fail();
                return false;
            }

            // Unsaved entities share the default identifier, so caching them would let one new
            // entity's answer stand for all others.
            var saveCache = !IsDefaultIdentifier(Entity.GetIdentifier());
            // For example, reading an AccountGroup with id 42 gives the key
            // ("Calvora.Common.AccountGroup:Read", 42).
            var key = (Entity.GetType().FullName + ":" + Operation.ToString(), Entity.GetIdentifier());
            bool isValid;
            // Rejected input is never cached.
            if (!await ValidateInput().ConfigureAwait(false))
            {
                isValid = false;
                saveCache = false;
            }
            else if (saveCache && Requirement.Cache.ContainsKey(key))
            {
                isValid = Requirement.Cache[key];
            }
            else
            {
                // Because && binds tighter than ||, Create always goes to creation, while
                // CreateOrUpdate and InsertInto go there only when the identifier is default.
                // CreateOrUpdate on id 0 is a creation and on id 7 an update. Delete, Update and
                // EditContent always reach ValidateUpdateAsync.
                if (Operation == Operations.Create || (Operation == Operations.CreateOrUpdate || Operation == Operations.InsertInto) && await ValidateIdentifierForCreation())
                {
                    isValid = await ValidateCreationAsync().ConfigureAwait(false);
                }
                else if (Operation == Operations.Read)
                {
                    isValid = await ValidateReadAsync().ConfigureAwait(false);
                }
                else
                {
                    isValid = await ValidateUpdateAsync().ConfigureAwait(false);
                }

            }

            if (saveCache)
            {
                Requirement.Cache[key] = isValid;
            }
            return isValid;
        }

        protected virtual Task<bool> ValidateIdentifierForCreation() => Task.FromResult(IsDefaultIdentifier(Identifier));

        /// <summary>
        /// Decides by the handler's IdentifierType, not the argument's runtime type. Default means
        /// 0 for long or int (null also converts to 0), null or empty for string, and null or
        /// Guid.Empty for Guid; any other identifier type is never default.
        /// </summary>
        protected bool IsDefaultIdentifier(object identifier)
        {
            if (typeof(IdentifierType) == typeof(long))
            {
                return Convert.ToInt64(identifier) == 0L;
            }
            else if (typeof(IdentifierType) == typeof(int))
            {
                return Convert.ToInt32(identifier) == 0;
            }
            else if (typeof(IdentifierType) == typeof(string))
            {
                return string.IsNullOrEmpty(identifier as string);
            }
            else if (typeof(IdentifierType) == typeof(Guid))
            {
                return identifier == null || (Guid)identifier == Guid.Empty;
            }
            return false;
        }

        protected virtual async Task<bool> ValidateInput()
        {
            // A Create carrying a non-default identifier is treated as bad input and denied.
            if (Operation == Operations.Create && !await ValidateIdentifierForCreation().ConfigureAwait(false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Faz a validação das permissões de leitura de um objeto
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> ValidateReadAsync()
        {
            // The cheapest test runs first: an access graph node that allows Read settles the
            // question.
            if (IsInAccessGraph(Entity))
            {
                return true;
            }

            if (ValidateDirectParent)
            {
                // Read on the stored parent suffices. A denied or missing parent falls through to
                // the broader parent search.
                var parent = await GetDataBaseParentDefinition().ConfigureAwait(false);
                if (parent != null)
                {
                    bool isValid = await Identity.GetHandler(parent.Parent, Requirement, Context, Operations.Read).ValidateAsync().ConfigureAwait(false);
                    if (isValid)
                    {
                        return true;
                    }
                }
            }

            // The repository lists parents by usage, and read access to any one of them grants
            // read here.
            var parentsInfo = await Repository.GetParentsTypeWithIdentifierAsync(Entity).ConfigureAwait(false);

            bool isValid1 = await ValidateReadByUsageAsync(parentsInfo).ConfigureAwait(false);

            if (isValid1)
            {
                // Only this path records the entity in the graph; a grant through the graph or the
                // direct parent adds no node.
                await AddToAccessGraph(Entity).ConfigureAwait(false);
            }

            return isValid1;
        }

        /// <summary>
        /// The new node hangs under the identity's graph, named "Type:Id", and also stores whether
        /// Update and Delete pass. Those nested checks run with a null context, so a denial there
        /// does not fail the outer authorization.
        /// </summary>
        private async Task AddToAccessGraph(IBaseEntity entity)
        {
            var entry = new AccessGraph(AccessGraph, entity.GetType()?.ToString() + ":" + entity.GetIdentifier()?.ToString(), entity.GetIdentifier(), false, entity.GetType())
            {
                CanRead = true,
                CanTraverse = true,
                CanWrite = await Identity.GetHandler(entity, Requirement, null, Operations.Update).ValidateAsync().ConfigureAwait(false),
                CanDelete = await Identity.GetHandler(entity, Requirement, null, Operations.Delete).ValidateAsync().ConfigureAwait(false)
            };
            AccessGraph.Add(entry);
        }

        private bool IsInAccessGraph(IBaseEntity entity)
        {
            var node = AccessGraph.SearchById(entity.GetIdentifier(), entity.GetType());
            return node != null && BaseIdentity.ValidateOperationWithAccessGraph(node, Operations.Read);
        }

        protected virtual async Task<bool> ValidateReadByUsageAsync(IList<TypeWithIdentifier> parents)
        {
            Dictionary<TypeWithIdentifier, IBaseEntity> entities = new Dictionary<TypeWithIdentifier, IBaseEntity>();
            foreach (var info in parents)
            {
                // Each parent is rebuilt as an empty instance of its type with only its identifier
                // set, then checked through that type's handler. An empty list yields false.
                IBaseEntity entity = (IBaseEntity)Activator.CreateInstance(info.EntityType);
                entity.SetIdentifier(info.Identifier);

                if (IsInAccessGraph(entity))
                {
                    return true;
                }

                bool isValid = await Identity.GetHandler(entity, Requirement, Context, Operations.Read).ValidateAsync().ConfigureAwait(false);
                if (isValid)
                {
                    await AddToAccessGraph(entity).ConfigureAwait(false);
                    return true;
                }

                entities.Add(info, entity);
            }
            return false;
        }

        /// <summary>
        /// Faz a validação das permissões de criação do objeto
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> ValidateCreationAsync()
        {
            // With no parent, nothing constrains creation, so it is allowed.
            var parent = await GetParentDefinition().ConfigureAwait(false);
            if (parent == null)
            {
                return true;
            }

            return await Identity.GetHandler(parent.Parent, Requirement, Context, Operations.InsertInto).ValidateAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Faz a validação das permissões de atualização de um objeto
        /// </summary>
        /// <returns></returns>
        protected virtual async Task<bool> ValidateUpdateAsync()
        {
            var dbParent = await GetDataBaseParentDefinition().ConfigureAwait(false);
            if (dbParent == null)
            {
                return false; // Houve algum erro na consulta do parent
            }

            var parent = await GetParentDefinition().ConfigureAwait(false);
            bool isValid = true;
            // A local parent counts only if it is present with a non-default id, judged by this
            // handler's IdentifierType. With stored parent 5 and incoming 5, only the incoming
            // parent is checked. With stored 5 and incoming 9, both are checked. With incoming id
            // 0, only the stored parent is checked.
            bool validateLocalParent = parent != null && !IsDefaultIdentifier(parent.ParentIdentifier);
            if (!validateLocalParent || !dbParent.ParentIdentifier.Equals(parent.ParentIdentifier))
            {
                isValid = await Identity.GetHandler(dbParent.Parent, Requirement, Context, Operations.EditContent).ValidateAsync().ConfigureAwait(false);
            }

            if (isValid && validateLocalParent)
            {
                isValid = await Identity.GetHandler(parent.Parent, Requirement, Context, Operations.EditContent).ValidateAsync().ConfigureAwait(false);
            }

            return isValid;
        }

        /// <summary>
        /// Subclasses can return false to skip the stored-parent step in reads.
        /// </summary>
        protected virtual bool ValidateDirectParent => true;

        /// <summary>
        /// Null means no handler-level opinion, so ValidateAsync falls back to
        /// Identity.ForcedReadOnly.
        /// </summary>
        protected virtual bool? IsReadOnly => Requirement.ForcedReadOnly;
    }
}
