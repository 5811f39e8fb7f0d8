/*
 * Holds one captured set of readings from a display (climate, battery, charger, solar, load, light
 * sensor, wet and door flags) with its capture date, display and player ids and a few read-only
 * descriptive fields. HasChanged compares a chosen subset of these readings with an earlier
 * record, so a caller can tell whether the readings moved. The timestamps, ids and descriptive
 * fields take no part in that test.
 */
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class DisplayMonitoringValues: BaseEntity, IBaseEntityWithDates
    {
        public EDisplayModel Type { get; set; }

        public string ResponseDetails { get; set; }


        /// <summary>
        /// Excluded from data-contract serialization, so an exception stored here does not travel
        /// with the serialized record.
        /// </summary>
        [IgnoreDataMember]
        public Exception Exception { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public DateTimeOffset CaptureDate { get; set; }

        public long DisplayId { get; set; }

        public long PlayerId { get; set; }

        public int? Brightness { get; set; }
        public decimal? InternalTemperature { get; set; }
        public decimal? ExternalTemperature { get; set; }
        public decimal? Humidity { get; set; }
        public decimal? Dewpoint { get; set; }
        public int LightSensorValue { get; set; }
        public TimeSpan? Uptime { get; set; }
        public int OperatingHours { get; set; }
        public decimal? CpuTemperature { get; set; }
        public bool? LightSensorStatus { get; set; }
        public decimal? ChargerTemperature { get; set; }
        public decimal? BatteryTemperature { get; set; }
        public decimal? BatteryChargeLevel { get; set; }
        public decimal? BatteryCurrent { get; set; }
        public decimal? BatteryMinVoltage { get; set; }
        public decimal? BatteryMaxVoltage { get; set; }
        public decimal? BatteryVoltage { get; set; }

        public decimal? LoadPower { get; set; }
        public int? LoadStatus { get; set; }
        public int? BatteryStatus { get; set; }
        public int? ChargerStatus { get; set; }
        public int? SolarPanelStatus { get; set; }
        public int? ChargingStatus { get; set; }
        public decimal? SolarPanelPower { get; set; }
        public int? CommunicationMode { get; set; }

        public bool? IsWet { get; set; }
        public bool? IsDoorOpened { get; set; }

        public DisplaySensorStatusResponse OperationStatus { get; set; }
        public bool OnDemand { get; set; }

        /// <summary>
        /// Loaded display entity for DisplayId. Like Exception, it is left out of serialization.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(DisplayId), false)]
        public DisplayDefinition DisplayDefinition { get; set; }

        /// <summary>
        /// ReadOnly(true) only marks the property for component-model consumers such as property
        /// grids. It can still be set in code.
        /// </summary>
        [ReadOnly(true)]
        public string SiteName { get; set; }

        [ReadOnly(true)]
        public string PlayerDescription { get; set; }

        /// <summary>
        /// Returns true when previousStatus is null or any compared reading differs, and false when
        /// every compared reading is equal.
        /// </summary>
        public bool HasChanged(DisplayMonitoringValues previousStatus)
        {
            if (previousStatus == null) return true;
            // Nullable values use lifted equality: null equals null, null never equals a value,
            // and decimals compare by value, so 21.50 matches 21.5. Uptime, OperatingHours,
            // BatteryChargeLevel, ChargingStatus, CommunicationMode, OperationStatus and OnDemand
            // are not compared, so a record that differs only in those reports no change. Example:
            // Brightness going from null to 40 with everything else equal gives true.
            if (InternalTemperature == previousStatus.InternalTemperature
                && ExternalTemperature == previousStatus.ExternalTemperature
                && Humidity == previousStatus.Humidity && Dewpoint == previousStatus.Dewpoint
                && CpuTemperature == previousStatus.CpuTemperature
                && LightSensorStatus == previousStatus.LightSensorStatus
                && ChargerTemperature == previousStatus.ChargerTemperature
                && BatteryTemperature == previousStatus.BatteryTemperature
                && BatteryCurrent == previousStatus.BatteryCurrent
                && BatteryMinVoltage == previousStatus.BatteryMinVoltage
                && BatteryMaxVoltage == previousStatus.BatteryMaxVoltage
                && BatteryVoltage == previousStatus.BatteryVoltage
                && LoadPower == previousStatus.LoadPower
                && LoadStatus == previousStatus.LoadStatus
                && BatteryStatus == previousStatus.BatteryStatus
                && ChargerStatus == previousStatus.ChargerStatus
                && SolarPanelStatus == previousStatus.SolarPanelStatus 
                && SolarPanelPower == previousStatus.SolarPanelPower 
                && Brightness == previousStatus.Brightness
                && LightSensorValue == previousStatus.LightSensorValue
                && IsWet == previousStatus.IsWet
                && IsDoorOpened == previousStatus.IsDoorOpened
               ) return false;

            return true;
        }
    }
}
