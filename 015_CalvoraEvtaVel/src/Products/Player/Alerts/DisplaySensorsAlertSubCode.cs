using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Products.Player.Alerts
{
    /// <summary>
    /// Sub codes are positional from Status at 0; the order fixes each number, so new codes belong
    /// at the end.
    /// </summary>
    public enum DisplaySensorsAlertSubCode
    {
        [Threshold(SupportsValue = false)]
        Status,

        /// <summary>
        /// Only InternalTemperature and ExternalTemperature set CanBeNegative; the other Celsius
        /// readings leave it unset.
        /// </summary>
        [Threshold(Unit = ThresholdUnit.Celcius, CanBeNegative = true, IsDecimal = true)]
        InternalTemperature, //Intern Temperatur

        [Threshold(Unit = ThresholdUnit.Celcius, CanBeNegative = true, IsDecimal = true)]
        ExternalTemperature,

        [Threshold(Unit = ThresholdUnit.Percent, IsDecimal = true)]
        Humidity,

        [Threshold(Unit = ThresholdUnit.Celcius, IsDecimal = true)]
        DewPoint,

        [Threshold(Unit = ThresholdUnit.Celcius, IsDecimal = true)]
        CpuTemperature,

        [Threshold(Unit = ThresholdUnit.Celcius, IsDecimal = true)]
        BatteryTemperature,

        [Threshold(Unit = ThresholdUnit.Percent, IsDecimal = true)]
        BatteryChargeLevel,

        [Threshold(Unit = ThresholdUnit.Celcius, IsDecimal = true)]
        ChargerTemperature,

        [Threshold(Unit = ThresholdUnit.VoltDC, IsDecimal = true)]
        BatteryMinVoltage,

        [Threshold(Unit = ThresholdUnit.VoltDC, IsDecimal = true)]
        BatteryMaxVoltage,

        [Threshold(Unit = ThresholdUnit.VoltDC, IsDecimal = true)]
        BatteryVoltage,

        [Threshold(Unit = ThresholdUnit.Watt, IsDecimal = true)]
        LoadPower,

        [Threshold(Unit = ThresholdUnit.Watt, IsDecimal = true)]
        SolarPanelPower,

        /// <summary>
        /// Like Status, the wet and door-open flags are marked as carrying no value.
        /// </summary>
        [Threshold(SupportsValue = false)]
        IsWet,

        [Threshold(SupportsValue = false)]
        IsDoorOpened
    }
}
