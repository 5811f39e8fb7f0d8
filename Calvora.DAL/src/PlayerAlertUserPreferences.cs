/*
 * Stores one user's alert settings as a flat row of per-category switches, delivery options and an
 * optional time window, linked to the owning user. Older switches are byte columns and the later
 * ones are bools, so code that reads them has to handle both kinds.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public partial class PlayerAlertUserPreferences : NorleTroEntity
{
    /// <summary>
    /// Byte flag rather than bool, like the other Receive…Alerts switches down to
    /// ReceiveDisplayAlerts.
    /// </summary>
    public byte ReceiveConnectionAlerts { get; set; }

    public byte ReceiveConnectionReminder1Alerts { get; set; }

    public byte ReceiveConnectionReminder2Alerts { get; set; }

    public byte ReceiveConnectionReminder3Alerts { get; set; }

    public byte ReceiveConnectionReminder4Alerts { get; set; }

    public byte ReceiveTemperatureAlerts { get; set; }

    public byte ReceiveRamalerts { get; set; }

    public byte ReceiveHardDiskAlerts { get; set; }

    public byte ReceiveDisplayAlerts { get; set; }

    public byte AlertReceptionPreference { get; set; }

    /// <summary>
    /// Nullable, so a row can leave either end of the reception window unset.
    /// </summary>
    public short? AlertReceptionLowTime { get; set; }

    public short? AlertReceptionTopTime { get; set; }

    /// <summary>
    /// Declared non-nullable, but the null! initializer only silences the compiler's nullable
    /// warning; a new instance still holds null until this is assigned.
    /// </summary>
    public string AlertEmail { get; set; } = null!;

    public byte? ReceiveSummary { get; set; }

    public bool ReceiveInApp { get; set; }

    public short? SummaryTime { get; set; }

    public byte? ReceiveFeed { get; set; }

    public byte? LowLevelLog { get; set; }

    public byte? ReceiveDebugLevel { get; set; }

    public byte? ReceiveInformationLevel { get; set; }

    public bool AllowNonCriticalEmailNotifications { get; set; }

    public bool AllowEmailNotificationsWhileLoggedIn { get; set; }

    public bool AllowMultipleNotifications { get; set; }

    public bool ReceiveHardwareAlerts { get; set; }

    public bool ReceiveExternalHardwareAlerts { get; set; }

    public bool ReceiveNetworkIssuesAlerts { get; set; }

    public bool ReceiveOperatingSystemMaintenanceAlerts { get; set; }

    public bool ReceiveSoftwareAlerts { get; set; }

    public bool ReceiveContentAlerts { get; set; }

    public bool ReceiveExternalContentAlerts { get; set; }

    public bool ReceiveBandwidthAlerts { get; set; }

    public bool ReceiveManagementAlerts { get; set; }

    public bool ReceiveTransportDataAlerts { get; set; }

    /// <summary>
    /// Optional navigation to the owning user, tied by the attribute to the key named "IuserId".
    /// </summary>
    [RelatedEntity(RelationType.Requirement, "IuserId")]
    public virtual Iuser? Iuser { get; set; }
}
