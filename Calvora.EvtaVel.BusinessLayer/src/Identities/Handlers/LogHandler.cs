/*
 * Authorizes log entries through the entity each log is about. Reading and creating first require
 * that the caller can read the subject entity, which is rebuilt by reflection from the log's type
 * id and entity id and then checked by its own handler. If that check fails, a matching
 * LogsEntityNames row still lets the check pass. ValidateUpdateAsync returns false, and the parent
 * is the log's ApplicationSession, taken from Entity only.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;
using Calvora.Common.Fonts;
using Microsoft.EntityFrameworkCore;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Logs;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class LogHandler : BaseAuthorizationHandler<Calvora.Common.Logging.Log, long>
    {
        public LogHandler(Log entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected override Task<bool> ValidateUpdateAsync() => Task.FromResult(false);

        protected override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            return Task.FromResult((ParentDefinition)null!);
        }

        /// <summary>
        /// Uses Entity.ApplicationSessionId directly, because the database variant returns null.
        /// </summary>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }
        ParentDefinition _GetParentDefinition(Log log)
        {
            return new ParentDefinition()
            {
                ParentIdentifier = log.ApplicationSessionId,
                ParentType = typeof(ApplicationSession),
                Parent = new ApplicationSession()
                {
                    Id = log.ApplicationSessionId
                }

            };
        }
        /// <summary>
        /// The subject check runs first and short-circuits, so base.ValidateReadAsync is reached
        /// only when the subject passes.
        /// </summary>
        protected async override Task<bool> ValidateReadAsync()
        {
            if (!await ValidateSubjectEntity().ConfigureAwait(false))
                return false;
            return await base.ValidateReadAsync().ConfigureAwait(false);
        }
        protected async override Task<bool> ValidateCreationAsync()
        {
            if (!await ValidateSubjectEntity().ConfigureAwait(false))
                return false;
            return await base.ValidateCreationAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Asks the subject entity's handler for Read, whatever this log's own operation is. If
        /// that check denies, access still passes when LogsEntityNames has a row with the log's
        /// SubjectEntityTypeId and SubjectEntityId.
        /// </summary>
        async Task<bool> ValidateSubjectEntity()
        {
            var entity = await GetObject(Entity).ConfigureAwait(false);
            var valid = await Identity.GetHandler(entity, Requirement, Context, Operations.Read).ValidateAsync().ConfigureAwait(false);
            if (!valid)
            {
                return DbContext.LogsEntityNames.Any(e => e.EntityTypeId == Entity.SubjectEntityTypeId && e.EntityId == Entity.SubjectEntityId);
            }
            return valid;

        }
        /// <summary>
        /// Turns the stored type id into a class name, resolves the Type, and creates an instance
        /// with only its identifier set to SubjectEntityId. Throws InvalidOperationException when
        /// the type is missing or is not an IBaseEntity; CreateInstance also needs a parameterless
        /// constructor.
        /// </summary>
        async Task<IBaseEntity> GetObject(Log log)
        {
            var type = await LogsServices.GetEntityClassName(log.SubjectEntityTypeId, DbContext).ConfigureAwait(false);
            var entity_type = Calvora.Common.ReflectionUtils.GetTypeFromString(type, true);
            if (entity_type == null || !typeof(IBaseEntity).IsAssignableFrom(entity_type))
            {
                throw new InvalidOperationException("Could not find type matching " + type);
            }
            var ret = Activator.CreateInstance(entity_type) as IBaseEntity;
            ret!.SetIdentifier(log.SubjectEntityId);

            return ret;
        }
    }
}
