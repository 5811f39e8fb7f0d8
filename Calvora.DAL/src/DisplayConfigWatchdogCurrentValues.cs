/*
 * Holds the latest watchdog readings for one display: external temperature, humidity, dewpoint,
 * wet and door flags and two status bytes, each nullable so that a missing reading stays null
 * rather than zero, with creation and update timestamps.
 */
using Calvora.Common;
using System;

namespace Calvora.DAL.Entities
{
    using System;

    public class DisplayConfigWatchdogCurrentValues : NorleTroEntity
    {
        public long DisplayId { get; set; }
        public decimal? ExternalTemperature { get; set; }
        public decimal? Humidity { get; set; }
        public decimal? Dewpoint { get; set; }
        public bool? IsWet { get; set; }
        public bool? IsDoorOpened { get; set; }
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        public byte? StatusChecked { get; set; }
        public byte? OperationStatus { get; set; }

        [RelatedEntity(Common.RelationType.Requirement, "DisplayId")]
        public PlayerDisplay Display { get; set; }
    }
}
