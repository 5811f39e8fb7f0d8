/*
 * Holds one set of live readings reported for a display: two temperatures as whole numbers, an
 * optional humidity, brightness, light sensor value, operating hours, uptime, an optional door
 * state and an operation status byte, plus creation and update timestamps.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities
{
    public class DisplayConfigTelestecurrentValues: NorleTroEntity
    {
        public long DisplayId { get; set; }
        public short InternalTemperature { get; set; }
        public short ExternalTemperature { get; set; }
        public decimal? Humidity { get; set; }
        public decimal Brightness { get; set; }
        public int LightSensor { get; set; }
        public int OperatingHours { get; set; }
        public int Uptime { get; set; }
        public bool? IsDoorOpened { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public byte OperationStatus { get; set; }

        [RelatedEntity(Common.RelationType.Requirement, "DisplayId")]
        public PlayerDisplay Display { get; set; }


	}
}
