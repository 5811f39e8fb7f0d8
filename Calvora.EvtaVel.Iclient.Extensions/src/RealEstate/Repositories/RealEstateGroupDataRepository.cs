/*
 * Repository for a group's full real estate data. _FetchAsync pulls the data from the remote
 * client, while _GetAsync and _PersistAsync go through RealEstateServices locally.
 * GetFromSessionAsync loads the group named by RealEstateExtension.GroupId and prefixes each
 * stored picture path with the local server's /localfiles URL. It also links each member to every
 * listing that names it as one of four agents. The result is held in a static field shared by all
 * instances until Dispose clears it.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using Calvora.EvtaVel.Iclient.Extensions.Repositories;
using Calvora.RealEstate.Firms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate.Repositories {
    public class RealEstateGroupDataRepository : BaseRealEstateRepository<RealEstateGroupData>, IDisposable {
        /// <summary>
        /// Static, so every repository instance returns the same loaded data, and any instance's
        /// Dispose clears it.
        /// </summary>
        static RealEstateGroupData SessionData;
        public RealEstateGroupDataRepository(RealEstateServices realEstateServices, IRealEstateClient realEstateClient, ICalvoraLogger logger = null) : base(realEstateServices, realEstateClient, null, null, null, null, logger) { }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken) {
            var data = await _realEstateClient.GetGroupDataByGroupesIdAsync(Convert.ToInt32(identifier), cancellationToken);
            // Every firm in the remote data has its ProviderId reset to 0 before the data is
            // returned.
            data.Firms.ForEach(f => f.ProviderId = 0);
            return data;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken) {
            return await _realEstateServices.GetGroupDataByGroupesId(Convert.ToInt32(identifier), false, true, false);
        }

        public async override Task<IBaseEntity> GetFromSessionAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken)) {
            // Loading happens only when nothing is cached and a group is resolved. With GroupId
            // still -1, the cached value is returned, which is null if nothing has been loaded.
            if (SessionData == null && RealEstateExtension.GroupId > 0) {
                var loaded = await _realEstateServices.GetGroupDataByGroupesId(Convert.ToInt32(RealEstateExtension.GroupId), false, true, false);
                // Nothing is cached on a null result, so the next call tries the load again.
                if (loaded == null) {
                    return null;
                }
                var data = loaded;
                foreach (var listing in data.Listings) {
                    if (!string.IsNullOrEmpty(listing.PicturePath)) {
                        // The "sia/" and "members/" folders match the paths that
                        // RealEstateFilesManager stores pictures under.
                        listing.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/sia/" + listing.PicturePath;
                    }
                    foreach (var picture in listing.Pictures) {
                        // Unlike the listing's own path, each picture's path is prefixed without
                        // an emptiness check.
                        picture.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/sia/" + picture.PicturePath;
                    }
                    if (listing.Agent1 != null && !string.IsNullOrEmpty(listing.Agent1.PicturePath)) {
                        listing.Agent1.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/members/" + listing.Agent1.PicturePath;
                    }
                    if (listing.Agent2 != null && !string.IsNullOrEmpty(listing.Agent2.PicturePath)) {
                        listing.Agent2.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/members/" + listing.Agent2.PicturePath;
                    }
                    if (listing.Agent3 != null && !string.IsNullOrEmpty(listing.Agent3.PicturePath)) {
                        listing.Agent3.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/members/" + listing.Agent3.PicturePath;
                    }
                    if (listing.Agent4 != null && !string.IsNullOrEmpty(listing.Agent4.PicturePath)) {
                        listing.Agent4.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/members/" + listing.Agent4.PicturePath;
                    }
                }
                foreach (var member in data.Members) {
                    // Rebuilds Inscriptions from agent codes. Member M1 gets every listing whose
                    // Agent1Code, Agent2Code, Agent3Code or Agent4Code equals M1's code.
                    member.Inscriptions = data.Listings.Where(l => l.Agent1Code == member.Code || l.Agent2Code == member.Code || l.Agent3Code == member.Code || l.Agent4Code == member.Code).ToList();
                    if (!string.IsNullOrEmpty(member.PicturePath)) {
                        member.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/members/" + member.PicturePath;
                    }
                    foreach (var inscription in member.DernieresInscriptions.InscriptionReduite.Where(i => !string.IsNullOrEmpty(i.PicturePath))) {
                        inscription.FullPicturePath = inscription.FullPicturePath = IclientGlobalConfiguration.LocalServerBaseUrl + "/localfiles/sia/" + inscription.PicturePath;
                    }
                }
                // Later calls return this cached object without re-reading the database until
                // Dispose resets it.
                SessionData = data;



            }
            return SessionData;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null) {
            // The resource is cast directly to RealEstateGroupData before saving.
            return await _realEstateServices.SaveRealEstateGroupDataAsync((RealEstateGroupData)resource);
        }

        /// <summary>
        /// Clears the static cache for all instances, so the next GetFromSessionAsync reloads from
        /// the database.
        /// </summary>
        public void Dispose() {
            SessionData = null;
        }
    }

}
