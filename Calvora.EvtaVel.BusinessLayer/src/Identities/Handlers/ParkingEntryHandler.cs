/*
 * Authorizes parking entries through the parking they belong to and refuses every update. The
 * parent is built from the stored row or from the entry as given, through a shared builder that
 * also copies the parking's account group when the entry carries a Parking.
 */
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Parkings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{

    internal sealed class ParkingEntryHandler : BaseAuthorizationHandler<ParkingEntry, long>
    {
        public ParkingEntryHandler(
            ParkingEntry entity,
            JalbeNorAuthorizationRequirement requirement,
            AuthorizationHandlerContext context,
            IdentityWithHandlers identity,
            Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {

        }

        // We donn't support updates for this entity
        protected override Task<bool> ValidateUpdateAsync()
        {
            // The result does not depend on the entry or the caller, so the base update checks are
            // never reached for this type.
            return Task.FromResult(false);
        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and ParkingId are projected; Parking is not set in this projection.
            var entry = await DbContext.ParkingEntries.Where(d => d.Id == Entity.Id)
                .Select(d => new ParkingEntry
                {
                    Id = d.Id,
                    ParkingId = d.ParkingId
                }).FirstOrDefaultAsync()
                .ConfigureAwait(false);
            // A missing row gives no parent definition.
            if (entry == null)
                return null;
            return _GetParentDefinition(entry);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(ParkingEntry entry)
        {
            // Builds a Parking whose AccountGroupId comes from the entry's Parking when present
            // and is 0 when Parking is null; an entry with ParkingId 5 and no Parking gives
            // parking 5 in account group 0.
            return new ParentDefinition
            {
                ParentIdentifier = entry.ParkingId,
                ParentType = typeof(Parking),
                Parent = new Parking
                {
                    Id = entry.ParkingId,
                    AccountGroupId = entry.Parking?.AccountGroupId ?? 0
                }
            };
        }
    }
}
