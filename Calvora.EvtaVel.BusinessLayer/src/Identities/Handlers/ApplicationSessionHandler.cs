/*
 * Authorizes application session log entries by what they point at: a parent session, a source
 * entity named by a type id and entity id, or both. Reading, creating and updating a session all
 * first require read access to its source entity. That entity is rebuilt as an empty instance of
 * the resolved class with only its identifier set, then handed to that type's handler. A session
 * without a parent is readable once its source passes. With a parent, reads continue through the
 * base read rules, and create or update need read access to the parent session. Parent definitions
 * resolve to the parent session when one is set, otherwise to the source entity.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Logs;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class ApplicationSessionHandler : BaseAuthorizationHandler<Calvora.Common.Logging.ApplicationSession, long>
    {
        public ApplicationSessionHandler(Calvora.Common.Logging.ApplicationSession entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null)
            : base(entity, requirement, context, identity, operation)
        {
        }

        /// <summary>
        /// Loads the row named by the entity's ParentSessionId, not the entity's own row. Its
        /// projection carries only the id and source fields, so the definition built from it comes
        /// from that session's source entity.
        /// </summary>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            var session = await DbContext.ApplicationSessions.Where(d => d.Id == Entity.ParentSessionId)
                .Select(d => new Calvora.Common.Logging.ApplicationSession()
                {
                    Id = d.Id,
                    SourceEntityTypeId = d.SourceEntityTypeId,
                    SourceEntityId = d.SourceEntityId
                }).FirstOrDefaultAsync().ConfigureAwait(false);

            // No matching row, which includes a null ParentSessionId, yields null, and the base
            // read path then skips its direct-parent step.
            if (session == null)
            {
                return null;
            }

            return await _GetParentDefinition(session).ConfigureAwait(false);
        }

        protected override async Task<ParentDefinition> GetParentDefinition()
        {
            return await _GetParentDefinition(Entity).ConfigureAwait(false);
        }

        protected override async Task<bool> ValidateReadAsync()
        {
            if(!await ValidateSourceEntity().ConfigureAwait(false))
            {
                return false;
            }

            // Once the source entity is readable, sessions without a parent skip the base access
            // graph and repository parent checks entirely.
            if (!Entity.ParentSessionId.HasValue)
            {
                return true;
            }

            return await base.ValidateReadAsync().ConfigureAwait(false);
        }

        protected override async Task<bool> ValidateCreationAsync()
        {
            return await ValidateParentAsync().ConfigureAwait(false);
        }

        protected override async Task<bool> ValidateUpdateAsync()
        {
            return await ValidateParentAsync().ConfigureAwait(false);
        }

        private async Task<bool> ValidateParentAsync()
        {
            if (!await ValidateSourceEntity().ConfigureAwait(false))
            {
                return false;
            }

            // Both create and update ask only for Read on the parent session, not for InsertInto
            // or EditContent as the base class would.
            if (Entity.ParentSessionId.HasValue)
            {
                var parent = await GetParentDefinition().ConfigureAwait(false);
                return await Identity.GetHandler(parent.Parent, Requirement, Context, Operations.Read).ValidateAsync().ConfigureAwait(false);
            }

            return true;
        }

        private async Task<bool> ValidateSourceEntity()
        {
            // With neither source field set there is nothing to check. If only the type id is
            // missing, GetObject falls back to the SourceEntityType navigation and throws when
            // that has no class name.
            if(Entity.SourceEntityId == null && Entity.SourceEntityTypeId == null)
            {
                return true;
            }

            var sourceEntity = await GetObject(Entity).ConfigureAwait(false);
            return await Identity.GetHandler(sourceEntity, Requirement, Context, Operations.Read).ValidateAsync().ConfigureAwait(false);
        }

        private async Task<ParentDefinition> _GetParentDefinition(Calvora.Common.Logging.ApplicationSession session)
        {
            ParentDefinition def;
            if (session.ParentSessionId.HasValue)
            {
                def = new ParentDefinition()
                {
                    ParentIdentifier = session.ParentSessionId.Value,
                    ParentType = typeof(Calvora.Common.Logging.ApplicationSession),
                    Parent = new Calvora.Common.Logging.ApplicationSession() { Id = session.ParentSessionId.Value }
                };
            }
            else
            {
                // Without a parent session, the source entity is the parent, and ParentType is
                // taken from the instance GetObject built.
                IBaseEntity sourceEntity = await GetObject(session).ConfigureAwait(false);
                def = new ParentDefinition()
                {
                    ParentIdentifier = session.SourceEntityTypeId,
                    ParentType = sourceEntity.GetType(),
                    Parent = sourceEntity
                };

            }
            return def;
        }

        private async Task<IBaseEntity> GetObject(Calvora.Common.Logging.ApplicationSession session)
        {
            string entityName;
            if (session.SourceEntityTypeId.HasValue)
            {
                // The type id is resolved to a class name through the database. The loaded
                // SourceEntityType navigation is used only when no id is set.
                entityName = await LogsServices.GetEntityClassName(session.SourceEntityTypeId.Value, DbContext).ConfigureAwait(false);
            }
            else if (!string.IsNullOrEmpty(session.SourceEntityType?.ClassName))
            {
                entityName = session.SourceEntityType.ClassName;
            }
            else
            {
                throw new InvalidOperationException("Could not find classname");
            }
            // ReflectionUtils.GetTypeFromString turns the class name into a Type; a null result
            // raises InvalidOperationException naming the class.
            Type typeFromString = ReflectionUtils.GetTypeFromString(entityName, true);
            if (typeFromString == null || typeFromString.IsAssignableFrom(typeof(IBaseEntity)))
            {
                throw new InvalidOperationException("Could not find type matching " + entityName);
            }

            // The instance is a stub with only its identifier set, and that stub is what the
            // target type's handler receives.
            IBaseEntity obj = Activator.CreateInstance(typeFromString) as IBaseEntity;
            obj.SetIdentifier(session.SourceEntityId);
            return obj;
        }
    }
}
