/*
 * Models a user account as an entity of the data layer: login and identity fields (user name and
 * its normalized form, password hash, security and concurrency stamps, failure counters), profile
 * and display preferences, two-factor and terms-acceptance state, and navigations to the rows that
 * belong to or link to the user. The constructor gives every collection navigation an empty
 * HashSet, so a new instance can be filled before any of them is loaded. Some navigations carry
 * RelatedEntity or RelatedEntityList attributes naming a relation kind and the key property it
 * follows; the rest carry none. Creation and update timestamps are flagged by attributes,
 * alongside the INorleTroEntityWithDates interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class Iuser : NorleTroEntity, INorleTroEntityWithDates
{
    public Iuser()
    {
        // Every collection starts empty rather than null; a HashSet ignores a second Add of an
        // element it already contains, so the same link added twice is held once.
        Files = new HashSet<File>();
        LinkIuserRoles = new HashSet<LinkIuserRole>();
        LinkIuserWebPermissions = new HashSet<LinkIuserWebPermission>();
        UserLandingSettings = new HashSet<UserLandingSettings>();
        UserObjectSpecialPermissions = new HashSet<UserObjectSpecialPermission>();
        PlayerActivationPins = new HashSet<PlayerActivationPin>();
        PlayerActivationSerials = new HashSet<PlayerActivationSerial>();
        LinkIUserGroupAccounts = new HashSet<LinkIUserGroupAccount>();
        LandingPages = new HashSet<LandingPage>();
        PlayerStatusMaintenances = new HashSet<PlayerStatusMaintenance>();
        EntityUpdates = new HashSet<EntityUpdate>();
        PendingEntityUpdates = new HashSet<PendingEntityUpdate>();
        LinkPartnerUserPlayers = new HashSet<LinkPartnerUserPlayer>();
        PartnerForms = new HashSet<PartnerForm>();
        LinkIUserLoginProviders = new HashSet<LinkIUserLoginProvider>();
        TwoFactorRememberMeTokens = new HashSet<TwoFactorRememberMeToken>();
        Alerts = new HashSet<Alert>();
    }

    public string UserName { get; set; }
    public string GroupEmail { get; set; }
    public string PartnerName { get; set; }
    public string PhoneNumber { get; set; }
    public string PasswordHash { get; set; }
    public string LastName { get; set; }
    public string FirstName { get; set; }
    /// <summary>
    /// Active is a nullable int, not a bool, so it can be absent as well as hold any integer; code
    /// reading it must handle null.
    /// </summary>
    public int? Active { get; set; }
    public DateTimeOffset? LastConnection { get; set; }
    public DateTimeOffset? LastActivity { get; set; }
    public DateTimeOffset? LastNotificationSent { get; set; }
    /// <summary>
    /// LastUpdate and CreationDate are non-nullable and flagged with ModificationDate and
    /// CreationDate, whereas the other timestamps here are nullable and carry no attribute.
    /// </summary>
    [ModificationDate] public DateTimeOffset LastUpdate { get; set; }
    public long? GroupAccountId { get; set; }
    public short? PreferredLanguage { get; set; }
    public string ResetPasswordToken { get; set; }
    [CreationDate] public DateTimeOffset CreationDate { get; set; }
    public DateTimeOffset? ExpirationDate { get; set; }
    public int DiskSpaceAllowed { get; set; }
    public string ActivationKey { get; set; }
    public byte? EvaluationMode { get; set; }
    public Guid? Guid { get; set; }
    public byte Type { get; set; }
    public bool PlaylistClipsOpenedByDefault { get; set; }
    public bool PlaylistFilterExpiredClipsByDefault { get; set; }
    public bool PlaylistFilterDisabledClipsByDefault { get; set; }
    public bool TermsAndConditionAccepted { get; set; }
    public DateTimeOffset? TermsAndConditionAcceptedDateTime { get; set; }
    public string ExternalLoginMessage { get; set; }
    public bool IsTwoFactorAuthenticationActive { get; set; }
    public string SecondEmail { get; set; }
    public string SecurityStamp { get; set; }
    public string ConcurrencyStamp { get; set; }
    [StringLength(64)] public string Timezone { get; set; }
    // New in ASPNet Core identity model
    [StringLength(256)] public string NormalizedUserName { get; set; }
    public string Email { get; set; }
    public string NormalizedEmail { get; set; }
    public bool EmailConfirmed { get; set; }
    public bool PhoneNumberConfirmed { get; set; }
    public int AccessFailedCount { get; set; }
    public DateTimeOffset PwdModificationDate { get; set; }
    /// <summary>
    /// Hides the inherited Deleted with a property that reads and writes base.Deleted, so setting
    /// it through an Iuser or a NorleTroEntity reference changes the same value.
    /// </summary>
    public new bool Deleted { get => base.Deleted; set => base.Deleted = value; }
    public int TwoFactorFailedCount { get; set; }
    public bool MustChangePassword { get; set; }

    /// <summary>
    /// GroupAccountId is nullable, so a user can exist without a parent group account.
    /// </summary>
    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId), false)]
    public GroupAccount GroupAccount { get; set; }

    /// <summary>
    /// Keyed on the user's own Id instead of a separate foreign key property.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(Id))]
    public PlayerAlertUserPreferences PlayerAlertUserPreferences { get; set; }

    /// <summary>
    /// Files and several collections below have no relation attribute, unlike LinkIuserRoles,
    /// LinkIuserWebPermissions, UserObjectSpecialPermissions, LinkIUserGroupAccounts, LandingPages
    /// and LinkIUserLoginProviders.
    /// </summary>
    public ICollection<File> Files { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<LinkIuserRole> LinkIuserRoles { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<LinkIuserWebPermission> LinkIuserWebPermissions { get; set; }

    public ICollection<UserLandingSettings> UserLandingSettings { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<UserObjectSpecialPermission> UserObjectSpecialPermissions { get; set; }

    public ICollection<PlayerActivationPin> PlayerActivationPins { get; set; }
    public ICollection<PlayerActivationSerial> PlayerActivationSerials { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<LinkIUserGroupAccount> LinkIUserGroupAccounts { get; set; }

    /// <summary>
    /// Tagged as a Link relation, while each LandingPage points back through its own UserId.
    /// </summary>
    [RelatedEntityList(RelationType.Link, nameof(Id))]
    public ICollection<LandingPage> LandingPages { get; set; }

    public ICollection<PlayerStatusMaintenance> PlayerStatusMaintenances { get; set; }
    public ICollection<EntityUpdate> EntityUpdates { get; set; }
    public ICollection<PendingEntityUpdate> PendingEntityUpdates { get; set; }
    public ICollection<LinkPartnerUserPlayer> LinkPartnerUserPlayers { get; set; }
    public ICollection<PartnerForm> PartnerForms { get; set; }

    [RelatedEntityList(RelationType.Link, nameof(Id))]
    public ICollection<LinkIUserLoginProvider> LinkIUserLoginProviders { get; set; } // To Join with LinkIUserLoginProvider and LoginProvider

    public ICollection<TwoFactorRememberMeToken> TwoFactorRememberMeTokens { get; set; }
    public ICollection<Alert> Alerts { get; set; }
    public bool ShouldCompleteProfileInfos { get; set; }
    public bool ActivationToConfirm { get; set; }
    public DateTimeOffset? DateInvitationSent { get; set; }
    
    // Hubspot integration
    public long? HubspotId { get; set; }
    /// <summary>
    /// Kept apart from the Deleted flag, so the two can hold different values.
    /// </summary>
    public bool HubspotDeleted { get; set; }
    public bool NewFreeTrialUser { get; set; } // Identify new free trial users, to disable certain features like email, push notifications, editing options in mobile... + Display a banner

    public byte Preferred2FAMethod { get; set; } // 0: default, 1:Email, 2:SMS, 3:Phone ;
}
