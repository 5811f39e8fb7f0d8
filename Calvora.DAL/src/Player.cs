/*
 * Player entity holding device settings, status fields, contract and licence data, and navigations
 * to its site, details, schedules and many dependent collections. The constructor starts each
 * collection property as an empty HashSet, so code can add to a new Player without null checks.
 * Deleted re-declares the inherited flag while keeping a single stored value.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
namespace Calvora.DAL.Entities;

public class Player : NorleTroEntity
{
    public Player()
    {
        DisplayDevices = new HashSet<PlayerDisplay>();
        PlayerDisplayScreenshots = new HashSet<PlayerDisplayScreenshot>();
        PlayerUsageHistory = new HashSet<PlayerUsageHistory>();
        Playerhealth = new HashSet<Playerhealth>();
        PlayerActivationPins = new HashSet<PlayerActivationPin>();
        PlayerActivationSerials = new HashSet<PlayerActivationSerial>();
        PlayerEntityUpdates = new HashSet<PlayerEntityUpdate>();
        PlayerLogs = new HashSet<PlayerLog>();
        SignalConnections = new HashSet<SignalConnection>();
        PlayerPasswords = new HashSet<PlayerPassword>();
        PlayerStatusMaintenances = new HashSet<PlayerStatusMaintenance>();
        PartnerForms = new HashSet<PartnerForm>();
        Alerts = new HashSet<Alert>();
        LinkPartnerUserPlayers = new HashSet<LinkPartnerUserPlayer>();
        LicencesGroupPlayers = new HashSet<LicencesGroupPlayer>();
    }

    public long ProductType { get; set; }

    public string Description { get; set; }

    public string ReferenceNumber { get; set; }

    public int MonitoringEnabled { get; set; }

    /// <summary>
    /// Nullable and without [CreationDate], unlike LastUpdate below, which carries
    /// [ModificationDate].
    /// </summary>
    public DateTimeOffset? CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    public long? PlayerLogId { get; set; }

    /// <summary>
    /// Nullable, so a player may have no status stored.
    /// </summary>
    public byte? PlayerStatus { get; set; }

    public string RemoteConnectionId { get; set; }

    public byte Active { get; set; }

    public string RemoteControlAddress { get; set; }

    public string ContractNumber { get; set; }

    public DateTimeOffset? ContractExpiration { get; set; }

    public string GoogleAnalyticsId { get; set; }

    /// <summary>
    /// Nullable key named in the Site navigation's attribute, so a player may have no site.
    /// </summary>
    public long? SiteId { get; set; }

    /// <summary>
    /// The new modifier hides the inherited Deleted, but both accessors forward to base.Deleted, so
    /// setting it through a Player or through a base-typed reference changes the same value.
    /// </summary>
    public new bool Deleted
    { 
        get => base.Deleted; 
        set => base.Deleted = value; 
    }

    public bool SendProofOfPlay { get; set; }

    public bool DedicatedDevice { get; set; }

    public int DedicatedLicences { get; set; }

    public long? ThresholdsConfigurationId { get; set; }

    public DateTimeOffset? LastActivity { get; set; }

    [StringLength(64)]
    public string Timezone { get; set; }

    [RelatedEntity(RelationType.Parent, "SiteId", false, false)]
    public Site Site { get; set; }

    /// <summary>
    /// PlayerAdvanceDetails and ThresholdsConfiguration carry no relation attribute, unlike Site
    /// above; by EF Core naming convention ThresholdsConfiguration pairs with the nullable
    /// ThresholdsConfigurationId.
    /// </summary>
    public PlayerAdvanceDetails PlayerAdvanceDetails { get; set; }

    public ThresholdsConfiguration ThresholdsConfiguration { get; set; }

    /// <summary>
    /// The attribute names Id, the player's own key, rather than a separate foreign key property on
    /// this class.
    /// </summary>
    [RelatedEntityList(RelationType.Child, "Id", false)]
    public ICollection<PlayerDisplay> DisplayDevices { get; set; }

    public ICollection<PlayerDisplayScreenshot> PlayerDisplayScreenshots { get; set; }

    public ICollection<PlayerUsageHistory> PlayerUsageHistory { get; set; }

    public ICollection<Playerhealth> Playerhealth { get; set; }

    public ICollection<PlayerActivationPin> PlayerActivationPins { get; set; }

    public ICollection<PlayerActivationSerial> PlayerActivationSerials { get; set; }

    public ICollection<PlayerEntityUpdate> PlayerEntityUpdates { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false, false)]
    public IwatchPlayerConfig IwatchPlayerConfig { get; set; }


    [RelatedEntity(RelationType.Requirement, "Id", false, false)]
    public ICollection<PlayerLog> PlayerLogs { get; set; }

    [RelatedEntityList(RelationType.Child , "Id", false)]
    public ICollection<SignalConnection> SignalConnections { get; set; }

    public ICollection<PlayerPassword> PlayerPasswords { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false, false)]
    public PlayerDisplayOnOffSchedule PlayerDisplayOnOffSchedule { get; set; }

    [RelatedEntity(RelationType.Requirement, "Id", false, false)]
    public PlayerUpgradeSchedule PlayerUpgradeSchedule { get; set; }

    public ICollection<PlayerStatusMaintenance> PlayerStatusMaintenances { get; set; }
    public ICollection<PartnerForm> PartnerForms { get; set; }

    public ICollection<LinkPartnerUserPlayer> LinkPartnerUserPlayers { get; set; }
    public long LicenceTypeId { get; set; }

    public DateTimeOffset? FirstPlayerActiveDateTime { get; set; }

    public long? CreatedBy { get; set; }

    public bool CalvoraDemo { get; set; }

    public bool UseDedicatedLicence { get; set; }

    public bool AllowHEVC { get; set; }

    public Guid Guid { get; set; }

    public long? HubspotId { get; set; }

    public bool HubspotDeleted { get; set; }

    public int? FixedRefreshRate { get; set; }

    public bool AlignUpdatesWithClock { get; set; }

    public bool EnableFontSmoothing { get; set; }

    public int? FlexibleUpdateRate { get; set; }

    public int? NetworkRefreshRate { get; set; }

    /// <summary>
    /// Capped at 32 characters and, through Unicode(false), mapped by EF Core to a non-Unicode
    /// string column.
    /// </summary>
    [StringLength(32)]
    [Unicode(false)]
    public string ReleaseChannel { get; set; }

    public byte MainPowerSource { get; set; }

    public byte LogLevel { get; set; }

    public ICollection<Alert> Alerts { get; set; }

    public ICollection<LicencesGroupPlayer> LicencesGroupPlayers { get; set; }
}
