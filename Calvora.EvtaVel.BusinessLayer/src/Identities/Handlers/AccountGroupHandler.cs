/*
 * Authorizes create, read and update requests on an account group, and guards its licence quota
 * fields. Creation is refused for callers without the Licence.ManageLicenceCount permission when
 * the new group carries any licence count, unlimited flag, DisableLicencesValidationUntil or
 * HubspotCompanyId value; otherwise creation needs InsertInto access on the parent group. Updates
 * by such callers do not fail on licence changes. Instead, the stored values are read from the
 * database and copied back over the incoming entity, so the edit proceeds with the licence fields
 * unchanged. Read and update access are decided by the identity's account group check on the
 * group's own id.
 */
using AutoMapper;

using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Overrides all three validations of the base handler, so the base's parent walk and access
    /// graph lookups are never used for account groups.
    /// </summary>
    internal sealed class AccountGroupHandler : BaseAuthorizationHandler<Calvora.Common.AccountGroup, long>
    {
        public AccountGroupHandler(Calvora.Common.AccountGroup entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override Task<bool> ValidateCreationAsync()
        {
            // A null Identity leaves this false, which sends the call into the licence checks
            // below.
            bool canManageLicenceCount = Identity is not null && Identity.CheckPermission("Licence.ManageLicenceCount", Requirement);
            if (!canManageLicenceCount)
            {
                // Any nonzero count, any unlimited flag set, or either optional value present
                // counts as touching licence data. For example, a group with LicencesPro 3 and
                // everything else zero is refused, while an all-zero, all-false group with both
                // optional values null goes on to the parent check.
                if (Entity.LicencesFreeTrial != 0 || Entity.LicencesFreeTrialConcurrent != 0 || Entity.UnlimitedLicencesFreeTrial
                    || Entity.LicencesStarter != 0 || Entity.LicencesStarterConcurrent != 0 || Entity.UnlimitedLicencesStarter
                    || Entity.LicencesPro != 0 || Entity.LicencesProConcurrent != 0 || Entity.UnlimitedLicencesPro
                    || Entity.LicencesPremium != 0 || Entity.LicencesPremiumConcurrent != 0 || Entity.UnlimitedLicencesPremium
                    || Entity.LicencesRealEstateStarter != 0 || Entity.LicencesRealEstateStarterConcurrent != 0 || Entity.UnlimitedLicencesRealEstateStarter
                    || Entity.LicencesRealEstatePro != 0 || Entity.LicencesRealEstateProConcurrent != 0 || Entity.UnlimitedLicencesRealEstatePro
                    || Entity.LicencesRealEstatePremium != 0 || Entity.LicencesRealEstatePremiumConcurrent != 0 || Entity.UnlimitedLicencesRealEstatePremium
                    || Entity.LicencesRealEstateInteractive != 0 || Entity.LicencesRealEstateInteractiveConcurrent != 0 || Entity.UnlimitedLicencesRealEstateInteractive
                    || (Entity.DisableLicencesValidationUntil.HasValue || Entity.HubspotCompanyId.HasValue))
                {
                    return Task.FromResult(false);
                }
            }

            // Authority to create comes from the parent group: the caller needs InsertInto on
            // ParentGroup, not access to the new group itself.
            return Task.FromResult(Identity.ValidateAccessToAccountGroup(Entity.ParentGroup.Value, Operations.InsertInto));
        }

        /// <summary>
        /// Read access rests only on the identity's account group check, skipping the base class's
        /// access graph and parent lookup.
        /// </summary>
        protected override Task<bool> ValidateReadAsync()
            => Task.FromResult(Identity.ValidateAccessToAccountGroup(Entity.Id, Operations.Read));

        protected override async Task<bool> ValidateUpdateAsync()
        {
            bool canManageLicenceCount = Identity != null && Identity.CheckPermission("Licence.ManageLicenceCount", Requirement);
            
            // The stored row is loaded before the permission branch, although only callers without
            // the permission use it.
            var groupAccount = await DbContext.GroupAccounts.Where(g => g.Id == Entity.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            // Rather than rejecting the update, this resets every licence count, concurrent count,
            // unlimited flag and the validation-disable date to the stored values. Whatever the
            // caller sent for them is discarded, and the rest of the edit continues.
            if (!canManageLicenceCount)
            {
                Entity.LicencesFreeTrial = groupAccount.LicencesFreeTrial;
                Entity.LicencesFreeTrialConcurrent = groupAccount.LicencesFreeTrialConcurrent;
                Entity.UnlimitedLicencesFreeTrial = groupAccount.UnlimitedLicencesFreeTrial;
                Entity.LicencesStarter = groupAccount.LicencesStarter;
                Entity.LicencesStarterConcurrent = groupAccount.LicencesStarterConcurrent;
                Entity.UnlimitedLicencesStarter = groupAccount.UnlimitedLicencesStarter;
                Entity.LicencesPro = groupAccount.LicencesPro;
                Entity.LicencesProConcurrent = groupAccount.LicencesProConcurrent;
                Entity.UnlimitedLicencesPro = groupAccount.UnlimitedLicencesPro;
                Entity.LicencesPremium = groupAccount.LicencesPremium;
                Entity.LicencesPremiumConcurrent = groupAccount.LicencesPremiumConcurrent;
                Entity.UnlimitedLicencesPremium = groupAccount.UnlimitedLicencesPremium;
                Entity.LicencesRealEstateStarter = groupAccount.LicencesRealEstateStarter;
                Entity.LicencesRealEstateStarterConcurrent = groupAccount.LicencesRealEstateStarterConcurrent;
                Entity.UnlimitedLicencesRealEstateStarter = groupAccount.UnlimitedLicencesRealEstateStarter;
                Entity.LicencesRealEstatePro = groupAccount.LicencesRealEstatePro;
                Entity.LicencesRealEstateProConcurrent = groupAccount.LicencesRealEstateProConcurrent;
                Entity.UnlimitedLicencesRealEstatePro = groupAccount.UnlimitedLicencesRealEstatePro;
                Entity.LicencesRealEstatePremium = groupAccount.LicencesRealEstatePremium;
                Entity.LicencesRealEstatePremiumConcurrent = groupAccount.LicencesRealEstatePremiumConcurrent;
                Entity.UnlimitedLicencesRealEstatePremium = groupAccount.UnlimitedLicencesRealEstatePremium;
                Entity.LicencesRealEstateInteractive = groupAccount.LicencesRealEstateInteractive;
                Entity.LicencesRealEstateInteractiveConcurrent = groupAccount.LicencesRealEstateInteractiveConcurrent;
                Entity.UnlimitedLicencesRealEstateInteractive = groupAccount.UnlimitedLicencesRealEstateInteractive;
                Entity.DisableLicencesValidationUntil = groupAccount.DisableLicencesValidationUntil;
            }

            // Uses the handler's Operation as given, such as Update, Delete or EditContent, so
            // each kind of change is checked against the group itself.
            return Identity.ValidateAccessToAccountGroup(Entity.Id, Operation);
        }

        /// <summary>
        /// Both parent definitions are null because none of the overridden validations above
        /// consult them.
        /// </summary>
        protected override Task<ParentDefinition> GetDataBaseParentDefinition() => Task.FromResult<ParentDefinition>(null);

        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult<ParentDefinition>(null);
    }
}
