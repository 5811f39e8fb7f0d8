/*
 * Member repository built on BaseRealEstateRepository using the members client and
 * MembersServices. Fetches read a member from the remote API. Gets read it locally and then point
 * its picture paths at the local file server. Saving is skipped.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.RealEstate.Members;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.Repositories
{
    public class MemberRepository(MembersServices? membersServices,
                                       IMembersClient? membersClient,
                                       ICalvoraLogger? logger = null)
        : BaseRealEstateRepository<Member>(membersServices: membersServices, membersClient: membersClient, logger: logger)
    {
        protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _membersClient.GetMemberAsync(identifier.ToString(), cancellationToken);
        }

        protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            var member = await _membersServices.GetMemberAsync(identifier.ToString(), null, true);

            // Each full path is LocalServerBaseUrl plus a fixed folder plus the stored relative
            // path; for example, PicturePath "a.jpg" becomes LocalServerBaseUrl +
            // "/localfiles/members/a.jpg". Entries of DernieresInscriptions are rewritten only
            // inside this branch, so a member without a picture keeps their paths as they are.
            if (member is not null && !string.IsNullOrEmpty(member.PicturePath))
            {
                member.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/members/" + member.PicturePath;

                foreach (var insReduite in member.DernieresInscriptions.InscriptionReduite
                    .Where(i => !string.IsNullOrEmpty(i.PicturePath)))
                {
                    insReduite.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/sia/" + insReduite.PicturePath;
                }
            }

            return member;
        }

        /// <summary>
        /// Writes nothing and reports the resource's identifier as Skipped.
        /// </summary>
        protected override Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
        {
            return Task.FromResult(new SaveResult()
            {
                Identifier = resource.GetIdentifier(),
                Result = SaveResultTypes.Skipped
            });
        }
    }
}
