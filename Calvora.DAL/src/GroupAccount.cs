/*
 * Defines the group account entity, which holds licence quotas for each tier, password and
 * two-factor settings, media limits, a parent and child hierarchy, and many navigation collections
 * for the group's data. Before the entity is tracked, BeforeTrackAsync compares the group's
 * in-memory languages with the ones stored under the same Id. It queues each language that must be
 * Added or Deleted into the shared changes list, and marks kept languages Modified on the context.
 * A group with no stored row is queued as Added, together with all of its languages.
 */
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities;

public class GroupAccount : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// These three start at 1 instead of the int default of 0, so a newly built account holds 1 in
    /// each until it is assigned.
    /// </summary>
    public int PwdExpirationDays { get; set; } = 1;
    public int NumOfFailedTwoFactorAttempts { get; set; } = 1;
    public int TwoFactorRememberMeDuration { get; set; } = 1;

    public GroupAccount()
    {
        // Each navigation collection starts as an empty HashSet so items can be added without a
        // null check; Children is the one collection not set here, so it stays null until it is
        // assigned or loaded.
        Datagroups = new HashSet<DataGroup>();
        Directories = new HashSet<Directory>();
        FontFamilies = new HashSet<FontFamily>();
        GroupObjectSpecialPermissions = new HashSet<GroupObjectSpecialPermission>();
        Iusers = new HashSet<Iuser>();
        MessageCollection = new HashSet<MessageCollection>();
        TemplateDatasources = new HashSet<TemplateDatasource>();
        Reports = new HashSet<Report>();
        Roles = new HashSet<Role>();
        Sites = new HashSet<Site>();
        Schedules = new HashSet<Schedule>();
        GroupAccountEntityUpdates = new HashSet<GroupAccountEntityUpdate>();
        LinkIUserGroupAccounts = new HashSet<LinkIUserGroupAccount>();
        Tags = new HashSet<Tag>();
        Parkings = new HashSet<Parking>();
        ParkingUsers = new HashSet<ParkingUser>();
        PartnerForms = new HashSet<PartnerForm>();
        LoginProviders = new HashSet<LoginProvider>();
        ThresholdsConfigurations = new HashSet<ThresholdsConfiguration>();
        TransportMessageCollections = new HashSet<TransportMessageCollection>();
        Alerts = new HashSet<Alert>();
        GroupAccountLanguages = new HashSet<GroupAccountLanguage>();
        LicencesGroups = new HashSet<LicencesGroup>();
        LoginPartners = new HashSet<LinkGroupAccountLoginPartner>();
    }

    /// <summary>
    /// Starts as null even though its type is non-nullable, so it must be assigned before anything
    /// reads it as a string.
    /// </summary>
    public string Name { get; set; } = null!;

    /// <inheritdoc/>
    public new bool Deleted
    {
        // Hides the inherited Deleted but reads and writes base.Deleted, so code that holds this
        // object as a NorleTroEntity or as a GroupAccount sees the same value.
        get { return base.Deleted; }
        set { base.Deleted = value; }
    }

    /// <summary>
    /// Each licence tier repeats the same three fields: a count, a concurrent count and an
    /// Unlimited flag.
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
    public bool Active { get; set; }

    public DateTimeOffset? ExpirationDate { get; set; }
    public int MinNumOfChars { get; set; }
    public bool UseMinNumOfChars { get; set; }
    public bool UseUppercase { get; set; }
    public int NumOfUppercases { get; set; }
    public bool UseLowercase { get; set; }
    public int NumOfLowercases { get; set; }
    public bool UseDigit { get; set; }
    public int NumOfDigits { get; set; }
    public bool UseSpecialChar { get; set; }
    public int NumOfSpecialChars { get; set; }
    public int NumOfConsecutiveIdenticalChars { get; set; }
    public bool LimitConsecutiveIdenticalChar { get; set; }
    public bool PwdExpire { get; set; }
    public int NumOfFailedAttempts { get; set; }
    public bool LimitedAttempts { get; set; }
    public bool DenyCommonPwd { get; set; }
    public bool DoesNotContainUserName { get; set; }
    public bool DenyPreviousPwd { get; set; }
    public string? PwdPolicyRegex { get; set; }
    [Obsolete("This property is deprecated. Use ForceTwoFactorAuthentication instead.")]
    public bool IsTwoFactorAuthenticationActive { get; set; }
    public bool ForceTwoFactorAuthentication { get; set; }
    public bool LimitedTwoFactorAttempts { get; set; }
    public int PriorityChannel { get; set; }
    public bool TwoFactorRememberMeTokenExpire { get; set; }
    public string? AzureTenantId { get; set; }
    public string? AzureClientId { get; set; }
    public string? AzureClientSecret { get; set; }

    /// <summary>
    /// All of these are nullable, so each limit can be left unset; the byte-typed ones can only
    /// hold 0 to 255.
    /// </summary>
    public int? CustomMaximumWebPlayerSessionDuration { get; set; }

    public int? MaximumVideoResolution { get; set; }
    public byte? MaximumVideoFramerate { get; set; }
    public byte? H264VideoPreset { get; set; }
    public byte? H264VideoCrf { get; set; }
    public byte? H265VideoPreset { get; set; }
    public byte? H265VideoCrf { get; set; }
    public byte? MaximumAudioChannels { get; set; }
    public int? MaximumAudioSamplerate { get; set; }
    public byte? MaximumVideoBitDepth { get; set; }

    public bool ManageLoginPartners { get; set; }

    /// <summary>
    /// Built again on every read from the loaded LoginPartners: each LoginPartner value becomes its
    /// LoginProviderPlatform member name in lower case, so a member named Abc gives "abc". A value
    /// with no defined name makes Enum.GetName return null, and ToLower then throws.
    /// </summary>
    public List<string> LoginPartnersList => LoginPartners.Select(l => Enum.GetName(typeof(LoginProviderPlatform), l.LoginPartner)!.ToLower()).ToList();

    public long? HubspotCompanyId{ get; set; }

    public long? HubspotId { get; set; }

    public bool HubspotDeleted { get; set; }

    public Guid Guid { get; set; }

    public bool AllowCodeActivation { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    /// <summary>
    /// Nullable key of the parent group account, used alongside ParentGroupAccount and Children to
    /// form a hierarchy of group accounts.
    /// </summary>
    public long? ParentGroup { get; set; }

    public GroupAccount ParentGroupAccount { get; set; } = null!;

    public  ICollection<DataGroup> Datagroups { get; set; }

    public  ICollection<Directory> Directories { get; set; }

    public  ICollection<FontFamily> FontFamilies { get; set; }

    public  ICollection<GroupObjectSpecialPermission> GroupObjectSpecialPermissions { get; set; }

    public  ICollection<Iuser> Iusers { get; set; }

    public  ICollection<MessageCollection> MessageCollection { get; set; }

    public  ICollection<TemplateDatasource> TemplateDatasources { get; set; }

    public  ICollection<Report> Reports { get; set; }

    public  ICollection<Role> Roles { get; set; }

    public  ICollection<Site> Sites { get; set; }

    public ICollection<GroupAccountLanguage> GroupAccountLanguages { get;set; }

    public  ICollection<GroupAccount> Children { get; set; }

    public  ICollection<Schedule> Schedules { get; set; }

    public  ICollection<LinkIUserGroupAccount> LinkIUserGroupAccounts { get; set; }

    public  ICollection<LinkGroupAccountLoginPartner> LoginPartners { get; set; }

    public  ICollection<GroupAccountEntityUpdate> GroupAccountEntityUpdates { get; set; }

    public  ICollection<Tag> Tags { get; set; }

    public  ICollection<Parking> Parkings { get; set; }

    public  ICollection<ParkingUser> ParkingUsers { get; set; }

    public  ICollection<PartnerForm> PartnerForms { get; set; }

    public  ICollection<LoginProvider> LoginProviders { get; set; }

    public  ICollection<ThresholdsConfiguration> ThresholdsConfigurations { get; set; }

    public  ICollection<TransportMessageCollection> TransportMessageCollections { get; set; }

    public  ICollection<Alert> Alerts { get; set; }
    public  ICollection<LicencesGroup> LicencesGroups { get; set; }

    /// <inheritdoc/>
    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Loads the stored row with the same Id, including its languages, and compares them with
        // the in-memory GroupAccountLanguages by LanguageCode. For example, stored en and fr with
        // en and de in memory gives fr Deleted, de Added and en Modified. On this path the group
        // account itself is not added to changes.
        if (await context.GroupAccounts.Include(t => t.GroupAccountLanguages).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false) is GroupAccount old)
        {
            // Collects the stored languages queued for deletion, so the second loop can skip those
            // exact instances.
            List<GroupAccountLanguage> NewCollections = new List<GroupAccountLanguage>();
            // A stored language whose code no longer appears in memory is marked Deleted and
            // queued.
            foreach (GroupAccountLanguage db in old.GroupAccountLanguages.Where(db => !GroupAccountLanguages.Any(i => i.LanguageCode == db.LanguageCode)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                NewCollections.Add(db);
            }

            foreach (GroupAccountLanguage lang in GroupAccountLanguages.ToList())
            {
                // A code that is not stored yet is a new language and is queued as Added.
                if (!old.GroupAccountLanguages.Any(db => db.LanguageCode == lang.LanguageCode))
                {
                    lang.EntityState = EntityState.Added;
                    changes.Add(lang);
                }
                else if (!NewCollections.Contains(lang) && lang.EntityState != EntityState.Deleted)
                {
                    // Kept codes are not added to changes. Instead, EF Core's change tracker is
                    // told that the in-memory instance is Modified, and setting the state this way
                    // starts tracking it if it was untracked.
                    context.Entry(lang).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
        }
        else
        {
            // With no stored row the account is new, so it and every language it carries are
            // queued as Added without any comparison.
            EntityState = EntityState.Added;
            changes.Add(this);
            foreach (GroupAccountLanguage langCode in GroupAccountLanguages)
            {
                langCode.EntityState = EntityState.Added;
                changes.Add(langCode);
            }
        }
    }
}
