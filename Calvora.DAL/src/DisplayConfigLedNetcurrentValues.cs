namespace Calvora.DAL.Entities
{
    using System;
    using Calvora.Common;

    /// <summary>
    ///     Representa los datos que se registran constantemente de las condiciones del entorno de cada Digital Signage LEDNet
    /// </summary>
    public class DisplayConfigLedNetcurrentValues : NorleTroEntity
    {
        #region  Properties

        /// <summary>
        ///     Display's Id
        /// </summary>
        public long DisplayId { get; set; }

        /// <summary>
        ///     CPU temperature for display.
        /// </summary>
        public decimal CpuTemperature { get; set; }
        
        /// <summary>
        ///     Gets or sets the CommunicationMode available options are 0 (parsial Frame, 1 (full frame) or 2 (pixel).
        /// </summary>
        public int? CommunicationMode { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether LightSensorStatus.
        /// </summary>
        public bool? LightSensorStatus { get; set; }

        /// <summary>
        ///     Gets or sets the Battery's Temperature.
        /// </summary>   
        public decimal? BatteryTemperature { get; set; }

        /// <summary>
        /// Gets or sets the Charger's Temperature.
        /// </summary>
        public decimal? ChargerTemperature { get; set; }

        /// <summary>
        ///     Gets or sets the Battery's ChargeLevel.
        /// </summary>
        public decimal? BatteryChargeLevel { get; set; }

        /// <summary>
        /// Gets or sets the Battery current.
        /// </summary>
        public decimal? BatteryCurrent { get; set; }

        /// <summary>
        ///     Gets or sets the Battery's MinVoltage.
        /// </summary>
        public decimal? BatteryMinVoltage { get; set; }

        /// <summary>
        ///     Gets or sets the Battery's MaxVoltage.
        /// </summary>
        public decimal? BatteryMaxVoltage { get; set; }

        /// <summary>
        ///     Gets or sets the Battery's Voltage.
        /// </summary>
        public decimal? BatteryVoltage { get; set; }

        /// <summary>
        ///     Gets or sets the  Internal Load Power.
        /// </summary>
        public decimal? LoadPower { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating LoadStatus. 
        /// </summary>
        public int? LoadStatus { get; set; }

        /// <summary>
        ///     Gets or sets the BatteryStatus. 
        /// </summary>
        public int? BatteryStatus { get; set; }

        /// <summary>
        ///     Gets or sets the ChargerStatus. 
        /// </summary>
        public int? ChargerStatus { get; set; }

        /// <summary>
        ///     Gets or sets the SolarPanelStatus.
        /// </summary>
        public int? SolarPanelStatus { get; set; }
        /// <summary>
        ///     Gets or sets the ChargingStatus.
        /// </summary>
        public int? ChargingStatus { get; set; }

        /// <summary>
        ///     Gets or sets the SolarPanelPower.
        /// </summary>
        public decimal? SolarPanelPower { get; set; }

        /// <summary>
        ///     Date of creation.
        /// </summary>
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        ///     Date of last modification.
        /// </summary>
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        ///     Checking for communication
        /// </summary>
        public bool StatusChecked { get; set; }

        /// <summary>
        ///     Operation status
        /// </summary>
        public byte OperationStatus { get; set; }

        /// <summary>
        ///     Player display
        /// </summary>
        [RelatedEntity(RelationType.Parent, nameof(DisplayId), false, false)]
        public PlayerDisplay Display { get; set; }

        #endregion
    }
}
