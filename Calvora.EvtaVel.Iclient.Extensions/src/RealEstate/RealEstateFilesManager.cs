/*
 * Copies a group's listing pictures and member photos into the file store's Data container. Each
 * image is downloaded over HTTP only when the stored copy is missing or older than the source's
 * modification date. ValidateDataAsync first walks the members and their listings, then the
 * group's listings and up to four agents on each. It tracks member codes and listing numbers so
 * that each is handled at most once. Each image check returns true or false. When a member photo
 * cannot be stored, its PicturePath is cleared, and the caller then persists that change.
 */
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.Data.RealEstate;
using Microsoft.Extensions.Logging;
using Calvora.ServerFileStore;
using System;
using System.Collections.Generic;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Listings;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate {

    internal class RealEstateFilesManager {

        private ILogger _logger;
        private ISessionProvider SessionProvider;

        private System.Net.Http.HttpClient _httpClient;

        /// <summary>
        /// Fetched on first use and reused for the rest of this instance's life, which is one
        /// session under its registration.
        /// </summary>
        private IFileStoreContainer _fileStoreContainer;

        private IFileStoreManager _fileStoreManager;

        public RealEstateFilesManager(ISessionProvider sessionProvider, System.Net.Http.HttpClient httpClient, IFileStoreManager fileStoreManager, ILogger logger = null) {
            _logger = logger;
            SessionProvider = sessionProvider;
            _httpClient = httpClient;
            _fileStoreManager = fileStoreManager;
        }

        private async Task<IFileStoreContainer> GetContainer() {
            if (_fileStoreContainer == null)
                _fileStoreContainer = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.Data);
            return _fileStoreContainer;
        }

        /// <summary>
        /// Dedup uses List.IndexOf, a linear search per lookup. A member or listing seen earlier is
        /// skipped entirely, including the entries nested under it.
        /// </summary>
        public async Task ValidateDataAsync(RealEstateGroupData data, ICalvoraLogger calvoraLogger) {
            List<string> memberCodes = new List<string>();
            List<string> listingCodes = new List<string>();

            foreach (Member member in data.Members) {
                if (memberCodes.IndexOf(member.Code) == -1) {
                    memberCodes.Add(member.Code);
                    await ValidateMemberAsync(member, calvoraLogger);
                    foreach (Listing l in member.Inscriptions) {
                        if (listingCodes.IndexOf(l.NoInscription) == -1) {
                            listingCodes.Add(l.NoInscription);
                            await ValidateListingAsync(l, calvoraLogger);
                        }
                    }
                }
            }
            // A listing already reached through a member's Inscriptions is skipped here along with
            // its agents. For example, if listing L1 appears under member M1, this loop neither
            // re-checks L1 nor looks at L1's agents.
            foreach (Listing listing in data.Listings) {
                if (listingCodes.IndexOf(listing.NoInscription) == -1) {
                    listingCodes.Add(listing.NoInscription);
                    await ValidateListingAsync(listing, calvoraLogger);
                    if (listing.Agent1 != null && memberCodes.IndexOf(listing.Agent1.Code) == -1) {
                        memberCodes.Add(listing.Agent1.Code);
                        await ValidateMemberAsync(listing.Agent1, calvoraLogger);
                    }
                    if (listing.Agent2 != null && memberCodes.IndexOf(listing.Agent2.Code) == -1) {
                        memberCodes.Add(listing.Agent2.Code);
                        await ValidateMemberAsync(listing.Agent2, calvoraLogger);
                    }
                    if (listing.Agent3 != null && memberCodes.IndexOf(listing.Agent3.Code) == -1) {
                        memberCodes.Add(listing.Agent3.Code);
                        await ValidateMemberAsync(listing.Agent3, calvoraLogger);
                    }
                    if (listing.Agent4 != null && memberCodes.IndexOf(listing.Agent4.Code) == -1) {
                        memberCodes.Add(listing.Agent4.Code);
                        await ValidateMemberAsync(listing.Agent4, calvoraLogger);
                    }
                }
            }
        }

        /// <summary>
        /// Listing pictures are stored under "sia/" plus their PicturePath. The boolean result is
        /// discarded, so listing paths are never cleared.
        /// </summary>
        protected async Task ValidateListingAsync(Listing listing, ICalvoraLogger calvoraLogger) {
            foreach (Picture picture in listing.Pictures) {
                await ValidateImage(picture.Url, "sia/" + picture.PicturePath, picture.LastModified, calvoraLogger);
            }
        }
        protected async Task ValidateMemberAsync(Member member, ICalvoraLogger calvoraLogger) {
            // A member with no photo URL is skipped and keeps whatever PicturePath it has.
            if (string.IsNullOrEmpty(member.PhotoURL))
                return;
            if (!(await ValidateImage(member.PhotoURL, "members/" + member.PicturePath, member.LastModified, calvoraLogger)))
                member.PicturePath = null;
        }

        /// <summary>
        /// Treats the date as Eastern time and converts it to UTC for comparison with the stored
        /// file date. ConvertTimeToUtc throws ArgumentException for a local time skipped by a clock
        /// change. In that case the date is retried one hour later, so 02:30 on the spring-forward
        /// day is converted as 03:30.
        /// </summary>
        protected async Task<bool> ValidateImage(string url, string path, DateTime modificationDate, ICalvoraLogger calvoraLogger) {
            try {
                return await ValidateImage(url, path, new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(modificationDate, TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time")), TimeSpan.Zero),
                    calvoraLogger);
            } catch (ArgumentException) {
                return await ValidateImage(url, path, new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(modificationDate.AddHours(1), TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time")), TimeSpan.Zero),
                    calvoraLogger);
            }
        }

        /// <summary>
        /// Returns true when the stored copy is current or a fresh download was uploaded. It
        /// returns false on an empty URL, on a non-success HTTP status, or on any exception, which
        /// is logged.
        /// </summary>
        protected async Task<bool> ValidateImage(string url, string path, DateTimeOffset modificationDate, ICalvoraLogger calvoraLogger) {
            var result = false;
            if (string.IsNullOrEmpty(url))
                return result;
            var fileStoreContainer = await GetContainer();
            try {
                var file = await fileStoreContainer.GetFileAsync(path, true);
                var needToDownload = true;
                if (file != null) {
                    // A stored file dated at or after the source counts as current. For example, a
                    // file stored at 10:00 UTC for a source modified at 09:00 UTC is not
                    // downloaded again.
                    if (file.ModificationDate >= modificationDate) {
                        needToDownload = false;
                        result = true;
                    }
                }
                if (!needToDownload)
                    return result;
                // ResponseHeadersRead lets the body be streamed straight into the upload rather
                // than buffered in memory first.
                using (var httpResponse = await _httpClient.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead)) {
                    if (httpResponse.IsSuccessStatusCode) {
                        using (var httpStream = await httpResponse.Content.ReadAsStreamAsync()) {
                            file = await fileStoreContainer.UploadStreamAsync(httpStream, path);
                            result = true;
                        }
                    }
                }
                // Stamping the file with the source date rather than the upload time means later
                // runs skip it until the source date moves forward.
                if (result && file != null)
                    file.SetModificationDate(modificationDate);
            } catch (Exception ex) {
                calvoraLogger?.LogCode(LogCode.RealEstate_FailedDownloadImage, ex, ("Url", url));
            }
            return result;
        }
    }
}
