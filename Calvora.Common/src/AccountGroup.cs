/*
 * Holds one account group's settings: its name, whether it is active and when it expires, licence
 * counts per plan, limits for media conversion, and creation and update times. The static
 * GetDaysRemaining turns an expiration date into whole days left. It reads no instance state, so
 * callers pass the date and the active flag themselves, usually this object's own ExpirationDate
 * and Active.
 */
using System;

namespace Calvora.Common
{
    /// <summary>
    /// Account group (company account) as the services exchange it; its database twin is
    /// Calvora.DAL.Entities.GroupAccount. Groups form a tree through ParentGroup.
    /// </summary>
    public class AccountGroup : BaseEntity, IBaseEntityWithDates
    {
        public string Name { get; set; }

        /// <summary>
        /// Null for a top-level group.
        /// </summary>
        public long? ParentGroup { get; set; }

        public bool Active { get; set; }
        public DateTimeOffset? ExpirationDate { get; set; }
        public Guid Guid { get; set; }

        /// <summary>
        /// Each plan has three fields: a licence count, a concurrent licence count and an Unlimited
        /// flag. Nothing in this class ties them together, so whoever sets them must keep them
        /// consistent.
        /// </summary>
        public int LicencesFreeTrial { get; set; }
        public int LicencesFreeTrialConcurrent { get; set; }
        public bool UnlimitedLicencesFreeTrial { get; set; }
        public int LicencesStarter { get; set; }
        public int LicencesStarterConcurrent { get; set; }
        public bool UnlimitedLicencesStarter { get; set; }
        public int LicencesPro { get; set; }
        public int LicencesProConcurrent { get; set; }
        public bool UnlimitedLicencesPro { get; set; }
        public int LicencesPremium { get; set; }
        public int LicencesPremiumConcurrent { get; set; }
        public bool UnlimitedLicencesPremium { get; set; }
        public int LicencesRealEstateStarter { get; set; }
        public int LicencesRealEstateStarterConcurrent { get; set; }
        public bool UnlimitedLicencesRealEstateStarter { get; set; }
        public int LicencesRealEstatePro { get; set; }
        public int LicencesRealEstateProConcurrent { get; set; }
        public bool UnlimitedLicencesRealEstatePro { get; set; }
        public int LicencesRealEstatePremium { get; set; }
        public int LicencesRealEstatePremiumConcurrent { get; set; }
        public bool UnlimitedLicencesRealEstatePremium { get; set; }
        public int LicencesRealEstateInteractive { get; set; }
        public int LicencesRealEstateInteractiveConcurrent { get; set; }
        public bool UnlimitedLicencesRealEstateInteractive { get; set; }

        public DateTimeOffset? DisableLicencesValidationUntil { get; set; }
        public long? HubspotCompanyId { get; set; }

        /// <summary>
        /// These limits are nullable, so a group can leave any of them unset.
        /// </summary>
        public int? MaximumVideoResolution { get; set; }
        public byte? MaximumVideoFramerate { get; set; }
        public byte? MaximumAudioChannels { get; set; }
        public int? MaximumAudioSamplerate { get; set; }
        public byte? MaximumVideoBitDepth { get; set; }
        public Calvora.EvtaVel.BusinessLayer.MediaConversion.VideoPreset? H264VideoPreset { get; set; }
        /// <summary>
        /// Preset and CRF are separate nullable fields for each codec, so either one can be set
        /// without the other.
        /// </summary>
        public byte? H264VideoCrf { get; set; }
        public Calvora.EvtaVel.BusinessLayer.MediaConversion.VideoPreset? H265VideoPreset { get; set; }
        public byte? H265VideoCrf { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Whole days left before the account expires, rounded up (0.4 day left gives 1); negative
        /// once the date has passed by more than a day. An inactive account, or one without an
        /// expiration date, gives 0.
        /// </summary>
        public static int GetDaysRemaining(DateTimeOffset? expirationDate, bool active)
        {
            // Several cases give 0: an inactive account, a missing date, and (below) any expiry up
            // to one day in the past. A caller cannot tell these cases apart from the result
            // alone.
            if (!active || !expirationDate.HasValue)
            {
                return 0;
            }
            // The result depends on the moment of the call. Subtracting DateTimeOffset values
            // compares instants, so differing offsets don't skew it. Examples: 2.1 days left gives
            // Ceiling(2.1) = 3; expired 0.5 days ago gives Ceiling(-0.5) = 0; expired 1.5 days ago
            // gives -1.
            return (int)Math.Ceiling(expirationDate.Value.Subtract(DateTimeOffset.Now).TotalDays);
        }
    }
}
