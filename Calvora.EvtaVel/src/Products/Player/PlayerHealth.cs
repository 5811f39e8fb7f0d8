/*
 * Holds a snapshot of a player's health as an entity linked to its player by PlayerId: uptimes,
 * memory, drives, windows, versions, monitor details, wireless radio readings, sensor values and
 * OS update state. Beyond storage, it derives three values: RAM usage as a percent, a shortened
 * display-software version and a wireless signal rating. GetWirelessSignalQuality picks a rating
 * method from the connection type, and for 3G and 4G it merges several per-metric ratings by
 * keeping the lowest. Each per-metric method maps one nullable reading onto Unknown, Poor,
 * Moderate, Good or Great through three cut-offs. DriveInfo holds the per-drive figures listed in
 * the snapshot.
 */
using Calvora.Common;
using Calvora.Common.Serialization;
using Calvora.EvtaVel.Display;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Products.Player
{
    [Serializable]
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class PlayerHealth : BaseEntity
    {
        public long PlayerId { get; set; }

        /// <summary>
        /// Navigation to the player named by PlayerId. IgnoreDataMember leaves it out of
        /// data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(PlayerId))]
        public PlayerDefinition? Player { get; set; }
        public double? CPUTemperature { get; set; }
        public TimeSpan DisplaySoftwareUptime { get; set; }

        [StringLength(383)]
        public string? DisplaySoftwareVersion { get; set; }
#nullable disable

        /// <summary>
        /// Unlike the neighbouring lists, DrivesInfo has no initializer, so it stays null until
        /// something assigns it.
        /// </summary>
        public List<DriveInfo> DrivesInfo { get; set; }

        public double FreeRam { get; set; }
#nullable restore

        public List<Window> Windows { get; set; } = new List<Window>();

        public List<Notification> Notifications { get; set; } = new List<Notification>();

        /// <summary>
        /// These tuples have no element names, so Newtonsoft.Json writes each entry with Item1 and
        /// Item2 as its field names.
        /// </summary>
        public List<(string, long)> MemoryUsagePerProcess { get; set; } = new List<(string, long)>();

        public double TotalRam { get; set; }

        /// <summary>
        /// Gets the used share of TotalRam from TotalRam minus FreeRam, then rounds it with
        /// Math.Round's default to-even rule. For example, TotalRam 8 and FreeRam 2 give 75, while
        /// TotalRam 16 and FreeRam 6 give 62.5, which rounds to 62.
        /// </summary>
        public long GetRamUsageInPercent()
        {
            // Returns 0 for an unreported total instead of dividing by zero and casting the
            // non-numeric result to long.
            if (TotalRam == 0)
            {
                return 0;
            }
            return (long)Math.Round((TotalRam - FreeRam) / TotalRam * 100);
        }

        [StringLength(383)]
        public string? NetFrameworkVersion { get; set; }
        [StringLength(383)]
        public string? OsVersion { get; set; }
#nullable disable
        public DateTimeOffset SnapshotTime { get; set; }
#nullable restore

        public TimeSpan Uptime { get; set; }

        public double? VolumeLevel { get; set; }

#nullable disable
        [ReadOnly(true)]
        public string SiteName { get; set; }

        [ReadOnly(true)]
        public string PlayerDescription { get; set; }
#nullable restore


        [ReadOnly(true)]
        public PlayerStatus? PlayerStatus { get; set; }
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

        public string? DisplayMonitor1ViewportInfo { get; set; }
        [StringLength(100)]
        public string? DisplayMonitor2ViewportInfo { get; set; }
        [StringLength(100)]
        public string? DisplayMonitor3ViewportInfo { get; set; }
        [StringLength(100)]
        public string? DisplayMonitor4ViewportInfo { get; set; }

        public WirelessConnectionType? WirelessConnectionType { get; set; }
        public WirelessConnectionStatus? WirelessConnectionStatus { get; set; }
        public decimal? WirelessSignalQualityPercent { get; set; }
        /// <summary>
        /// Validation limits each of the four readings below to -128 through 127. RSRP/RSCP and
        /// RSRQ/Ec/No each share one field, and the 3G, 4G and 5G rating methods each read that
        /// field with their own cut-offs.
        /// </summary>
        [Range(sbyte.MinValue, sbyte.MaxValue)]
        public decimal? WirelessRsrpOrRscp { get; set; }
        [Range(sbyte.MinValue, sbyte.MaxValue)]
        public decimal? WirelessRsrqOrEcNo { get; set; }
        [Range(sbyte.MinValue, sbyte.MaxValue)]
        public decimal? WirelessSnr { get; set; }
        [Range(sbyte.MinValue, sbyte.MaxValue)]
        public decimal? WirelessRssi { get; set; }

        public short? WirelessCountryCode { get; set; }

        public short? WirelessNetworkCode { get; set; }

        public int? WirelessTrackingAreaCode { get; set; }

        public int? WirelessCellId { get; set; }
        public DateTimeOffset? UpgradeScheduledAt { get; set; }
        public double? LoadAverageCpu { get; set; }
        public bool? RebootPendingForOsUpdates { get; set; }
        public DateTimeOffset? LastCheckForOsUpdates { get; set; }
        public DateTimeOffset? LastOsSecurityUpdate { get; set; }

        /// <summary>
        /// Serialized by Newtonsoft.Json through the dedicated nullable TimeSpan converter instead
        /// of the default handling.
        /// </summary>
        [JsonConverter(typeof(TimespanNullableConverter))]
        public TimeSpan? TimeDifference { get; set; }

        public int? BatteryChargeLevel { get; set; }
        public decimal? InputVoltage { get; set; }
        public decimal? InternalTemperature { get; set; }
        public decimal? AmbientTemperature { get; set; }
        public decimal? AmbientDewPoint { get; set; }
        public int? AmbientHumidity { get; set; }
        public DisplaySensorStatusResponse? DisplaySensorStatus { get; set; }

        public bool OnDemand { get; set; }

        /// <summary>
        /// Returns null, or a rating chosen by connection type. Both 3G and 4G merge their
        /// per-metric ratings, each WiFi type uses GetSignalQualityWiFi, and any other case uses
        /// the stored percentage.
        /// </summary>
        public WirelessSignalQuality? GetWirelessSignalQuality()
        {
            // Any non-empty NetFrameworkVersion makes this return null before the connection type
            // is checked, so such snapshots get no rating at all.
            if (!string.IsNullOrEmpty(NetFrameworkVersion))
            {
                return null;
            }

            switch (WirelessConnectionType)
            {
                case EvtaVel.Products.Player.WirelessConnectionType.Cell3G_UTRAN:
                case EvtaVel.Products.Player.WirelessConnectionType.Cell3G_UTRAN_HSDPA:
                case EvtaVel.Products.Player.WirelessConnectionType.Cell3G_UTRAN_HSUPA:
                case EvtaVel.Products.Player.WirelessConnectionType.Cell3G_UTRAN_HSDPA_HSUPA:
                    // Min picks the worse rating, as long as WirelessSignalQuality keeps worse
                    // values numerically lower. Ratings of missing readings (Unknown) are skipped.
                    return new[] { GetSignalQuality3GRscp(), GetSignalQuality3GEcno() }.Where(q => q != WirelessSignalQuality.Unknown).DefaultIfEmpty().Min();
                // As in the 3G case, Unknown ratings are dropped and the lowest remaining one is
                // kept. For example, RSRP -100 (Good), RSRQ -15 (Moderate) and a null SNR give
                // Moderate. If every reading is missing, DefaultIfEmpty makes Min return the
                // enum's zero value instead of throwing.
                case EvtaVel.Products.Player.WirelessConnectionType.Cell4G_EUTRAN:
                    return new[] { GetSignalQuality4GRsrp(), GetSignalQuality4GRsrq(), GetSignalQuality4GSnr() }.Where(q => q != WirelessSignalQuality.Unknown).DefaultIfEmpty().Min();
                case EvtaVel.Products.Player.WirelessConnectionType.WiFi:
                case EvtaVel.Products.Player.WirelessConnectionType.WiFi2:
                case EvtaVel.Products.Player.WirelessConnectionType.WiFi3:
                case EvtaVel.Products.Player.WirelessConnectionType.WiFi4:
                case EvtaVel.Products.Player.WirelessConnectionType.WiFi5:
                case EvtaVel.Products.Player.WirelessConnectionType.WiFi6:
                    case EvtaVel.Products.Player.WirelessConnectionType.Wifi6E:
                case EvtaVel.Products.Player.WirelessConnectionType.Wifi7:
                    return GetSignalQualityWiFi();
            }

            // Reached for a null connection type and for any type that has no case above.
            return GetSignalQualityFromPercent();
        }

        /// <summary>
        /// The cut-offs treat the percentage as a fraction of 1: below 0.25 is Poor, below 0.5 is
        /// Moderate, below 0.75 is Good, and anything else is Great. For example, 0.3 gives
        /// Moderate, 0.6 gives Good and 0.75 gives Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQualityFromPercent()
        {
            if (WirelessSignalQualityPercent == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessSignalQualityPercent < (decimal)0.25)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessSignalQualityPercent < (decimal)0.5)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessSignalQualityPercent < (decimal)0.75)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// A stored percentage takes priority over RSSI. The RSSI bands include their lower edge:
        /// -55 and above is Great, -66 up to -55 is Good, -77 up to -66 is Moderate, and anything
        /// lower is Poor. With neither reading present, the result is Unknown.
        /// </summary>
        public WirelessSignalQuality GetSignalQualityWiFi()
        {
            var good = -55;
            var moderate = -66;
            var poor = -77;

            // When a percentage is present, RSSI is ignored even if it is also set.
            if (WirelessSignalQualityPercent != null)
            {
                return GetSignalQualityFromPercent();
            }
            else if (WirelessRssi != null)
            {
                if (WirelessRssi >= good)
                {
                    return WirelessSignalQuality.Great;
                }
                else if (WirelessRssi >= moderate)
                {
                    return WirelessSignalQuality.Good;
                }
                else if (WirelessRssi >= poor)
                {
                    return WirelessSignalQuality.Moderate;
                }
                return WirelessSignalQuality.Poor;
            }
            return WirelessSignalQuality.Unknown;
        }

        /// <summary>
        /// Each cut-off excludes the value itself on the low side. For example, -105 is Poor, both
        /// -104 and -100 are Moderate, -90 is Good, and -84 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality3GRscp()
        {
            var good = -84;
            var moderate = -94;
            var poor = -104;

            if (WirelessRsrpOrRscp == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessRsrpOrRscp < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessRsrpOrRscp < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessRsrpOrRscp < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// Reads the shared RSRQ/Ec/No field. For example, -15 is Poor, -10 is Moderate and 0 is
        /// Good, and only 1 or more is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality3GEcno()
        {
            var good = 1;
            var moderate = -6;
            var poor = -14;

            if (WirelessRsrqOrEcNo == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessRsrqOrEcNo < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessRsrqOrEcNo < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessRsrqOrEcNo < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// Uses the same shared field as the 3G RSCP method but with lower cut-offs. For example,
        /// -120 is Poor, -110 is Moderate, -100 is Good, and -98 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality4GRsrp()
        {
            var good = -98;
            var moderate = -108;
            var poor = -118;

            if (WirelessRsrpOrRscp == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessRsrpOrRscp < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessRsrpOrRscp < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessRsrpOrRscp < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// The cut-offs are only 3 apart. For example, -18 is Poor, -15 is Moderate, -12 is Good,
        /// and -11 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality4GRsrq()
        {
            var good = -11;
            var moderate = -14;
            var poor = -17;

            if (WirelessRsrqOrEcNo == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessRsrqOrEcNo < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessRsrqOrEcNo < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessRsrqOrEcNo < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// For example, 0 is Poor, 3 is Moderate and 10 is Good, and 13 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality4GSnr()
        {
            var good = 13;
            var moderate = 5;
            var poor = 1;

            if (WirelessSnr == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessSnr < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessSnr < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessSnr < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// The cut-offs here are listed from worst to best. Reading the shared RSRP field, -95 is
        /// Poor, -85 is Moderate and -70 is Good, while -65 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality5GSsrsrp()
        {
            var poor = -90;
            var moderate = -80;
            var good = -65;

            if (WirelessRsrpOrRscp == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessRsrpOrRscp < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessRsrpOrRscp < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessRsrpOrRscp < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// For example, -20 is Poor, -10 is Moderate and 0 is Good, while 6 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality5GSsrsrq()
        {
            var poor = -19;
            var moderate = -7;
            var good = 6;

            if (WirelessRsrqOrEcNo == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessRsrqOrEcNo < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessRsrqOrEcNo < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessRsrqOrEcNo < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// For example, 4 is Poor, 10 is Moderate and 20 is Good, while 30 or above is Great.
        /// </summary>
        public WirelessSignalQuality GetSignalQuality5GSnr()
        {
            var poor = 5;
            var moderate = 15;
            var good = 30;

            if (WirelessSnr == null)
            {
                return WirelessSignalQuality.Unknown;
            }
            else if (WirelessSnr < poor)
            {
                return WirelessSignalQuality.Poor;
            }
            else if (WirelessSnr < moderate)
            {
                return WirelessSignalQuality.Moderate;
            }
            else if (WirelessSnr < good)
            {
                return WirelessSignalQuality.Good;
            }
            else
            {
                return WirelessSignalQuality.Great;
            }
        }

        /// <summary>
        /// Cuts the version at its first hyphen when one appears after the first character, so
        /// "2.4.1-rc2" gives "2.4.1". A null version, a version with no hyphen, or one that starts
        /// with a hyphen is returned unchanged.
        /// </summary>
        public string? GetSimplifiedDisplaySoftwareVersion()
        {
            if (DisplaySoftwareVersion?.IndexOf('-') > 0)
            {
                return DisplaySoftwareVersion.Split('-')[0];
            }
            return DisplaySoftwareVersion;
        }
    }

    /// <summary>
    /// Serializable per-drive snapshot. Inside this namespace, this DriveInfo is used instead of
    /// System.IO.DriveInfo, even though System.IO is imported.
    /// </summary>
    [Serializable]
    public class DriveInfo
    {
        public string? Name { get; set; }
        public DriveType DriveType { get; set; }
        public string? DriveFormat { get; set; }
        public long AvailableFreeSpace { get; set; }
        public long TotalFreeSpace { get; set; }
        public long TotalSize { get; set; }
        public string? VolumeLabel { get; set; }
        public decimal? DriveHealthUsed { get; set; }
    }
}
