/*
 * Finds the player that owns a signal connection, for use in authorization. The database route
 * looks up the stored connection by Id and reads its PlayerId. The in-memory route reads PlayerId
 * straight from the entity passed in. Both routes end in the same private builder, so either one
 * yields a PlayerDefinition parent with the same id.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Authorization handler for the <see cref="PlayerSignalConnection"/> class.
    /// </summary>
    internal class PlayerSignalConnectionHandler : BaseReadOnlyHandler<PlayerSignalConnection, long>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PlayerSignalConnectionHandler"/> class.
        /// </summary>
        /// <param name="entity">The entity being authorized.</param>
        /// <param name="requirement">The authorization requirement.</param>
        /// <param name="context">The authorization handler context.</param>
        /// <param name="identity">The identity performing the operation.</param>
        /// <param name="operation">The operation being performed.</param>
        public PlayerSignalConnectionHandler(PlayerSignalConnection entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and PlayerId are read. PlayerId is nullable in the stored row and is
            // unwrapped to a plain value for the projected copy.
            PlayerSignalConnection? displayScreenshot = await DbContext.SignalConnections.Where(d => d.Id == Entity.Id).Select(d => new PlayerSignalConnection
            {
                Id = d.Id,
                PlayerId = d.PlayerId!.Value,
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // No row for Entity.Id gives null, meaning no owner is known.
            if (displayScreenshot == null)
            {
                return null;
            }
            return _GetParentDefinition(displayScreenshot);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // Uses the entity's own PlayerId without querying the database. The result is wrapped
            // in a completed task for the async override.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// Both the identifier and the stub's Id come from PlayerId, and the type is
        /// PlayerDefinition. For example, PlayerId 9 gives identifier 9, type PlayerDefinition, and
        /// a stub PlayerDefinition with Id 9.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlayerSignalConnection connection)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = connection.PlayerId,
                ParentType = typeof(PlayerDefinition),
                Parent = new PlayerDefinition
                {
                    Id = connection.PlayerId
                }
            };
            return parentDefinition;
        }
    }
}
