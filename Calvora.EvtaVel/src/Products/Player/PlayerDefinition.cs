/*
 * Describes a player device as a product: its site, remote-control address, contract, status,
 * monitoring and refresh settings, and related entities such as attached displays, maintenance
 * periods, configuration and an upgrade schedule. The constructor sets the product type, so every
 * new instance is tagged as a player. InMaintenance is true while any maintenance record is not
 * done, has already started and either has no end date or ends in the future, compared against
 * DateTimeOffset.Now. Audit, activity and external-sync fields are marked CopyAction.Nothing,
 * ReadOnly or both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

using Calvora.Common;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;

namespace Calvora.EvtaVel.Products.Player;

[CopyRestrictions(CopyRestriction.NoRestriction, MappingRestriction.NoRestriction)]
public class PlayerDefinition : ProductBase, IEntitySoftDelete
{
   public const string DEFAULT_RELEASE_CHANNEL = "main";

   public PlayerDefinition()
   {
      // Type comes from ProductBase and is set here, not by callers.
      Type = ProductTypes.Player;
   }

   /// <summary>
   /// Starts as an empty list, not null, so callers can add or enumerate right away; the same holds
   /// for PlayerStatusMaintenances, which InMaintenance reads.
   /// </summary>
   [IgnoreDataMember]
   [RelatedEntityList(RelationType.Component, "Id", false)]
   public List<DisplayDefinition> DisplayDevices { get; set; } = new();

   public bool Active { get; set; }

   [StringLength(100)]
   public string GoogleAnalyticsId { get; set; }

   /// <summary>
   /// Nullable here, unlike LastUpdate, so a player can exist without a recorded creation date.
   /// </summary>
   [CreationDate]
   public DateTimeOffset? CreationDate { get; set; }

   [ModificationDate]
   [CopyAction(CopyAction.Nothing)]
   public DateTimeOffset LastUpdate { get; set; }

   /// <summary>
   /// Address of the player (e.g. 192.168.1.1)
   /// Hostnames are supported. If connecting using TLS, it should match the hostname provided in the Subject Alternative Name of the player HTTPS certificate
   /// </summary>
   [StringLength(259)]
   public string RemoteControlAddress { get; set; }

   /// <summary>
   /// Site id
   /// </summary>
   public long SiteId { get; set; }

   public string RemoteConnectionId { get; set; }

   /// <summary>
   /// Contract number
   /// </summary>
   [StringLength(256)]
   public string ContractNumber { get; set; }

   /// <summary>
   /// Contract expiration date
   /// </summary>
   public DateTimeOffset? ContractExpiration { get; set; }
   public PlayerStatus PlayerStatus { get; set; }

   [CopyAction(CopyAction.Nothing)]
   public DateTimeOffset? LastActivity { get; set; }

   /// <summary>
   /// Monitoring, HEVC and font smoothing are switched on by default for a new player.
   /// </summary>
   public bool MonitoringEnabled { get; set; } = true;

   /// <summary>
   /// Check if the player is in maintenance (using PlayerStatusMaintenances)
   /// </summary>
   public bool InMaintenance => PlayerStatusMaintenances.Any(m => !m.IsDone && m.StartDate < DateTimeOffset.Now && (m.EndDate == null || m.EndDate > DateTimeOffset.Now));

   /// <summary>
   /// Status maintenances
   /// </summary>
   [RelatedEntityList(RelationType.Component, "Id", false)]
   public List<PlayerStatusMaintenance> PlayerStatusMaintenances { get; set; } = new();

   public bool SendProofOfPlay { get; set; }

   [IgnoreDataMember]
   [RelatedEntity(RelationType.Parent, "SiteId")]
   public Site Site { get; set; }

   [RelatedEntity(RelationType.Component, "Id")]
   public IwatchPlayerConfig IwatchPlayerConfig { get; set; }

   [IgnoreDataMember]
   [RelatedEntity(RelationType.Component, "Id")]
   public PlayerAdvanceDetails PlayerAdvanceDetails { get; set; }

   /// <summary>
   /// Not nullable, so every player refers to an upgrade schedule id, while
   /// ThresholdsConfigurationId can be null.
   /// </summary>
   public long PlayerUpgradeScheduleId { get; set; }

   [IgnoreDataMember]
   [RelatedEntity(RelationType.Parent, "PlayerUpgradeScheduleId")]
   public PlayerUpgradeSchedule PlayerUpgradeSchedule { get; set; }

   public long LicenceTypeId { get; set; }

   [CopyAction(CopyAction.Nothing)]
   public DateTimeOffset? FirstPlayerActiveDateTime { get; set; }

   public long? CreatedBy { get; set; }

   public bool DedicatedDevice { get; set; }

   public bool CalvoraDemo { get; set; }

   public int DedicatedLicences { get; set; }

   public bool UseDedicatedLicence { get; set; }

   public bool AllowHEVC { get; set; } = true;

   public bool EnableFontSmoothing { get; set; } = true;

   public long? ThresholdsConfigurationId { get; set; }

   /// <summary>
   /// Marked as a Requirement relation instead of Parent or Component, and left out of
   /// serialization like Site and PlayerUpgradeSchedule.
   /// </summary>
   [IgnoreDataMember]
   [RelatedEntity(RelationType.Requirement, "ThresholdsConfigurationId")]
   public ThresholdsConfiguration ThresholdsConfiguration { get; set; }

   public string Timezone { get; set; }

   /// <summary>
   /// Read-only and excluded from copy actions, so a copied player does not take over this
   /// identifier.
   /// </summary>
   [ReadOnly(true)]
   [CopyAction(CopyAction.Nothing)]
   public Guid Guid { get; set; }

   [ReadOnly(true)]
   [CopyAction(CopyAction.Nothing)]
   public long? HubspotId { get; set; }

   [ReadOnly(true)]
   [CopyAction(CopyAction.Nothing)]
   public bool HubspotDeleted { get; set; }

   /// <summary>
   /// Null passes validation; a set value must lie from 15 to 86400 inclusive, so 10 fails while 15
   /// and 86400 pass. FlexibleUpdateRate and NetworkRefreshRate follow the same rule.
   /// </summary>
   [Range(15, 86400)]
   public int? FixedRefreshRate { get; set; }

   public bool AlignUpdatesWithClock { get; set; }
   public PowerSource MainPowerSource { get; set; }
   public PlayerLogLevel LogLevel { get; set; }

   /// <summary>
   /// Site name, not a database field
   /// </summary>
   [ReadOnly(true)]
   public string SiteName { get; set; }

   /// <summary>
   /// At most 32 characters; DEFAULT_RELEASE_CHANNEL holds the "main" value for this field.
   /// </summary>
   [StringLength(32)]
   public string ReleaseChannel { get; set; }

   [Range(15, 86400)]
   public int? FlexibleUpdateRate { get; set; }

   [Range(15, 86400)]
   public int? NetworkRefreshRate { get; set; }
}
