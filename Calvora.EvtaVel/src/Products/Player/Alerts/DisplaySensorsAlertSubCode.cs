/*
 * Enumerates the sensor readings a display can raise alerts on. Each member carries a Threshold
 * attribute that sets how a threshold for it is entered: whether it takes a value at all, its
 * unit, whether it may be negative and whether decimals are allowed.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    public enum DisplaySensorsAlertSubCode
    {
        /// <summary>
        /// Status, IsWet and IsDoorOpened set SupportsValue to false, so they take no threshold
        /// value.
        /// </summary>
        [Threshold(SupportsValue = false)]
        Status,

        /// <summary>
        /// Only the two ambient temperatures set CanBeNegative. DewPoint, CpuTemperature,
        /// BatteryTemperature and ChargerTemperature leave it unset.
        /// </summary>
        [Threshold(Unit = ThresholdUnit.Temperature, CanBeNegative = true, IsDecimal = true)]
        InternalTemperature, //Intern Temperatur

        [Threshold(Unit = ThresholdUnit.Temperature, CanBeNegative = true, IsDecimal = true)]
        ExternalTemperature,

        [Threshold(Unit = ThresholdUnit.Percent, IsDecimal = true)]
        Humidity,

        [Threshold(Unit = ThresholdUnit.Temperature, IsDecimal = true)]
        DewPoint,

        [Threshold(Unit = ThresholdUnit.Temperature, IsDecimal = true)]
        CpuTemperature,

        [Threshold(Unit = ThresholdUnit.Temperature, IsDecimal = true)]
        BatteryTemperature,

        [Threshold(Unit = ThresholdUnit.Percent, IsDecimal = true)]
        BatteryChargeLevel,

        [Threshold(Unit = ThresholdUnit.Temperature, IsDecimal = true)]
        ChargerTemperature,

        [Threshold(Unit = ThresholdUnit.Voltage, IsDecimal = true)]
        BatteryMinVoltage,

        [Threshold(Unit = ThresholdUnit.Voltage, IsDecimal = true)]
        BatteryMaxVoltage,

        [Threshold(Unit = ThresholdUnit.Voltage, IsDecimal = true)]
        BatteryVoltage,

        [Threshold(Unit = ThresholdUnit.Watts, IsDecimal = true)]
        LoadPower,

        [Threshold(Unit = ThresholdUnit.Watts, IsDecimal = true)]
        SolarPanelPower,

        [Threshold(SupportsValue = false)]
        IsWet,

        [Threshold(SupportsValue = false)]
        IsDoorOpened
    }
}
