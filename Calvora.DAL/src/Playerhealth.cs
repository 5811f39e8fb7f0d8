/*
 * Captures one health snapshot of a player: software, Windows and .NET versions, uptimes, disk
 * space and disk health, temperatures, free RAM, CPU load, volume, wireless radio readings,
 * descriptions of up to four monitors, a scheduled upgrade time, and power and ambient sensor
 * readings. The player link is optional, so a snapshot can exist without a player. The snapshot
 * date, capture date and last-update time are kept as separate values.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class Playerhealth : NorleTroEntity
{
	#region Properties
	/// <summary>
	/// Nullable to match the optional Player relation declared below.
	/// </summary>
	public long? PlayerId { get; set; }
	public DateTime SnapshotDate { get; set; }
	public string? SoftwareVersion { get; set; }
	public string? WindowsVersion { get; set; }
	public string? NetFrameworkVersion { get; set; }
	public decimal? UpTime { get; set; }
	[ModificationDate]
	public DateTimeOffset LastUpdate { get; set; }
	public DateTimeOffset CaptureDate { get; set; }
	public decimal? IclientUptime { get; set; }
	/// <summary>
	/// Disk sizes and free space are nullable ints, so a reading the player did not report stays
	/// null instead of zero.
	/// </summary>
	public int? Hdd1FreeSpace { get; set; }
	public int? Hdd1Size { get; set; }
	public int? Hdd2FreeSpace { get; set; }
	public int? Hdd2Size { get; set; }
	public decimal? TemperatureCpu { get; set; }
	public byte? CheckedFlag { get; set; }
	public decimal? FreeRamNum { get; set; }
	public decimal? LoadAverageCpu { get; set; }
	public decimal? VolumeLevel { get; set; }
	public byte? WirelessConnectionType { get; set; }
	public byte? WirelessConnectionStatus { get; set; }
	public decimal? WirelessSignalQualityPercent { get; set; }
	/// <summary>
	/// Each of these readings is a byte, which holds only 0 to 255, so a value outside that range
	/// cannot be stored here.
	/// </summary>
	public byte? WirelessRsrpOrRscp { get; set; }
	public byte? WirelessRsrqOrEcNo { get; set; }
	public byte? WirelessSnr { get; set; }
	public byte? WirelessRssi { get; set; }
	public short? WirelessCountryCode { get; set; }
	public short? WirelessNetworkCode { get; set; }
	public int? WirelessTrackingAreaCode { get; set; }
	public int? WirelessCellId { get; set; }
	public decimal? Hdd1HealthUsed { get; set; }
	public decimal? Hdd2HealthUsed { get; set; }

	/// <summary>
	/// All twelve monitor strings are capped at 100 characters by StringLength, which both
	/// validation and the EF Core model honor as a maximum length.
	/// </summary>
	[StringLength(100)]
	public string? DisplayMonitor1 { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor2 { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor3 { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor4 { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor1DisplayInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor2DisplayInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor3DisplayInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor4DisplayInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor1ViewportInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor2ViewportInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor3ViewportInfo { get; set; }
	[StringLength(100)]
	public string? DisplayMonitor4ViewportInfo { get; set; }
	public DateTimeOffset? UpgradeScheduledAt { get; set; }
	public long? TimeDifference { get; set; }
	public decimal? BatteryChargeLevel { get; set; }
	public decimal? InputVoltage { get; set; }
	public byte? DisplaySensorStatus { get; set; }
	public decimal? AmbientHumidity { get; set; }
	public decimal? InternalTemperature { get; set; }
	public decimal? AmbientTemperature { get; set; }
	public decimal? AmbientDewPoint { get; set; }
	/// <summary>
	/// Not nullable, so it is false unless set.
	/// </summary>
	public bool OnDemand { get; set; }

	#endregion Properties

	#region Relations
	[RelatedEntity(RelationType.Parent, "PlayerId")]
	public Player? Player { get; set; }

	#endregion Relations
}
