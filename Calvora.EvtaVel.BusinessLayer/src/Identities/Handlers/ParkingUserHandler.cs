/*
 * Resolves the account group that owns a parking user, so that the authorization base can check
 * access through that group. The stored path looks up the row by the entity's Id and reads its
 * group account id. The in-memory path takes AccountGroupId from the entity as supplied. Both
 * paths feed the same private helper that builds the ParentDefinition.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Parkings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class ParkingUserHandler : BaseAuthorizationHandler<ParkingUser, long>
    {
        #region Constructors

        public ParkingUserHandler(ParkingUser entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
            : base(entity, requirement, context, identity, operation)
        {
        }

        #endregion

        #region Methods

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects just Id and GroupAccountId into a new ParkingUser, so only those two values
            // are read. No match yields null.
            ParkingUser parkingUser = await DbContext.ParkingUsers.Where(d => d.Id == Entity.Id).Select(d => new ParkingUser()
            {
                Id = d.Id,
                AccountGroupId = d.GroupAccountId
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // An unknown Id yields no parent definition, rather than one built from an empty
            // entity.
            if (parkingUser == null)
                return null;

            return _GetParentDefinition(parkingUser);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(ParkingUser parkingUser)
        {
            // ParentIdentifier and the stub's Id carry the same group id. For example,
            // AccountGroupId 7 gives an AccountGroup parent with Id 7.
            return new ParentDefinition()
            {
                ParentIdentifier = parkingUser.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup()
                {
                    Id = parkingUser.AccountGroupId
                }
            };
        }

        #endregion
    }
}
