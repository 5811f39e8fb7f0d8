/*
 * Resolves the account group that owns a parking record, for use by the shared authorization
 * handler base. The parent comes from one of two sources: the row as stored, found by the entity's
 * Id, or the AccountGroupId carried by the incoming entity. Both sources pass through one private
 * helper, so they build the same shape of ParentDefinition.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.Data.Parkings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class ParkingHandler : BaseAuthorizationHandler<Parking, long>
    {
        #region Constructors

        public ParkingHandler(Parking entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
            : base(entity, requirement, context, identity, operation)
        {
        }

        #endregion

        #region Methods

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and the group account id into a fresh Parking, so the query reads
            // two values instead of the full row. If no row matches, FirstOrDefaultAsync yields
            // null.
            Parking parking = await DbContext.Parkings.Where(d => d.Id == Entity.Id).Select(d => new Parking()
            {
                Id = d.Id,
                AccountGroupId = d.GroupAccountId.Value
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // A missing row gives no parent at all, rather than a definition with a default group
            // id.
            if (parking == null)
                return null;

            return _GetParentDefinition(parking);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(Parking parking)
        {
            // The parent is an AccountGroup stub that holds only its Id. This is enough to
            // identify the group without loading it.
            return new ParentDefinition()
            {
                ParentIdentifier = parking.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup()
                {
                    Id = parking.AccountGroupId
                }
            };
        }

        #endregion
    }
}
